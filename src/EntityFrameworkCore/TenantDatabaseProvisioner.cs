/*
 * Provisions, migrates, seeds and probes one PostgreSQL database per tenant, working from a
 * TenantDatabase record that is read in host context. Every public operation first resolves that
 * record through FindConfigAsync or GetConfigAsync, which also decrypts the stored password, and
 * then builds either a tenant connection string or a maintenance connection string from it.
 * EnsureDatabaseAsync goes through the maintenance connection. MigrateAsync and SeedAsync switch
 * the current tenant, open a fresh DI scope, and bind that scope's RenraTiaDbContext (for
 * SeedAsync, the one its unit of work hands the seeders) straight to the tenant database before
 * touching it. TestConnectionAsync uses a separate Npgsql connection
 * and counts a database as ready only when a migration history row exists.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RenraTia.MultiTenancy;
using RenraTia.MultiTenancy.Provisioning;
using Npgsql;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Identity;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Security.Encryption;
using Volo.Abp.TenantManagement;
using Volo.Abp.Uow;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace RenraTia.EntityFrameworkCore;

/// <summary>
/// 
/// 把最常用的3步串起来，每步是幂等的：<br/>
/// <list type="number">
/// <item>建库（<see cref="EnsureDatabaseAsync"/>，见 <see cref="MaintenanceConnectionFactory"/>）；</item>
/// <item>迁移（<see cref="MigrateAsync"/>）；</item>
/// <item>初始化种子数据（<see cref="SeedAsync"/>，内含权限种子）。</item>
/// </list>
/// </summary>
public class TenantDatabaseProvisioner : ITenantDatabaseProvisioner, ITransientDependency
{
    /// <summary>
    /// Each operation creates its own async scope from this factory, so its DbContext and unit of
    /// work are fresh and can be rebound to a tenant database without touching the caller's
    /// context.
    /// </summary>
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly ICurrentTenant _currentTenant;
    private readonly MaintenanceConnectionFactory _maintenanceConnectionFactory;
    private readonly IConfiguration _configuration;
    private readonly IStringEncryptionService _encryptionService;

    /// <summary>
    /// Starts as the null logger set in the constructor, so the logging calls need no null checks;
    /// it may be replaced after construction.
    /// </summary>
    public ILogger<TenantDatabaseProvisioner> Logger { get; set; }

    public TenantDatabaseProvisioner(
        IServiceScopeFactory serviceScopeFactory,
        ICurrentTenant currentTenant,
        MaintenanceConnectionFactory maintenanceConnectionFactory,
        IConfiguration configuration,
        IStringEncryptionService encryptionService)
    {
        _serviceScopeFactory = serviceScopeFactory;
        _currentTenant = currentTenant;
        _maintenanceConnectionFactory = maintenanceConnectionFactory;
        _configuration = configuration;
        _encryptionService = encryptionService;

        Logger = NullLogger<TenantDatabaseProvisioner>.Instance;
    }

    /// <summary>
    /// True whenever a TenantDatabase row exists; reachability is not checked. The lookup also
    /// decrypts the password, so an undecryptable password throws "RenraTia:040014" instead of
    /// returning false.
    /// </summary>
    public virtual async Task<bool> IsConfiguredAsync(Guid tenantId, CancellationToken cancellationToken = default)
    {
        return await FindConfigAsync(tenantId, cancellationToken) != null;
    }

    /// <summary>
    /// Returns the factory's result, so the creation log entry is written only when the database
    /// was actually created. A tenant with no record throws "RenraTia:040015".
    /// </summary>
    public virtual async Task<bool> EnsureDatabaseAsync(Guid tenantId, CancellationToken cancellationToken = default)
    {
        var config = await GetConfigAsync(tenantId, cancellationToken);

        var maintenanceConnectionString = BuildMaintenanceConnectionString(config);
        var created = await _maintenanceConnectionFactory.CreateDatabaseAsync(
            config.DatabaseName,
            maintenanceConnectionString,
            cancellationToken);

        if (created)
        {
            Logger.LogInformation("已为租户 {TenantId} 创建数据库 {Database}。", tenantId, config.DatabaseName);
        }

        return created;
    }

    /// <summary>
    /// Ordinary failures are never thrown from here: every exception, including a missing record or
    /// a cancellation, becomes an item with Success false and ErrorStep "Migrate". DurationMs
    /// covers the config lookup as well.
    /// </summary>
    public virtual async Task<TenantMigrationReportItem> MigrateAsync(Guid tenantId, CancellationToken cancellationToken = default)
    {
        var item = new TenantMigrationReportItem { TenantId = tenantId };
        var stopwatch = Stopwatch.StartNew();
        try
        {
            var config = await GetConfigAsync(tenantId, cancellationToken);
            item.DatabaseName = config.DatabaseName;
            item.TenantName = config.TenantName;

            // Disposing the Change handle at the end of the block restores the previously current
            // tenant.
            using (_currentTenant.Change(tenantId))
            {
                // A new scope is needed so the connection string below is set on a context that
                // nothing else has used yet.
                await using var scope = _serviceScopeFactory.CreateAsyncScope();
                var dbContext = scope.ServiceProvider.GetRequiredService<RenraTiaDbContext>();

                // 把这条上下文的连接串直接绑成租户库，不靠 IConnectionStringResolver。
                dbContext.Database.SetConnectionString(BuildTenantConnectionString(config));

                // 迁移前再核对一次连上的确实是目标租户的库。
                var connectedDatabase = dbContext.Database.GetDbConnection().Database;
                // The check is case-insensitive. On a mismatch it returns early with its own
                // duration and never calls MigrateAsync.
                if (!string.Equals(connectedDatabase, config.DatabaseName, StringComparison.OrdinalIgnoreCase))
                {
                    item.Success = false;
                    item.ErrorStep = "Migrate";
                    item.ErrorMessage = $"迁移连接指向库 {connectedDatabase}，与目标库 {config.DatabaseName} 不一致（租户连接串未生效），已中止以免误改宿主库。";
                    Logger.LogError("租户 {TenantId} 的迁移被中止：{Message}", tenantId, item.ErrorMessage);
                    stopwatch.Stop();
                    item.DurationMs = stopwatch.ElapsedMilliseconds;
                    return item;
                }

                // Both values are null for a brand-new database before its first migration. When
                // nothing is pending, From and To are equal.
                item.FromMigration = await GetLastAppliedMigrationAsync(dbContext, cancellationToken);
                await dbContext.Database.MigrateAsync(cancellationToken);
                item.ToMigration = await GetLastAppliedMigrationAsync(dbContext, cancellationToken);
            }

            item.Success = true;
        }
        catch (Exception ex)
        {
            item.Success = false;
            item.ErrorStep = "Migrate";
            item.ErrorMessage = ex.Message;
            Logger.LogError(ex, "租户 {TenantId} 的库迁移失败。", tenantId);
        }

        stopwatch.Stop();
        item.DurationMs = stopwatch.ElapsedMilliseconds;
        return item;
    }

    /// <summary>
    /// Unlike MigrateAsync, failures propagate to the caller. Seeding runs in a new unit of work,
    /// so if the seeder throws, CompleteAsync is skipped and nothing is committed.
    /// </summary>
    public virtual async Task SeedAsync(Guid tenantId, CancellationToken cancellationToken = default)
    {
        var config = await GetConfigAsync(tenantId, cancellationToken);

        using (_currentTenant.Change(tenantId))
        {
            await using var scope = _serviceScopeFactory.CreateAsyncScope();
            var unitOfWorkManager = scope.ServiceProvider.GetRequiredService<IUnitOfWorkManager>();

            using (var uow = unitOfWorkManager.Begin(true))
            {
                // 种子在新的工作单元里跑，同样要先把这条上下文的连接串绑到目标租户库。
                (await scope.ServiceProvider.GetRequiredService<IDbContextProvider<RenraTiaDbContext>>().GetDbContextAsync())
                    .Database.SetConnectionString(BuildTenantConnectionString(config));

                // 管理员账号仍用项目默认值；由 ABP 顺带导入权限种子。
                var dataSeedContext = new DataSeedContext(tenantId)
                    .WithProperty("AdminEmail", IdentityDataSeedContributor.AdminEmailDefaultValue)
                    .WithProperty("AdminPassword", IdentityDataSeedContributor.AdminPasswordDefaultValue);

                await scope.ServiceProvider.GetRequiredService<IDataSeeder>().SeedAsync(dataSeedContext);
                // Committing here is what persists everything the data seeders wrote through the
                // rebound context.
                await uow.CompleteAsync(cancellationToken);
            }
        }

        Logger.LogInformation("已初始化租户 {TenantId}（{Database}）的种子数据。", tenantId, config.DatabaseName);
    }

    /// <summary>
    /// A BusinessException from the lookup, such as a missing record or a decryption failure, is
    /// returned as result.Error. Other lookup exceptions still propagate. Elapsed time is read
    /// without stopping the stopwatch.
    /// </summary>
    public virtual async Task<TenantDatabaseProbeResult> TestConnectionAsync(Guid tenantId, CancellationToken cancellationToken = default)
    {
        var result = new TenantDatabaseProbeResult();
        var stopwatch = Stopwatch.StartNew();

        ProvisionTarget config;
        try
        {
            config = await GetConfigAsync(tenantId, cancellationToken);
        }
        catch (BusinessException ex)
        {
            result.Error = ex.Message;
            result.ElapsedMilliseconds = stopwatch.ElapsedMilliseconds;
            return result;
        }

        // 先用维护连接查库是否存在，给出比「连不上」更具体的原因；查不到也不影响直连探测。
        try
        {
            // If this check throws, DatabaseExists keeps its initial value and the probe still
            // goes on.
            result.DatabaseExists = await _maintenanceConnectionFactory.DatabaseExistsAsync(
                config.DatabaseName,
                BuildMaintenanceConnectionString(config),
                cancellationToken);
        }
        catch (Exception ex)
        {
            Logger.LogDebug(ex, "探测租户 {TenantId} 的库是否存在失败（忽略，继续直连探测）。", tenantId);
        }

        // 只验证这条独立连接可用，不打开事务，也不改列表查询的连接串/事务上下文。
        try
        {
            // This connection is separate from any DbContext, so the probe opens no transaction
            // and leaves no tenant binding behind.
            await using var connection = new NpgsqlConnection(BuildTenantConnectionString(config));
            await connection.OpenAsync(cancellationToken);

            await using (var versionCommand = connection.CreateCommand())
            {
                versionCommand.CommandText = "SELECT version()";
                result.ServerVersion = await versionCommand.ExecuteScalarAsync(cancellationToken) as string;
            }

            // 迁移历史表不存在等于库里没有表结构：这是「连接串指向了错的库」最常见的坑，
            // 这类连接不能判为就绪。
            await using (var migrationCommand = connection.CreateCommand())
            {
                // Checking information_schema first keeps an empty database from raising an error
                // on the missing table. The newest MigrationId is chosen by descending text order,
                // which works because EF migration ids begin with a timestamp.
                migrationCommand.CommandText = "SELECT CASE WHEN EXISTS (SELECT 1 FROM information_schema.tables WHERE table_schema = 'public' AND table_name = '__EFMigrationsHistory') THEN (SELECT \"MigrationId\" FROM public.\"__EFMigrationsHistory\" ORDER BY \"MigrationId\" DESC LIMIT 1) ELSE NULL END";
                result.LastAppliedMigration = await migrationCommand.ExecuteScalarAsync(cancellationToken) as string;
            }

            // A database that is reachable but has no migrations still reports failure, even
            // though ServerVersion has already been filled in.
            if (string.IsNullOrWhiteSpace(result.LastAppliedMigration))
            {
                result.Success = false;
                result.Error = "目标库缺少 __EFMigrationsHistory，尚未执行迁移（可能是连接串指向了空库）。";
                Logger.LogWarning(
                    "租户 {TenantId}（{Database}）可连接但没有迁移记录，判定为未就绪。",
                    tenantId,
                    config.DatabaseName);
            }
            else
            {
                result.Success = true;
            }
        }
        catch (Exception ex)
        {
            result.Success = false;
            // Only the trimmed first line goes into the result; the full exception goes to the
            // log.
            result.Error = SanitizeConnectionError(ex);
            Logger.LogWarning(ex, "租户 {TenantId}（{Database}）连通性测试失败。", tenantId, config.DatabaseName);
        }

        result.ElapsedMilliseconds = stopwatch.ElapsedMilliseconds;
        return result;
    }

    /// <summary>
    /// 把连接失败的异常消息保留给管理员排查，这里只做裁剪、规整，避免整段堆栈往外抛。
    /// </summary>
    protected virtual string SanitizeConnectionError(Exception exception)
    {
        // A line break at index 0 is left alone because of the > 0 test. For example, a single
        // 450-character line keeps its first 300 characters plus "…", and is prefixed with the
        // exception type name.
        var message = exception.Message ?? string.Empty;
        var lineBreak = message.IndexOf('\n');
        if (lineBreak > 0)
        {
            message = message[..lineBreak];
        }

        if (message.Length > 300)
        {
            message = message[..300] + "…";
        }

        return $"{exception.GetType().Name}: {message}";
    }

    /// <summary>
    /// Change(null) runs the lookup on the host side. It uses its own requiresNew unit of work, so
    /// it works even while a caller's unit of work is active.
    /// </summary>
    protected virtual async Task<ProvisionTarget?> FindConfigAsync(Guid tenantId, CancellationToken cancellationToken)
    {
        using (_currentTenant.Change(null))
        {
            await using var scope = _serviceScopeFactory.CreateAsyncScope();
            var unitOfWorkManager = scope.ServiceProvider.GetRequiredService<IUnitOfWorkManager>();

            using (var uow = unitOfWorkManager.Begin(true))
            {
                var row = await scope.ServiceProvider.GetRequiredService<IRepository<TenantDatabase, Guid>>()
                    .FindAsync(x => x.TenantId == tenantId, includeDetails: true, cancellationToken: cancellationToken);
                if (row == null)
                {
                    await uow.CompleteAsync(cancellationToken);
                    return null;
                }

                var tenant = await scope.ServiceProvider.GetRequiredService<ITenantRepository>()
                    .FindAsync(tenantId, includeDetails: true, cancellationToken: cancellationToken);
                await uow.CompleteAsync(cancellationToken);

                // The tenant name falls back to the first eight hex characters of the id. For
                // example, 3f2504e0-4f89-11d3-9a0c-0305e82c3301 becomes "3f2504e0".
                return new ProvisionTarget(
                    tenant?.Name ?? tenantId.ToString("N")[..8],
                    row.Server,
                    row.Port,
                    row.DatabaseName,
                    row.UserName,
                    DecryptPassword(row));
            }
        }
    }

    /// <summary>
    /// 取目标库最近应用的迁移名，只为「本次操作前后的变化」留一笔记录平时追问时
    /// 用得上；库尚未迁移过时（全新建库）对应迁移历史表还不存在，按 null
    /// 处理即可，没必要临时建表来迁就日志。
    /// </summary>
    /// <param name="dbContext">已绑定目标库连接串的上下文。</param>
    /// <param name="cancellationToken">取消令牌。</param>
    /// <returns>库里最近应用的迁移名；从没迁移过时为 <see langword="null"/>。</returns>
    protected virtual async Task<string?> GetLastAppliedMigrationAsync(DbContext dbContext, CancellationToken cancellationToken)
    {
        // The connection is opened only if it is closed, and the finally block closes only a
        // connection opened here, so the caller's connection state is left as it was.
        var connection = dbContext.Database.GetDbConnection();
        var alreadyOpen = connection.State == System.Data.ConnectionState.Open;
        if (!alreadyOpen)
        {
            await dbContext.Database.OpenConnectionAsync(cancellationToken);
        }

        try
        {
            await using var probe = connection.CreateCommand();
            // Unlike the query in TestConnectionAsync, this probe matches the table name in any
            // schema.
            probe.CommandText = "SELECT EXISTS (SELECT 1 FROM information_schema.tables WHERE table_name = '__EFMigrationsHistory')";
            // The pattern counts only a boxed boolean true; null or any other value means the
            // table is absent.
            var tableExists = await probe.ExecuteScalarAsync(cancellationToken) is true;
            if (!tableExists)
            {
                return null;
            }

            var applied = await dbContext.Database.GetAppliedMigrationsAsync(cancellationToken);
            return applied.LastOrDefault();
        }
        finally
        {
            if (!alreadyOpen)
            {
                await dbContext.Database.CloseConnectionAsync();
            }
        }
    }

    /// <summary>
    /// Turns a missing record into BusinessException "RenraTia:040015", with the tenant id attached
    /// as data.
    /// </summary>
    protected virtual async Task<ProvisionTarget> GetConfigAsync(Guid tenantId, CancellationToken cancellationToken)
    {
        var config = await FindConfigAsync(tenantId, cancellationToken);
        if (config == null)
        {
            throw new BusinessException("RenraTia:040015")
                .WithData("tenantId", tenantId);
        }

        return config;
    }

    /// <summary>
    /// Sets a 15-second connect timeout, a 60-second command timeout, a pool of at most 10, and
    /// Include Error Detail so server errors carry their detail text.
    /// </summary>
    protected virtual string BuildTenantConnectionString(ProvisionTarget config)
    {
        return new NpgsqlConnectionStringBuilder
        {
            Host = config.Server, Port = config.Port, Database = config.DatabaseName, Username = config.UserName, Password = config.Password,
            Timeout = 15, CommandTimeout = 60, MaxPoolSize = 10, IncludeErrorDetail = true,
        }.ConnectionString;
    }

    /// <summary>
    /// A blank ciphertext gives an empty password without calling the encryption service. A
    /// decryption failure is logged and rethrown as "RenraTia:040014".
    /// </summary>
    protected virtual string DecryptPassword(TenantDatabase row)
    {
        if (string.IsNullOrWhiteSpace(row.EncryptedPassword))
        {
            return string.Empty;
        }

        try
        {
            return _encryptionService.Decrypt(row.EncryptedPassword);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "租户 {TenantId} 的库密码解密失败。", row.TenantId);
            throw new BusinessException("RenraTia:040014")
                .WithData("tenantId", row.TenantId);
        }
    }

    protected virtual string BuildMaintenanceConnectionString(ProvisionTarget config)
    {
        // 宿主库的维护连接本来就能建库：和默认连接共用同一主机、同一账号时直接沿用
        //（那条连接配置的账号本来就有建库权限），否则换成该库所在实例的维护库。
        var defaultParts = PostgresConnectionStringParts.Parse(_configuration.GetConnectionString("Default"));
        // Host and user name are compared case-insensitively and the port exactly. For example,
        // Default on db1:5432 as app with the tenant on db1:5432 as APP reuses the host
        // maintenance string. A tenant on db2 instead gets Database=postgres on db2 with the
        // tenant's own credentials.
        var sameServerIdentity =
            string.Equals(defaultParts.Host, config.Server, StringComparison.OrdinalIgnoreCase) &&
            defaultParts.Port == config.Port &&
            string.Equals(defaultParts.UserName, config.UserName, StringComparison.OrdinalIgnoreCase);

        if (sameServerIdentity)
        {
            return _maintenanceConnectionFactory.BuildMaintenanceConnectionString();
        }

        return new NpgsqlConnectionStringBuilder
        {
            Host = config.Server, Port = config.Port, Database = "postgres", Username = config.UserName, Password = config.Password,
            Timeout = 15, CommandTimeout = 60, MaxPoolSize = 10, IncludeErrorDetail = true,
        }.ConnectionString;
    }

    /// <summary>
    /// Carries the decrypted password. It is built only in FindConfigAsync and passed to the
    /// connection string builders.
    /// </summary>
    protected sealed record ProvisionTarget(string TenantName, string Server, int Port, string DatabaseName, string UserName, string Password);
}

/*
 * Copies a scoped slice of the textbook catalogue from the host database into one tenant's own
 * PostgreSQL database. TakeSnapshotAsync reads the five catalogue tables under the host, narrows
 * them through ContentPublishScopeExpander and stamps the result with a SHA-256 fingerprint.
 * SyncAsync takes that snapshot and a tenant id and looks up the tenant's database name under the
 * host. It then checks that a tenant-scoped context really connects to that database, upserts
 * parents before children with raw SQL, and marks rows missing from the snapshot as unpublished.
 * Only after that does it record per-textbook sync state and the new version back in the host;
 * SyncAsync never modifies the snapshot, so one snapshot can be pushed to many tenants.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RenraTia.MultiTenancy;
using RenraTia.TextbookInfo;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.MultiTenancy;
using Volo.Abp.TenantManagement;
using Volo.Abp.Uow;

namespace RenraTia.EntityFrameworkCore;

/// <summary>
/// <see cref="ITenantContentSynchronizer"/> 的实现：在宿主库采集题库快照，并按 Id upsert 到租户独立库。
/// </summary>
/// <remarks>
/// <list type="number">
/// <item><description>读宿主数据时切到宿主（<c>Change(null)</c>），写租户库时切到该租户（<c>Change(tenantId)</c>），
/// 切换是 scoped 的，不泄漏到调用者。</description></item>
/// <item><description>每个步骤都另开一个新的 DI 作用域 + 新 UoW（各自独立事务），而不是把整批串在一个
/// 外层事务里：宿主台账一定要等所有教材列都落盘之后才写，且台账写失败不影响内容同步的结果。</description></item>
/// </list>
/// </remarks>
public class TenantContentSynchronizer : ITenantContentSynchronizer, ITransientDependency
{
    /// <summary>
    /// Written as the ExtraProperties value only when a row is inserted; the upsert's update branch
    /// never touches that column, so tenant-side extra properties survive later syncs.
    /// </summary>
    private const string EmptyExtraProperties = "{}";

    /// <summary>
    /// Every database step creates its own async scope from this factory, so each gets a fresh
    /// DbContext and unit of work bound to whichever tenant is current at that moment.
    /// </summary>
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly ICurrentTenant _currentTenant;

    /// <summary>
    /// Settable so the container or a caller can supply a real logger; the constructor falls back
    /// to a no-op logger, so nothing is written until one is assigned.
    /// </summary>
    public ILogger<TenantContentSynchronizer> Logger { get; set; }

    public TenantContentSynchronizer(
        IServiceScopeFactory serviceScopeFactory,
        ICurrentTenant currentTenant)
    {
        _serviceScopeFactory = serviceScopeFactory;
        _currentTenant = currentTenant;
        Logger = NullLogger<TenantContentSynchronizer>.Instance;
    }

    // ---------------------------------------------------------------------
    // 1) 在宿主租户上下文里采集快照
    // ---------------------------------------------------------------------

    /// <summary>
    /// 采集当前作用范围内的快照（不读租户库）。
    /// <para>这里显式切到宿主一次，以保证在宿主的查询过滤器下运行。</para>
    /// </summary>
    public virtual async Task<ContentSnapshot> TakeSnapshotAsync(
        ContentPublishScopeType scopeType,
        string scopeValue,
        CancellationToken cancellationToken = default)
    {
        // TakenAt is recorded before the reads start and is not part of ContentVersion, so two
        // snapshots of unchanged data differ only here.
        var snapshot = new ContentSnapshot
        {
            ScopeType = scopeType,
            ScopeValue = scopeValue,
            TakenAt = DateTime.UtcNow
        };

        using (_currentTenant.Change(null))
        {
            await using var scope = _serviceScopeFactory.CreateAsyncScope();
            var ctx = scope.ServiceProvider.GetRequiredService<RenraTiaDbContext>();

            // All five tables are loaded whole and untracked, whatever scope was requested;
            // narrowing happens only in the expander afterwards, so memory use follows the size of
            // the full catalogue.
            var houses = await ctx.Set<PublishingHouse>().AsNoTracking()
                .OrderBy(p => p.Id).ToListAsync(cancellationToken);
            var subjects = await ctx.Set<Subject>().AsNoTracking()
                .OrderBy(s => s.Id).ToListAsync(cancellationToken);
            var textbooks = await ctx.Set<Textbook>().AsNoTracking()
                .OrderBy(t => t.Id).ToListAsync(cancellationToken);
            var volumes = await ctx.Set<Volume>().AsNoTracking()
                .OrderBy(v => v.Id).ToListAsync(cancellationToken);
            var units = await ctx.Set<Unit>().AsNoTracking()
                .OrderBy(u => u.Id).ToListAsync(cancellationToken);

            // Only the expander's output reaches the snapshot. The TextbookIds it returns later
            // decide which tenant rows get unpublished and which ledger rows get written.
            var expanded = ContentPublishScopeExpander.Expand(
                scopeType, scopeValue, houses, subjects, textbooks, volumes, units);

            snapshot.PublishingHouses = expanded.PublishingHouses;
            snapshot.Subjects = expanded.Subjects;
            snapshot.Textbooks = expanded.Textbooks;
            snapshot.Volumes = expanded.Volumes;
            snapshot.Units = expanded.Units;
            snapshot.TextbookIds = expanded.TextbookIds;
            snapshot.SubjectIds = expanded.SubjectIds;
        }

        // Computed after the host scope closes because it works purely on the in-memory lists.
        snapshot.ContentVersion = ComputeContentVersion(snapshot);
        return snapshot;
    }

    // ---------------------------------------------------------------------
    // 2) 同步到一个租户的独立库
    // ---------------------------------------------------------------------

    /// <inheritdoc />
    public virtual async Task<ContentSyncResult> SyncAsync(
        Guid tenantId,
        ContentSnapshot snapshot,
        CancellationToken cancellationToken = default)
    {
        // step names the phase in progress and is advanced before each phase, so the outer catch
        // can report where an exception occurred. It stays "Connection" for failures while
        // resolving or checking the database.
        var sw = Stopwatch.StartNew();
        var step = "Connection";

        try
        {
            // 2a) 在宿主上下文里解析租户库名
            string dbName;
            // The TenantDatabase and tenant lookups run under the host, and their unit of work is
            // completed before the tenant switch below.
            using (_currentTenant.Change(null))
            {
                await using var scope = _serviceScopeFactory.CreateAsyncScope();
                var unitOfWorkManager = scope.ServiceProvider.GetRequiredService<IUnitOfWorkManager>();
                using var uowScope = unitOfWorkManager.Begin(requiresNew: true);

                var dbRepo = scope.ServiceProvider.GetRequiredService<IRepository<TenantDatabase, Guid>>();
                // A missing TenantDatabase row is not an exception but a Fail result. The tenant's
                // name is read only to make that message readable, falling back to its Id when the
                // name is blank or the tenant is not found.
                var dbRow = await dbRepo.FindAsync(x => x.TenantId == tenantId, true, cancellationToken);
                string? tenantName = null;
                if (dbRow == null)
                {
                    var tenant = await scope.ServiceProvider.GetRequiredService<ITenantRepository>()
                        .FindAsync(tenantId, true, cancellationToken);
                    tenantName = tenant?.Name;
                }
                await uowScope.CompleteAsync(cancellationToken);

                if (dbRow == null)
                {
                    var tenantLabel = string.IsNullOrWhiteSpace(tenantName)
                        ? $"（Id={tenantId}）" : $"「{tenantName}」";
                    return Fail("Connection", $"租户{tenantLabel}没有独立库配置行（AppTenantDatabases），无法同步。", sw.ElapsedMilliseconds);
                }
                dbName = dbRow.DatabaseName;
            }

            // 2b) 切到租户库，校验连接再动笔
            using (_currentTenant.Change(tenantId))
            {
                // Created after the switch so the DbContext resolved from it is built for this
                // tenant, which is exactly what the database-name check below verifies.
                await using var scope = _serviceScopeFactory.CreateAsyncScope();
                var unitOfWorkManager = scope.ServiceProvider.GetRequiredService<IUnitOfWorkManager>();
                using var uowScope = unitOfWorkManager.Begin(
                    requiresNew: true,
                    isTransactional: true);
                var ctx = await scope.ServiceProvider.GetRequiredService<IDbContextProvider<RenraTiaDbContext>>().GetDbContextAsync();

                // Compares the database name of this context's connection with the configured
                // name, ignoring case. A mismatch returns before any statement runs, so no
                // catalogue row is written through a connection that does not point at the
                // tenant's database.
                var connectedDb = ctx.Database.GetDbConnection().Database;
                if (!string.Equals(connectedDb, dbName, StringComparison.OrdinalIgnoreCase))
                {
                    return Fail("Connection", $"同步连接指向库 {connectedDb}，与目标库 {dbName} 不一致（租户连接串未生效），已中止以免误改宿主库。", sw.ElapsedMilliseconds);
                }

                // ---- 出版社（无外键，先 upsert）----
                step = "PublishingHouse";
                // Each row is an INSERT ... ON CONFLICT ("Id") DO UPDATE keyed on the host Id, so
                // rerunning the same snapshot updates in place instead of duplicating.
                // CreationTime, CreatorId and ExtraProperties are set only on first insert. On
                // update, LastModificationTime becomes the tenant database's now() rather than the
                // host value. Rows go in Id order, so the statement order is stable between runs.
                foreach (var row in snapshot.PublishingHouses.OrderBy(x => x.Id))
                {
                    // A blank host stamp is replaced by a fresh 32-character hyphen-free GUID, so
                    // the tenant row always receives a non-blank ConcurrencyStamp.
                    var stamp = EnsureConcurrencyStamp(row.ConcurrencyStamp);
                    await ctx.Database.ExecuteSqlInterpolatedAsync($@"INSERT INTO ""AppPublishingHouses""
  (""Id"",""ExtraProperties"",""ConcurrencyStamp"",""CreationTime"",""CreatorId"",""LastModificationTime"",""LastModifierId"",""Name"",""Description"",""Sort"")
VALUES ({row.Id}, {EmptyExtraProperties}, {stamp}, {row.CreationTime}, {row.CreatorId}, {row.LastModificationTime}, {row.LastModifierId}, {row.Name}, {row.Description}, {row.Sort})
ON CONFLICT (""Id"") DO UPDATE SET
  ""Name"" = EXCLUDED.""Name"", ""Description"" = EXCLUDED.""Description"", ""Sort"" = EXCLUDED.""Sort"",
  ""ConcurrencyStamp"" = EXCLUDED.""ConcurrencyStamp"",
  ""LastModificationTime"" = now(), ""LastModifierId"" = EXCLUDED.""LastModifierId""",
                        cancellationToken);
                }

                // ---- 学科（无外键）----
                step = "Subject";
                foreach (var row in snapshot.Subjects.OrderBy(x => x.Id))
                {
                    var stamp = EnsureConcurrencyStamp(row.ConcurrencyStamp);
                    await ctx.Database.ExecuteSqlInterpolatedAsync($@"INSERT INTO ""AppSubjects""
  (""Id"",""ExtraProperties"",""ConcurrencyStamp"",""CreationTime"",""CreatorId"",""LastModificationTime"",""LastModifierId"",""Title"",""Description"")
VALUES ({row.Id}, {EmptyExtraProperties}, {stamp}, {row.CreationTime}, {row.CreatorId}, {row.LastModificationTime}, {row.LastModifierId}, {row.Title}, {row.Description})
ON CONFLICT (""Id"") DO UPDATE SET
  ""Title"" = EXCLUDED.""Title"", ""Description"" = EXCLUDED.""Description"",
  ""ConcurrencyStamp"" = EXCLUDED.""ConcurrencyStamp"",
  ""LastModificationTime"" = now(), ""LastModifierId"" = EXCLUDED.""LastModifierId""",
                        cancellationToken);
                }

                // ---- 教材（依赖出版社、学科 → 在它们之后）----
                step = "Textbook";
                foreach (var row in snapshot.Textbooks.OrderBy(x => x.Id))
                {
                    var stamp = EnsureConcurrencyStamp(row.ConcurrencyStamp);
                    // Published is copied from the host row as is; rows left out of the snapshot
                    // are handled by the unpublish steps below, not here.
                    await ctx.Database.ExecuteSqlInterpolatedAsync($@"INSERT INTO ""AppTextbooks""
  (""Id"",""ExtraProperties"",""ConcurrencyStamp"",""CreationTime"",""CreatorId"",""LastModificationTime"",""LastModifierId"",""Name"",""ShortName"",""Description"",""Sort"",""CoverId"",""Published"",""ActualId"",""StageId"",""StandardYear"",""SubjectId"",""PublishingHouseId"")
VALUES ({row.Id}, {EmptyExtraProperties}, {stamp}, {row.CreationTime}, {row.CreatorId}, {row.LastModificationTime}, {row.LastModifierId}, {row.Name}, {row.ShortName}, {row.Description}, {row.Sort}, {row.CoverId}, {row.Published}, {row.ActualId}, {row.StageId}, {row.StandardYear}, {row.SubjectId}, {row.PublishingHouseId})
ON CONFLICT (""Id"") DO UPDATE SET
  ""Name"" = EXCLUDED.""Name"", ""ShortName"" = EXCLUDED.""ShortName"", ""Description"" = EXCLUDED.""Description"",
  ""Sort"" = EXCLUDED.""Sort"", ""CoverId"" = EXCLUDED.""CoverId"", ""Published"" = EXCLUDED.""Published"",
  ""ActualId"" = EXCLUDED.""ActualId"", ""StageId"" = EXCLUDED.""StageId"", ""StandardYear"" = EXCLUDED.""StandardYear"",
  ""SubjectId"" = EXCLUDED.""SubjectId"", ""PublishingHouseId"" = EXCLUDED.""PublishingHouseId"",
  ""ConcurrencyStamp"" = EXCLUDED.""ConcurrencyStamp"",
  ""LastModificationTime"" = now(), ""LastModifierId"" = EXCLUDED.""LastModifierId""",
                        cancellationToken);
                }

                // ---- 卷（依赖同步后的教材 ID）----
                step = "Volume";
                foreach (var row in snapshot.Volumes.OrderBy(x => x.Id))
                {
                    var stamp = EnsureConcurrencyStamp(row.ConcurrencyStamp);
                    await ctx.Database.ExecuteSqlInterpolatedAsync($@"INSERT INTO ""AppVolumes""
  (""Id"",""ExtraProperties"",""ConcurrencyStamp"",""CreationTime"",""CreatorId"",""LastModificationTime"",""LastModifierId"",""Name"",""ShortName"",""Sort"",""Description"",""CoverId"",""Published"",""ActualId"",""GradeNo"",""TermNo"",""TextbookId"",""SubjectId"")
VALUES ({row.Id}, {EmptyExtraProperties}, {stamp}, {row.CreationTime}, {row.CreatorId}, {row.LastModificationTime}, {row.LastModifierId}, {row.Name}, {row.ShortName}, {row.Sort}, {row.Description}, {row.CoverId}, {row.Published}, {row.ActualId}, {row.GradeNo}, {row.TermNo}, {row.TextbookId}, {row.SubjectId})
ON CONFLICT (""Id"") DO UPDATE SET
  ""Name"" = EXCLUDED.""Name"", ""ShortName"" = EXCLUDED.""ShortName"", ""Sort"" = EXCLUDED.""Sort"",
  ""Description"" = EXCLUDED.""Description"", ""CoverId"" = EXCLUDED.""CoverId"", ""Published"" = EXCLUDED.""Published"",
  ""ActualId"" = EXCLUDED.""ActualId"", ""GradeNo"" = EXCLUDED.""GradeNo"", ""TermNo"" = EXCLUDED.""TermNo"",
  ""TextbookId"" = EXCLUDED.""TextbookId"", ""SubjectId"" = EXCLUDED.""SubjectId"",
  ""ConcurrencyStamp"" = EXCLUDED.""ConcurrencyStamp"",
  ""LastModificationTime"" = now(), ""LastModifierId"" = EXCLUDED.""LastModifierId""",
                        cancellationToken);
                }

                // ---- 单元（依赖同步后的教材 ID）----
                step = "Unit";
                // Units come after volumes as well as textbooks because each unit row also carries
                // a VolumeId.
                foreach (var row in snapshot.Units.OrderBy(x => x.Id))
                {
                    var stamp = EnsureConcurrencyStamp(row.ConcurrencyStamp);
                    await ctx.Database.ExecuteSqlInterpolatedAsync($@"INSERT INTO ""AppUnits""
  (""Id"",""ExtraProperties"",""ConcurrencyStamp"",""CreationTime"",""CreatorId"",""LastModificationTime"",""LastModifierId"",""Name"",""ShortName"",""Title"",""Sort"",""Description"",""CoverId"",""Published"",""ActualId"",""VolumeId"",""TextbookId"",""SubjectId"")
VALUES ({row.Id}, {EmptyExtraProperties}, {stamp}, {row.CreationTime}, {row.CreatorId}, {row.LastModificationTime}, {row.LastModifierId}, {row.Name}, {row.ShortName}, {row.Title}, {row.Sort}, {row.Description}, {row.CoverId}, {row.Published}, {row.ActualId}, {row.VolumeId}, {row.TextbookId}, {row.SubjectId})
ON CONFLICT (""Id"") DO UPDATE SET
  ""Name"" = EXCLUDED.""Name"", ""ShortName"" = EXCLUDED.""ShortName"", ""Title"" = EXCLUDED.""Title"",
  ""Sort"" = EXCLUDED.""Sort"", ""Description"" = EXCLUDED.""Description"", ""CoverId"" = EXCLUDED.""CoverId"",
  ""Published"" = EXCLUDED.""Published"", ""ActualId"" = EXCLUDED.""ActualId"",
  ""VolumeId"" = EXCLUDED.""VolumeId"", ""TextbookId"" = EXCLUDED.""TextbookId"", ""SubjectId"" = EXCLUDED.""SubjectId"",
  ""ConcurrencyStamp"" = EXCLUDED.""ConcurrencyStamp"",
  ""LastModificationTime"" = now(), ""LastModifierId"" = EXCLUDED.""LastModifierId""",
                        cancellationToken);
                }

                // ★ 下架范围内教材下、本次快照里已没有的单元/卷
                step = "Unit.Unpublish";
                // Unpublishing only sets Published to false and deletes nothing. It is limited to
                // rows whose TextbookId is in scope. Example: with TextbookIds {A} and snapshot
                // units {u1, u2}, a tenant unit u3 under A is hidden while a unit under textbook B
                // is left alone. An empty TextbookIds array matches no rows.
                var unitIds = snapshot.Units.Select(u => u.Id).ToArray();
                await ctx.Database.ExecuteSqlInterpolatedAsync($@"UPDATE ""AppUnits"" SET ""Published"" = false
WHERE ""TextbookId"" = ANY({snapshot.TextbookIds}) AND NOT (""Id"" = ANY({unitIds}))",
                    cancellationToken);

                step = "Volume.Unpublish";
                // Same rule as for units, applied to volumes of the in-scope textbooks.
                var volumeIds = snapshot.Volumes.Select(v => v.Id).ToArray();
                await ctx.Database.ExecuteSqlInterpolatedAsync($@"UPDATE ""AppVolumes"" SET ""Published"" = false
WHERE ""TextbookId"" = ANY({snapshot.TextbookIds}) AND NOT (""Id"" = ANY({volumeIds}))",
                    cancellationToken);

                // 全站发布：未入选的教材直接下架
                if (snapshot.ScopeType == ContentPublishScopeType.Full)
                {
                    // Only a Full push hides textbooks outside the snapshot. With an empty
                    // TextbookIds array, NOT ("Id" = ANY('{}')) is true for every row, so every
                    // tenant textbook is unpublished.
                    step = "Textbook.Unpublish";
                    await ctx.Database.ExecuteSqlInterpolatedAsync($@"UPDATE ""AppTextbooks"" SET ""Published"" = false
WHERE NOT (""Id"" = ANY({snapshot.TextbookIds}))",
                        cancellationToken);
                }

                // Reached only when every upsert and unpublish statement ran without throwing. An
                // exception skips it and jumps to the outer catch, with step naming the failing
                // phase.
                await uowScope.CompleteAsync(cancellationToken);
            }

            // 2c) 写宿主台账——仅在内容同步全部提交之后，且独立于内容事务：
            // 每本教材一行 AppContentSyncStates，并刷新租户库配置行的内容版本。
            // 台账写失败不把内容同步报成失败，只在结果里标注。
            var ledgerFailed = false;
            // Has its own try so a ledger failure only becomes a warning; the method still returns
            // Success with ErrorStep "HostLedger", and the content transaction above has already
            // completed.
            try
            {
                using (_currentTenant.Change(null))
                {
                    await using var scope = _serviceScopeFactory.CreateAsyncScope();
                    var unitOfWorkManager = scope.ServiceProvider.GetRequiredService<IUnitOfWorkManager>();
                    using var uowScope = unitOfWorkManager.Begin(requiresNew: true, isTransactional: true);
                    var ctx = await scope.ServiceProvider.GetRequiredService<IDbContextProvider<RenraTiaDbContext>>().GetDbContextAsync();
                    foreach (var textbookId in snapshot.TextbookIds)
                    {
                        // Upserts on (DatabaseName, TextbookId), which PostgreSQL accepts only if
                        // a matching unique constraint or index exists. An existing row keeps its
                        // Id and creation data but gets the new version and a fresh SyncedAt, and
                        // is restored if it had been soft-deleted. The new Guid and stamp are used
                        // only on insert.
                        await ctx.Database.ExecuteSqlInterpolatedAsync($@"INSERT INTO ""AppContentSyncStates""
  (""Id"",""DatabaseName"",""TextbookId"",""ContentVersion"",""SyncedAt"",""ExtraProperties"",""ConcurrencyStamp"",""CreationTime"",""CreatorId"",""LastModificationTime"",""LastModifierId"",""IsDeleted"")
VALUES ({Guid.NewGuid()}, {dbName}, {textbookId}, {snapshot.ContentVersion}, now(), {EmptyExtraProperties}, {Guid.NewGuid().ToString("N")}, now(), NULL, NULL, NULL, false)
ON CONFLICT (""DatabaseName"",""TextbookId"") DO UPDATE SET
  ""ContentVersion"" = EXCLUDED.""ContentVersion"", ""SyncedAt"" = EXCLUDED.""SyncedAt"",
  ""IsDeleted"" = false, ""DeleterId"" = NULL, ""DeletionTime"" = NULL,
  ""LastModificationTime"" = now()",
                            cancellationToken);
                    }

                    var dbRepo = scope.ServiceProvider.GetRequiredService<IRepository<TenantDatabase, Guid>>();
                    // The version on the TenantDatabase row is refreshed in the same ledger
                    // transaction. If the row is no longer found, only the per-textbook rows are
                    // written.
                    var dbRow = await dbRepo.FindAsync(x => x.TenantId == tenantId, true, cancellationToken);
                    if (dbRow != null)
                    {
                        dbRow.SetContentVersion(snapshot.ContentVersion);
                        await dbRepo.UpdateAsync(dbRow, true, cancellationToken);
                    }
                    await uowScope.CompleteAsync(cancellationToken);
                }
            }
            catch (Exception ex)
            {
                ledgerFailed = true;
                Logger.LogWarning(ex, "租户 {TenantId} 的内容已同步成功，但宿主台账（ContentSyncState/LastContentVersion）写入失败：{Message}", tenantId, ex.Message);
            }

            sw.Stop();
            // SyncedTextbookCount counts the textbook rows in the snapshot, not the entries of
            // TextbookIds.
            return new ContentSyncResult
            {
                Success = true,
                ContentVersion = snapshot.ContentVersion,
                SyncedTextbookCount = snapshot.Textbooks.Count,
                DurationMs = sw.ElapsedMilliseconds,
                ErrorStep = ledgerFailed ? "HostLedger" : null,
                ErrorMessage = ledgerFailed ? "内容已同步，宿主台账写入失败（下次推送会自动补齐版本比对）。" : null,
            };
        }
        catch (Exception ex)
        {
            sw.Stop();
            // Catches every exception from the content phases, including cancellation, and turns
            // it into a Fail result instead of rethrowing, so callers always get a
            // ContentSyncResult.
            Logger.LogError(ex, "租户 {TenantId} 的题库副本同步在步骤 {Step} 失败：{Message}", tenantId, step, ex.Message);
            return Fail(step, ex.Message, sw.ElapsedMilliseconds);
        }
    }

    // ---------------------------------------------------------------------
    // 辅助
    // ---------------------------------------------------------------------

    private static string EnsureConcurrencyStamp(string? stamp)
        => string.IsNullOrWhiteSpace(stamp) ? Guid.NewGuid().ToString("N") : stamp;

    /// <summary>
    /// 题库内容版本指纹：把快照里各实体的关键字段拼串后取 SHA-256 十六进制的前 32 位。
    /// 口径稳定（按 Id 排序）、不含时间戳，保证幂等推送得到同一串。
    /// </summary>
    private static string ComputeContentVersion(ContentSnapshot snapshot)
    {
        // The string has five sections in a fixed order, each listing entities sorted by Id and
        // joined by "|", such as "publisher:id1:Name1|id2:Name2;subject:...". Only the listed
        // fields count. Changing a description, cover, or a volume's grade or term leaves the
        // version unchanged. Renaming, re-sorting, publishing or moving a volume or unit to
        // another textbook changes it.
        var sb = new StringBuilder();
        sb.Append("publisher:").Append(string.Join("|",
            snapshot.PublishingHouses.OrderBy(p => p.Id).Select(p => $"{p.Id}:{p.Name}")));
        sb.Append(";subject:").Append(string.Join("|",
            snapshot.Subjects.OrderBy(s => s.Id).Select(s => $"{s.Id}:{s.Title}")));
        sb.Append(";textbook:").Append(string.Join("|",
            snapshot.Textbooks.OrderBy(t => t.Id).Select(t => $"{t.Id}:{t.Name}:{t.ShortName}:{t.Sort}:{(t.Published ? 1 : 0)}")));
        sb.Append(";volume:").Append(string.Join("|",
            snapshot.Volumes.OrderBy(v => v.Id).Select(v => $"{v.Id}:{v.Name}:{v.Sort}:{(v.Published ? 1 : 0)}:{v.TextbookId}")));
        sb.Append(";unit:").Append(string.Join("|",
            snapshot.Units.OrderBy(u => u.Id).Select(u => $"{u.Id}:{u.Name}:{u.Sort}:{(u.Published ? 1 : 0)}:{u.TextbookId}")));

        // SHA-256 yields 32 bytes, or 64 hex characters; lowercasing and keeping the first 32
        // characters gives a 128-bit version string.
        var hash = SHA256.HashData(Encoding.UTF8.GetBytes(sb.ToString()));
        return Convert.ToHexString(hash).ToLowerInvariant()[..32];
    }

    /// <summary>
    /// Builds the failure result used both for configuration problems and for caught exceptions;
    /// ContentVersion and SyncedTextbookCount are left at their defaults.
    /// </summary>
    private static ContentSyncResult Fail(string step, string message, long elapsedMs)
        => new()
        {
            Success = false,
            ErrorStep = step,
            ErrorMessage = message,
            DurationMs = elapsedMs,
        };
}

/*
 * Migrates and seeds the host database, then works through each tenant listed in TenantDatabase,
 * ensuring, migrating and seeding that tenant's database through the provisioner while writing
 * progress to the given writer. The host step must run first because the tenant list is read from
 * the host database. A failing tenant turns the result to false instead of stopping the run.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RenraTia.EntityFrameworkCore;
using RenraTia.MultiTenancy;
using RenraTia.MultiTenancy.Provisioning;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;

namespace RenraTia.DbMigrator;

public class DbMigrationService : ITransientDependency
{
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly ICurrentTenant _currentTenant;
    private readonly ITenantDatabaseProvisioner _provisioner;

    public DbMigrationService(IServiceScopeFactory serviceScopeFactory, ICurrentTenant currentTenant, ITenantDatabaseProvisioner provisioner)
    {
        _serviceScopeFactory = serviceScopeFactory;
        _currentTenant = currentTenant;
        _provisioner = provisioner;
    }

    // False when any tenant failed; a failure of the host database throws.
    public async Task<bool> MigrateAsync(TextWriter output)
    {
        List<Guid> tenantIds;
        // Switching to no tenant makes the DbContext and the seeder work on the host database. The
        // scope is disposed before any tenant is processed.
        using (_currentTenant.Change(null))
        {
            await using var scope = _serviceScopeFactory.CreateAsyncScope();
            var dbContext = scope.ServiceProvider.GetRequiredService<RenraTiaDbContext>();
            await dbContext.Database.MigrateAsync();
            await output.WriteLineAsync("Host database migrated.");

            // Seeding runs in its own new unit of work, which CompleteAsync commits before the
            // tenant list is read.
            using (var uow = scope.ServiceProvider.GetRequiredService<IUnitOfWorkManager>().Begin(requiresNew: true))
            {
                await scope.ServiceProvider.GetRequiredService<IDataSeeder>().SeedAsync(new DataSeedContext());
                await uow.CompleteAsync();
            }
            await output.WriteLineAsync("Host database seeded.");

            // Only tenants that have a TenantDatabase row are processed. An empty list skips the
            // loop, and the method returns true.
            tenantIds = await dbContext.Set<TenantDatabase>().Select(x => x.TenantId).ToListAsync();
        }

        var allSucceeded = true;
        async Task ReportFailureAsync(Guid tenantId, string? step, string? error)
        {
            allSucceeded = false;
            await output.WriteLineAsync($"Tenant {tenantId}: {step} failed: {error}");
        }

        foreach (var tenantId in tenantIds)
        {
            // One failing tenant is reported and the next one still runs.
            var step = "EnsureDatabase";
            // step starts at EnsureDatabase and is moved forward before each later stage, so the
            // catch block can name the stage that threw.
            try
            {
                await output.WriteLineAsync($"Tenant {tenantId}: database {(await _provisioner.EnsureDatabaseAsync(tenantId) ? "created" : "exists")}.");
                step = "Migrate";
                var report = await _provisioner.MigrateAsync(tenantId);
                // A failed report is logged with its own step and message, and seeding is skipped
                // for that tenant.
                if (!report.Success)
                {
                    await ReportFailureAsync(tenantId, report.ErrorStep, report.ErrorMessage);
                    continue;
                }

                await output.WriteLineAsync($"Tenant {tenantId}: migrated {report.DatabaseName} from {report.FromMigration ?? "(none)"} to {report.ToMigration}.");
                step = "Seed";
                await _provisioner.SeedAsync(tenantId);
                await output.WriteLineAsync($"Tenant {tenantId}: seeded.");
            }
            catch (Exception ex)
            {
                // A BusinessException that carries a Code is reported by that code; any other
                // exception is reported by its message.
                await ReportFailureAsync(tenantId, step, ex is BusinessException { Code: not null } business ? business.Code : ex.Message);
            }
        }

        return allSucceeded;
    }
}

// Tenant database provisioning through TenantDatabaseProvisioner, from AppTenantDatabases rows.
using Dapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using RenraTia.MultiTenancy;
using RenraTia.MultiTenancy.Provisioning;
using Volo.Abp;
using Volo.Abp.Identity;
using Volo.Abp.Security.Encryption;
using Volo.Abp.TenantManagement;
using Xunit;

namespace RenraTia.EntityFrameworkCore.Tests;

public class ProvisioningTests(TestDatabase db) : IClassFixture<TestDatabase>
{
    // A tenant named after its database, with its AppTenantDatabases row on the test server.
    internal static async Task<Guid> AddTenantAsync(TestDatabase db, string database, int? port = null, string? encryptedPassword = null, string? connectionString = null)
    {
        var id = Guid.NewGuid();
        // Host, port and user name come from the test server string, unless a port is given. The
        // password is encrypted with the application's encryption service, and "any" is used when
        // none is supplied.
        var server = new NpgsqlConnectionStringBuilder(TestDatabase.Server);
        await db.WithContextAsync(async c =>
        {
            c.Add(new Tenant { Id = id, Name = database });
            c.Add(new TenantDatabase
            {
                TenantId = id, Server = server.Host!, Port = port ?? server.Port, DatabaseName = database, UserName = server.Username!,
                EncryptedPassword = encryptedPassword ?? db.Services.GetRequiredService<IStringEncryptionService>().Encrypt("any"),
            });
            // A "Default" connection string row is added only when one is passed.
            if (connectionString != null)
            {
                c.Add(new TenantConnectionString { TenantId = id, Name = "Default", Value = connectionString });
            }
            await c.SaveChangesAsync();
        });
        return id;
    }

    private ITenantDatabaseProvisioner Provisioner => db.Services.GetRequiredService<ITenantDatabaseProvisioner>();

    [Fact]
    public async Task Creates_migrates_seeds_and_probes_a_tenant_database()
    {
        // The database name comes from the fixture name, so the finally block can drop it after
        // the test.
        var name = db.Name + "_p";
        // A password with ";" and "=" must reach the server as one value.
        var tenantId = await AddTenantAsync(db, name, encryptedPassword: db.Services.GetRequiredService<IStringEncryptionService>().Encrypt("pa;ss=1"));
        // The newest migration id is the expected ToMigration after migrating.
        var last = await db.WithContextAsync(c => Task.FromResult(c.Database.GetMigrations().Last()));
        try
        {
            Assert.True(await Provisioner.IsConfiguredAsync(tenantId));
            // EnsureDatabaseAsync returns true when it creates the database and false when the
            // database already exists.
            Assert.True(await Provisioner.EnsureDatabaseAsync(tenantId));
            Assert.False(await Provisioner.EnsureDatabaseAsync(tenantId));

            // Before migrating, the database exists but the probe fails, and its error names the
            // missing __EFMigrationsHistory table.
            var probe = await Provisioner.TestConnectionAsync(tenantId);
            Assert.Equal((false, true), (probe.Success, probe.DatabaseExists));
            Assert.NotNull(probe.ServerVersion);
            Assert.Contains("__EFMigrationsHistory", probe.Error);

            var report = await Provisioner.MigrateAsync(tenantId);
            Assert.True(report.Success, report.ErrorMessage);
            // FromMigration is null on an empty database. A second run reports from and to as the
            // same migration, because nothing is left to apply.
            Assert.Equal((name, name, null, last), (report.TenantName, report.DatabaseName, report.FromMigration, report.ToMigration));
            report = await Provisioner.MigrateAsync(tenantId);
            Assert.Equal((last, last), (report.FromMigration, report.ToMigration));

            // Seeding writes the admin user into the tenant's own database and stamps it with the
            // tenant id.
            await Provisioner.SeedAsync(tenantId);
            await using (var tenant = new NpgsqlConnection($"{TestDatabase.Server};Database={name}"))
            {
                Assert.Equal(tenantId, await tenant.ExecuteScalarAsync<Guid>("SELECT \"TenantId\" FROM \"AbpUsers\" WHERE \"UserName\" = 'admin'"));
            }
            // IgnoreQueryFilters lets the host query see rows of any tenant, so the check proves
            // that no user for this tenant reached the host database.
            Assert.False(await db.WithContextAsync(c => c.Set<IdentityUser>().IgnoreQueryFilters().AnyAsync(u => u.TenantId == tenantId)));

            probe = await Provisioner.TestConnectionAsync(tenantId);
            Assert.True(probe.Success, probe.Error);
            Assert.Equal(last, probe.LastAppliedMigration);
            Assert.StartsWith("PostgreSQL", probe.ServerVersion);
        }
        finally
        {
            // Pools are cleared so that idle pooled connections do not keep the tenant database
            // open when it is dropped.
            NpgsqlConnection.ClearAllPools();
            await TestDatabase.ExecuteAsync(TestDatabase.Server, $"DROP DATABASE IF EXISTS \"{name}\" WITH (FORCE)");
        }
    }

    [Fact]
    public async Task Missing_undecryptable_and_unreachable_configurations_fail_as_documented()
    {
        // For a tenant with no row, IsConfiguredAsync answers false and EnsureDatabaseAsync throws
        // code 040015. TestConnectionAsync returns an error instead of throwing.
        var missing = Guid.NewGuid();
        Assert.False(await Provisioner.IsConfiguredAsync(missing));
        Assert.Equal("RenraTia:040015", (await Assert.ThrowsAsync<BusinessException>(() => Provisioner.EnsureDatabaseAsync(missing))).Code);
        Assert.NotNull((await Provisioner.TestConnectionAsync(missing)).Error);

        // The password is encrypted under a different pass phrase, so decryption fails and
        // IsConfiguredAsync throws code 040014 rather than returning false.
        var badPassword = await AddTenantAsync(db, db.Name + "_k",
            encryptedPassword: db.Services.GetRequiredService<IStringEncryptionService>().Encrypt("any", "another pass phrase"));
        Assert.Equal("RenraTia:040014", (await Assert.ThrowsAsync<BusinessException>(() => Provisioner.IsConfiguredAsync(badPassword))).Code);

        // Port 1 makes the server unreachable. The probe reports that it failed, that the database
        // does not exist, and a one-line error shaped as "Word: message".
        var unreachable = await AddTenantAsync(db, db.Name + "_u", port: 1);
        var probe = await Provisioner.TestConnectionAsync(unreachable);
        Assert.Equal((false, false), (probe.Success, probe.DatabaseExists));
        Assert.Matches(@"^\w+: [^\n]+$", probe.Error);
        // MigrateAsync reports the failure and the step "Migrate" instead of throwing.
        var report = await Provisioner.MigrateAsync(unreachable);
        Assert.Equal((false, "Migrate"), (report.Success, report.ErrorStep));
    }
}

/*
 * Runs the migration service twice against an empty database. The first pass migrates and seeds
 * only the host. Two TenantDatabase rows are then added, and the second pass provisions one tenant
 * database on the same server while the other row fails. Each pass writes its progress as lines to
 * the TextWriter it is given, and the second pass returns false even though one tenant succeeds.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using RenraTia.DbMigrator;
using RenraTia.MultiTenancy;
using Volo.Abp.Identity;
using Volo.Abp.Security.Encryption;
using Volo.Abp.TenantManagement;
using Xunit;

namespace RenraTia.EntityFrameworkCore.Tests;

public class DbMigratorTests(EmptyTestDatabase db) : IClassFixture<EmptyTestDatabase>
{
    [Fact]
    public async Task The_start_migrates_and_seeds_the_host_then_provisions_each_tenant_database_and_reports_a_failing_one()
    {
        var output = new StringWriter();
        var start = db.Services.GetRequiredService<DbMigrationService>();
        Assert.True(await start.MigrateAsync(output));
        Assert.Equal(["Host database migrated.", "Host database seeded."], output.ToString().Trim().Split(Environment.NewLine));
        // Seeding leaves exactly one user that has no tenant.
        Assert.Single(await db.WithContextAsync(c => c.Set<IdentityUser>().Where(u => u.TenantId == null).ToListAsync()));

        Guid tenantId = Guid.NewGuid(), failingId = Guid.NewGuid();
        var server = new NpgsqlConnectionStringBuilder(TestDatabase.Server);
        // The tenant database uses the test server and its credentials, and only its name differs,
        // derived from the fixture's own database name.
        var tenantDb = new NpgsqlConnectionStringBuilder(TestDatabase.Server) { Database = db.Name + "_t" };
        await db.WithContextAsync(async c =>
        {
            c.Add(new Tenant { Id = tenantId, Name = "school" });
            // The password is encrypted with the application's encryption service so the migrator
            // can decrypt it to connect; if the server string has no password, a placeholder is
            // encrypted instead.
            c.Add(new TenantDatabase
            {
                TenantId = tenantId, Server = server.Host!, Port = server.Port, DatabaseName = tenantDb.Database,
                UserName = server.Username!,
                EncryptedPassword = db.Services.GetRequiredService<IStringEncryptionService>().Encrypt(server.Password ?? "x"),
            });
            // This row has no matching Tenant row and a password that never went through
            // encryption, yet the assertions below still expect a line reporting its failure.
            c.Add(new TenantDatabase { TenantId = failingId, Server = server.Host!, Port = server.Port, DatabaseName = db.Name + "_f", UserName = "u", EncryptedPassword = "undecryptable" });
            await c.SaveChangesAsync();
        });

        try
        {
            output = new StringWriter();
            Assert.False(await start.MigrateAsync(output));
            var lines = output.ToString().Trim().Split(Environment.NewLine);
            // Two host lines, three lines for the working tenant and one for the failing row make
            // six.
            Assert.Equal(6, lines.Length);
            // The failing row yields exactly one line, ending in the business error code raised
            // while ensuring its database.
            Assert.Equal([$"Tenant {failingId}: EnsureDatabase failed: RenraTia:040014"], lines.Where(l => l.Contains(failingId.ToString())));
            lines = lines.Where(l => l.StartsWith($"Tenant {tenantId}: ")).ToArray();
            Assert.Equal($"Tenant {tenantId}: database created.", lines[0]);
            Assert.StartsWith($"Tenant {tenantId}: migrated {tenantDb.Database} from (none) to ", lines[1]);
            Assert.Equal($"Tenant {tenantId}: seeded.", lines[2]);

            // Reading the tenant database directly shows that the seeded admin user carries the
            // tenant's id.
            await using var connection = new NpgsqlConnection(tenantDb.ConnectionString);
            await connection.OpenAsync();
            await using var command = new NpgsqlCommand("SELECT \"TenantId\" FROM \"AbpUsers\" WHERE \"UserName\" = 'admin'", connection);
            Assert.Equal(tenantId, await command.ExecuteScalarAsync());
        }
        finally
        {
            // Pooled connections to the tenant database are released before it is dropped, and
            // FORCE ends any session still open.
            NpgsqlConnection.ClearAllPools();
            await TestDatabase.ExecuteAsync(TestDatabase.Server, $"DROP DATABASE IF EXISTS \"{tenantDb.Database}\" WITH (FORCE)");
        }
    }
}

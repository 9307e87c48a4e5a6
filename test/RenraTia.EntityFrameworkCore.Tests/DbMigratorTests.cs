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
    public async Task The_start_migrates_and_seeds_the_host_then_provisions_each_tenant_database()
    {
        var output = new StringWriter();
        var start = db.Services.GetRequiredService<DbMigrationService>();
        await start.MigrateAsync(output);
        Assert.Equal(["Host database migrated.", "Host database seeded."], output.ToString().Trim().Split(Environment.NewLine));
        Assert.Single(await db.WithContextAsync(c => c.Set<IdentityUser>().Where(u => u.TenantId == null).ToListAsync()));

        var tenantId = Guid.NewGuid();
        var server = new NpgsqlConnectionStringBuilder(TestDatabase.Server);
        var tenantDb = new NpgsqlConnectionStringBuilder(TestDatabase.Server) { Database = db.Name + "_t" };
        await db.WithContextAsync(async c =>
        {
            c.Add(new Tenant { Id = tenantId, Name = "school" });
            c.Add(new TenantDatabase
            {
                TenantId = tenantId, Server = server.Host!, Port = server.Port, DatabaseName = tenantDb.Database,
                UserName = server.Username!,
                EncryptedPassword = db.Services.GetRequiredService<IStringEncryptionService>().Encrypt(server.Password ?? "x"),
            });
            await c.SaveChangesAsync();
        });

        try
        {
            output = new StringWriter();
            await start.MigrateAsync(output);
            var lines = output.ToString().Trim().Split(Environment.NewLine);
            Assert.Equal(5, lines.Length);
            Assert.Equal($"Tenant {tenantId}: database created.", lines[2]);
            Assert.StartsWith($"Tenant {tenantId}: migrated {tenantDb.Database} from (none) to ", lines[3]);
            Assert.Equal($"Tenant {tenantId}: seeded.", lines[4]);

            await using var connection = new NpgsqlConnection(tenantDb.ConnectionString);
            await connection.OpenAsync();
            await using var command = new NpgsqlCommand("SELECT \"TenantId\" FROM \"AbpUsers\" WHERE \"UserName\" = 'admin'", connection);
            Assert.Equal(tenantId, await command.ExecuteScalarAsync());
        }
        finally
        {
            NpgsqlConnection.ClearAllPools();
            await TestDatabase.ExecuteAsync(TestDatabase.Server, $"DROP DATABASE IF EXISTS \"{tenantDb.Database}\" WITH (FORCE)");
        }
    }
}

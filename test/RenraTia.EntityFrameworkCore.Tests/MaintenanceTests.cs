// Database administration through MaintenanceConnectionFactory on the test server.
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using RenraTia.MultiTenancy;
using Volo.Abp;
using Xunit;

namespace RenraTia.EntityFrameworkCore.Tests;

public class MaintenanceTests(EmptyTestDatabase db) : IClassFixture<EmptyTestDatabase>
{
    private MaintenanceConnectionFactory Factory => db.Services.GetRequiredService<MaintenanceConnectionFactory>();

    [Fact]
    public async Task Creates_lists_and_drops_databases_and_creates_login_roles()
    {
        // Both names derive from the fixture's database name, and the finally block drops them
        // even when an assertion fails.
        var name = db.Name + "_m";
        var role = db.Name + "_r";
        try
        {
            Assert.False(await Factory.DatabaseExistsAsync(name));
            // Surrounding spaces are trimmed, and creation returns true only when the database did
            // not already exist, so the repeat returns false.
            Assert.True(await Factory.CreateDatabaseAsync($" {name} "));
            Assert.False(await Factory.CreateDatabaseAsync(name));
            Assert.Contains(name, await Factory.GetDatabaseNamesAsync());

            // An open unpooled session on the database must not stop the drop, and a second drop
            // of the now missing database must not throw.
            await using var session = new NpgsqlConnection($"{TestDatabase.Server};Database={name};Pooling=false");
            await session.OpenAsync();
            await Factory.DropDatabaseAsync(name);
            Assert.False(await Factory.DatabaseExistsAsync(name));
            await Factory.DropDatabaseAsync(name);

            // A password containing a quote is accepted, and creating the same role again returns
            // false.
            Assert.True(await Factory.CreateRoleAsync(role, "it's"));
            Assert.False(await Factory.CreateRoleAsync(role, "other"));
        }
        finally
        {
            await TestDatabase.ExecuteAsync(TestDatabase.Server, $"DROP DATABASE IF EXISTS \"{name}\" WITH (FORCE)");
            await TestDatabase.ExecuteAsync(TestDatabase.Server, $"DROP ROLE IF EXISTS \"{role}\"");
        }
    }

    [Fact]
    public async Task Unsafe_database_names_are_refused()
    {
        // An empty name, a leading digit, a hyphen, embedded quotes with SQL, and a 64-character
        // name are each refused with the same business error code.
        foreach (var name in new[] { "", "1abc", "a-b", "x\"; DROP DATABASE postgres; --", new string('a', 64) })
        {
            Assert.Equal("RenraTia:040011", (await Assert.ThrowsAsync<BusinessException>(() => Factory.CreateDatabaseAsync(name))).Code);
        }

        // Dropping validates names the same way; a space is refused.
        Assert.Equal("RenraTia:040011", (await Assert.ThrowsAsync<BusinessException>(() => Factory.DropDatabaseAsync("a b"))).Code);
    }
}

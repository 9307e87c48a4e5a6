// One database per test class on the server of RENRATIA_TEST_PG, created before and dropped after,
// with the ABP application joined as the start joins it.
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using RenraTia.DbMigrator;
using RenraTia.EntityFrameworkCore;
using Volo.Abp;
using Xunit;

namespace RenraTia.EntityFrameworkCore.Tests;

/// <summary>
/// xUnit calls InitializeAsync before the class's first test and DisposeAsync after its last.
/// </summary>
public class TestDatabase : IAsyncLifetime
{
    /// <summary>
    /// RENRATIA_TEST_PG overrides the local default server. The string names no database, so
    /// server-level commands such as CREATE DATABASE run against it.
    /// </summary>
    public static string Server { get; } = Environment.GetEnvironmentVariable("RENRATIA_TEST_PG")
        ?? "Host=localhost;Port=5432;Username=postgres;Password=postgres";

    public const string PassPhrase = "TestPassPhrase";

    /// <summary>
    /// Twelve hex characters of a new GUID make each fixture's database name unique on the shared
    /// server.
    /// </summary>
    public string Name { get; } = "rt_test_" + Guid.NewGuid().ToString("N")[..12];

    public string ConnectionString => $"{Server};Database={Name}";

    public IAbpApplicationWithInternalServiceProvider Application { get; private set; } = null!;

    public IServiceProvider Services => Application.ServiceProvider;

    /// <summary>
    /// A subclass that overrides this to false gets an empty database with no tables.
    /// </summary>
    protected virtual bool Migrated => true;

    public virtual async Task InitializeAsync()
    {
        // The database must exist before the application starts and before migrating.
        await ExecuteAsync(Server, $"CREATE DATABASE \"{Name}\"");
        // The configuration is replaced with in-memory values: the connection string, the pass
        // phrase, telemetry turned off, and then any subclass Settings.
        Application = await AbpApplicationFactory.CreateAsync<RenraTiaDbMigratorModule>(options =>
            options.Services.ReplaceConfiguration(new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string?>
                {
                    ["ConnectionStrings:Default"] = ConnectionString,
                    ["StringEncryption:DefaultPassPhrase"] = PassPhrase,
                    ["Abp:Telemetry:IsEnabled"] = "false",
                }.Concat(Settings()))
                .Build()));
        // This runs after the module's own registrations and before initialization, so a
        // single-service registration added here is the one that gets resolved.
        ConfigureServices(Application.Services);
        await Application.InitializeAsync();
        if (Migrated)
        {
            // Migrating through a scoped context brings the database up to the newest migration.
            await WithContextAsync(db => db.Database.MigrateAsync());
        }
    }

    protected virtual IEnumerable<KeyValuePair<string, string?>> Settings() => [];

    protected virtual void ConfigureServices(IServiceCollection services) { }

    /// <summary>
    /// Each call uses a new scope, and the context is disposed with it, so no tracked entities
    /// carry over between calls.
    /// </summary>
    public async Task WithContextAsync(Func<RenraTiaDbContext, Task> action)
    {
        await using var scope = Services.CreateAsyncScope();
        await action(scope.ServiceProvider.GetRequiredService<RenraTiaDbContext>());
    }

    public async Task<T> WithContextAsync<T>(Func<RenraTiaDbContext, Task<T>> action)
    {
        await using var scope = Services.CreateAsyncScope();
        return await action(scope.ServiceProvider.GetRequiredService<RenraTiaDbContext>());
    }

    /// <summary>
    /// Opens its own connection for one statement and disposes it afterwards.
    /// </summary>
    public static async Task ExecuteAsync(string connectionString, string sql)
    {
        await using var connection = new NpgsqlConnection(connectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(sql, connection);
        await command.ExecuteNonQueryAsync();
    }

    public virtual async Task DisposeAsync()
    {
        await Application.ShutdownAsync();
        Application.Dispose();
        // Pooled connections would hold the database open. Clearing the pools and using FORCE let
        // the drop succeed.
        NpgsqlConnection.ClearAllPools();
        await ExecuteAsync(Server, $"DROP DATABASE IF EXISTS \"{Name}\" WITH (FORCE)");
    }
}

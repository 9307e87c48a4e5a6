// Read-only queries through Dapper on the Read connection string, else Default.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using RenraTia.Data;
using RenraTia.EntityFrameworkCore.Data;
using Xunit;

namespace RenraTia.EntityFrameworkCore.Tests;

/// <summary>
/// The empty fixture is enough here, because the queries use only built-in functions and no
/// application tables.
/// </summary>
public class ReadOnlyQueryTests(EmptyTestDatabase db) : IClassFixture<EmptyTestDatabase>
{
    [Fact]
    public async Task Lists_first_or_default_and_scalars_run_parameterized_on_the_database()
    {
        var executor = db.Services.GetRequiredService<IReadOnlyQueryExecutor>();
        // @n is bound from the anonymous object's property n, and generate_series(1, 3) yields n1,
        // n2 and n3.
        Assert.Equal(["n1", "n2", "n3"], await executor.QueryAsync<string>("SELECT 'n' || g FROM generate_series(1, @n) g", new { n = 3 }));
        Assert.Equal("n2", await executor.QueryFirstOrDefaultAsync<string>("SELECT 'n' || g FROM generate_series(@n, 5) g", new { n = 2 }));
        // A query that returns no rows gives null for a reference type.
        Assert.Null(await executor.QueryFirstOrDefaultAsync<string>("SELECT 'n' WHERE false"));
        Assert.Equal(db.Name, await executor.ExecuteScalarAsync<string>("SELECT current_database()"));
        // The ::bigint cast makes the sum map to long: 3 + 4 = 7.
        Assert.Equal(7L, await executor.ExecuteScalarAsync<long>("SELECT @a::bigint + 4", new { a = 3 }));
    }

    [Fact]
    public async Task Read_wins_over_Default_and_neither_is_refused_at_construction()
    {
        // Builds the executor directly from in-memory configuration holding only the given
        // ConnectionStrings entries.
        static DapperReadOnlyQueryExecutor Create(params (string Key, string Value)[] settings) => new(new ConfigurationBuilder()
            .AddInMemoryCollection(settings.Select(s => new KeyValuePair<string, string?>("ConnectionStrings:" + s.Key, s.Value)))
            .Build());

        var missing = $"{TestDatabase.Server};Database=rt_missing_db";
        // Default points at a database that does not exist, so a successful query on the fixture
        // database shows that Read is used.
        var executor = Create(("Read", db.ConnectionString), ("Default", missing));
        Assert.Equal(db.Name, await executor.ExecuteScalarAsync<string>("SELECT current_database()"));
        // With neither string present, construction itself throws ArgumentNullException, before
        // any query runs.
        Assert.Throws<ArgumentNullException>(() => Create());
    }
}

/*
 * Runs caller-supplied SQL with optional parameters through Dapper, using the Read connection
 * string or, if that is absent, Default. Each call creates its own Npgsql connection, lets Dapper
 * open it for one command, and disposes it on return, so no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using RenraTia.Data;
using Microsoft.Extensions.Configuration;
using Npgsql;
using Volo.Abp.DependencyInjection;

namespace RenraTia.EntityFrameworkCore.Data;

public class DapperReadOnlyQueryExecutor : IReadOnlyQueryExecutor, ITransientDependency
{
    private readonly string _readConnectionString;

    public DapperReadOnlyQueryExecutor(IConfiguration configuration)
    {
        // Fails at construction when neither connection string is configured.
        _readConnectionString = configuration.GetConnectionString("Read")
            ?? configuration.GetConnectionString("Default")
            ?? throw new ArgumentNullException(nameof(configuration), "Neither ConnectionStrings:Read nor ConnectionStrings:Default is configured.");
    }

    public async Task<List<T>> QueryAsync<T>(string sql, object? param = null, CancellationToken cancellationToken = default) where T : class
    {
        await using var connection = new NpgsqlConnection(_readConnectionString);
        // Cancellation is passed through CommandDefinition so the token reaches the command.
        var result = await connection.QueryAsync<T>(new CommandDefinition(sql, param, cancellationToken: cancellationToken));
        return result.AsList();
    }

    public async Task<T?> QueryFirstOrDefaultAsync<T>(string sql, object? param = null, CancellationToken cancellationToken = default) where T : class
    {
        await using var connection = new NpgsqlConnection(_readConnectionString);
        // Returns null when the query yields no rows.
        return await connection.QueryFirstOrDefaultAsync<T>(new CommandDefinition(sql, param, cancellationToken: cancellationToken));
    }

    public async Task<T?> ExecuteScalarAsync<T>(string sql, object? param = null, CancellationToken cancellationToken = default)
    {
        await using var connection = new NpgsqlConnection(_readConnectionString);
        // Returns the first column of the first row, or default(T) when there is no row or the
        // value is null.
        return await connection.ExecuteScalarAsync<T>(new CommandDefinition(sql, param, cancellationToken: cancellationToken));
    }
}

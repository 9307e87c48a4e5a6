/*
 * Runs administrative SQL against the PostgreSQL server's maintenance database: it checks whether
 * databases or roles exist, creates databases and login roles, lists every database, and drops a
 * database after closing its sessions. Each public operation opens its own short-lived connection,
 * and the connection string is rebuilt from the "Default" connection string on every call.
 * Database names pass through EnsureSafeDatabaseName before any DDL. Names used in DDL are
 * embedded through QuoteIdentifier and QuoteLiteral, because PostgreSQL DDL statements cannot take
 * bound parameters.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Npgsql;
using Volo.Abp;
using Volo.Abp.DependencyInjection;

namespace RenraTia.MultiTenancy;

public class MaintenanceConnectionFactory : ITransientDependency
{
    private readonly IConfiguration _configuration;
    private readonly TenantDatabaseOptions _options;

    public MaintenanceConnectionFactory(
        IConfiguration configuration,
        IOptions<TenantDatabaseOptions> options)
    {
        _configuration = configuration;
        // A null options value falls back to the defaults defined on TenantDatabaseOptions.
        _options       = options.Value ?? new TenantDatabaseOptions();
    }

    public virtual string BuildMaintenanceConnectionString()
    {
        // Parses the application's "Default" connection string and passes the maintenance database
        // name to ToConnectionString, so the resulting connection does not target a tenant
        // database.
        var parts = PostgresConnectionStringParts.Parse(_configuration.GetConnectionString("Default"));

        return parts.ToConnectionString(_options.GetMaintenanceDatabase());
    }

    public virtual Task<bool> DatabaseExistsAsync(
        string      databaseName,
        CancellationToken cancellationToken = default)
    {
        // Builds a fresh maintenance connection string on every call; callers running several
        // steps can use the overload that takes the string directly.
        return DatabaseExistsAsync(databaseName, BuildMaintenanceConnectionString(), cancellationToken);
    }

    public virtual async Task<bool> DatabaseExistsAsync(
        string      databaseName,
        string      maintenanceConnectionString,
        CancellationToken cancellationToken = default)
    {
        Check.NotNullOrWhiteSpace(databaseName, nameof(databaseName));

        await using var connection = new NpgsqlConnection(maintenanceConnectionString);
        await connection.OpenAsync(cancellationToken);

        await using var command     = new NpgsqlCommand(
            "SELECT 1 FROM pg_database WHERE datname = @name",
            connection);
        command.Parameters.AddWithValue("name", databaseName);

        var result = await command.ExecuteScalarAsync(cancellationToken);

        // ExecuteScalarAsync yields null when no row matches, so any returned value means the
        // database exists.
        return result is not null;
    }

    public virtual Task<bool> CreateDatabaseAsync(
        string      databaseName,
        CancellationToken cancellationToken = default)
    {
        return CreateDatabaseAsync(databaseName, BuildMaintenanceConnectionString(), cancellationToken);
    }

    public virtual async Task<bool> CreateDatabaseAsync(
        string databaseName,
        string maintenanceConnectionString,
        CancellationToken cancellationToken = default)
    {
        // The name is normalized first, so the same trimmed value is both checked and created; for
        // example, " acme " becomes "acme".
        var normalized = EnsureSafeDatabaseName(databaseName);

        if (await DatabaseExistsAsync(normalized, maintenanceConnectionString, cancellationToken))
        {
            // False means nothing was created because the database already existed.
            return false;
        }

        // CREATE DATABASE cannot run inside an explicit transaction or with other commands.
        await using var connection = new NpgsqlConnection(maintenanceConnectionString);
        await connection.OpenAsync(cancellationToken);

        // An identifier cannot be bound as a parameter, so the validated name is embedded in
        // quoted form.
        await using var command = new NpgsqlCommand(
            $"CREATE DATABASE {QuoteIdentifier(normalized)}",
            connection);

        await command.ExecuteNonQueryAsync(cancellationToken);

        return true;
    }

    public virtual async Task<bool> CreateRoleAsync(
        string      roleName,
        string      password,
        CancellationToken cancellationToken = default)
    {
        Check.NotNullOrWhiteSpace(roleName, nameof(roleName));
        Check.NotNullOrWhiteSpace(password, nameof(password));

        await using var connection = new NpgsqlConnection(BuildMaintenanceConnectionString());
        await connection.OpenAsync(cancellationToken);

        await using var existsCommand = new NpgsqlCommand(
            "SELECT 1 FROM pg_roles WHERE rolname = @name",
            connection);
        existsCommand.Parameters.AddWithValue("name", roleName);

        var exists = await existsCommand.ExecuteScalarAsync(cancellationToken);
        if (exists is not null)
        {
            // An existing role is left untouched, including its password, and false is returned.
            return false;
        }

        // CREATE ROLE accepts no parameters, so the password is embedded as an escaped string
        // literal.
        await using var createCommand = new NpgsqlCommand(
            $"CREATE ROLE {QuoteIdentifier(roleName)} LOGIN PASSWORD {QuoteLiteral(password)}",
            connection);

        await createCommand.ExecuteNonQueryAsync(cancellationToken);

        return true;
    }

    public virtual async Task DropDatabaseAsync(string databaseName, CancellationToken cancellationToken = default)
    {
        var normalized = EnsureSafeDatabaseName(databaseName);

        // A missing database is not an error; the method simply returns.
        if (!await DatabaseExistsAsync(normalized, cancellationToken))
        {
            return;
        }

        // Terminate active connections before dropping.
        await using var connection = new NpgsqlConnection(BuildMaintenanceConnectionString());
        await connection.OpenAsync(cancellationToken);

        // Ends every other session on the target database; the current session is excluded so the
        // maintenance connection stays open for the drop.
        await using (var terminate = new NpgsqlCommand(
            "SELECT pg_terminate_backend(pid) FROM pg_stat_activity " +
            "WHERE datname = @name AND pid <> pg_backend_pid()",
            connection))
        {
            terminate.Parameters.AddWithValue("name", normalized);
            await terminate.ExecuteNonQueryAsync(cancellationToken);
        }

        // IF EXISTS tolerates the database disappearing after the existence check, and WITH
        // (FORCE) ends sessions that connected after the terminate step.
        await using (var drop = new NpgsqlCommand(
            $"DROP DATABASE IF EXISTS {QuoteIdentifier(normalized)} WITH (FORCE)",
            connection))
        {
            await drop.ExecuteNonQueryAsync(cancellationToken);
        }
    }

    public virtual async Task<List<string>> GetDatabaseNamesAsync(CancellationToken cancellationToken = default)
    {
        await using var connection = new NpgsqlConnection(BuildMaintenanceConnectionString());
        await connection.OpenAsync(cancellationToken);

        // The list includes every database on the server, system and template databases too,
        // sorted by name.
        await using var command     = new NpgsqlCommand(
            "SELECT datname FROM pg_database ORDER BY datname",
            connection);
        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        var names = new List<string>();

        while (await reader.ReadAsync(cancellationToken))
        {
            names.Add(reader.GetString(0));
        }

        return names;
    }

    protected virtual string EnsureSafeDatabaseName(string databaseName)
    {
        // Null is treated as empty and surrounding whitespace is removed before validation; the
        // exception data carries the caller's original, untrimmed input.
        var normalized = (databaseName ?? string.Empty).Trim();

        if (!TenantDomainConsts.IsValidDatabaseName(normalized))
        {
            throw new BusinessException("RenraTia:040011")
                .WithData("databaseName", databaseName ?? string.Empty);
        }

        return normalized;
    }

    protected virtual string QuoteIdentifier(string identifier)
    {
        // Embedded double quotes are doubled; for example, a"b becomes "a""b".
        return "\"" + identifier.Replace("\"", "\"\"") + "\"";
    }

    protected virtual string QuoteLiteral(string value)
    {
        // Embedded single quotes are doubled; for example, o'k becomes 'o''k'.
        return "'" + value.Replace("'", "''") + "'";
    }
}

// Connection string parts and database-name rules for tenant databases.
using System.Text.RegularExpressions;
using Npgsql;

namespace RenraTia.MultiTenancy;

public class PostgresConnectionStringParts(string? connectionString)
{
    private readonly NpgsqlConnectionStringBuilder _builder = new(connectionString);

    public string? Host => _builder.Host;
    public int Port => _builder.Port;
    public string? UserName => _builder.Username;

    public static PostgresConnectionStringParts Parse(string? connectionString) => new(connectionString);

    /// <summary>
    /// Copies every setting of the parsed string and replaces only Database; the stored builder is
    /// left unchanged.
    /// </summary>
    public string ToConnectionString(string database)
        => new NpgsqlConnectionStringBuilder(_builder.ConnectionString) { Database = database }.ConnectionString;
}

public static class TenantDomainConsts
{
    /// <summary>
    /// One letter or underscore, then at most 62 letters, digits or underscores, so 1 to 63
    /// characters in all; \z also rejects a trailing newline, so "tenant_01" passes and "1tenant"
    /// fails.
    /// </summary>
    public static bool IsValidDatabaseName(string name) => Regex.IsMatch(name, @"^[A-Za-z_][A-Za-z0-9_]{0,62}\z");
}

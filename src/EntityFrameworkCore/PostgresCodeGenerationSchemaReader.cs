/*
 * Reads the public schema of the current PostgreSQL database for code generation. GetTablesAsync
 * opens the context's connection if needed and runs three catalog queries on it in turn: tables
 * with comments and row estimates, every column, and primary-key columns. It then attaches columns
 * to their tables by name and flags key columns. Afterward it closes the connection only if it
 * opened it. GetTableAsync reuses the full read and picks one table.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenraTia.Platform.CodeGeneration;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using System.Data.Common;

namespace RenraTia.EntityFrameworkCore;

/// <summary>
/// ABP registers the class under ICodeGenerationSchemaReader, the type that consumers resolve.
/// </summary>
[ExposeServices(typeof(ICodeGenerationSchemaReader))]
public class PostgresCodeGenerationSchemaReader : ICodeGenerationSchemaReader, ITransientDependency
{
    private readonly IDbContextProvider<RenraTiaDbContext> _dbContextProvider;

    public PostgresCodeGenerationSchemaReader(IDbContextProvider<RenraTiaDbContext> dbContextProvider)
    {
        _dbContextProvider = dbContextProvider;
    }

    public async Task<List<DbTableInfo>> GetTablesAsync()
    {
        var dbContext = await _dbContextProvider.GetDbContextAsync();
        var connection = dbContext.Database.GetDbConnection();
        // Remembers whether this method opened the connection, so a connection already opened by
        // the unit of work or a caller is left open by the finally block.
        var shouldClose = connection.State != System.Data.ConnectionState.Open;

        if (shouldClose)
        {
            await dbContext.Database.OpenConnectionAsync();
        }

        try
        {
            // The queries run one after another because each one holds an open reader on the same
            // connection until it finishes; passing null as the table name loads the columns of
            // all public tables at once.
            var tables = await ReadTablesAsync(connection);
            var columns = await ReadColumnsAsync(connection, tableName: null);
            var primaryKeys = await ReadPrimaryKeysAsync(connection);

            foreach (var table in tables)
            {
                // Columns keep the query's ordinal order; a table with no rows in
                // information_schema.columns gets an empty list.
                table.Columns = columns
                    .Where(x => x.tableName == table.Name)
                    .Select(x => x.column)
                    .ToList();

                foreach (var column in table.Columns)
                {
                    // A composite key marks each of its columns, because the key set holds one
                    // table and column pair per key column.
                    column.IsPrimaryKey = primaryKeys.Contains((table.Name, column.Name));
                }
            }

            return tables;
        }
        finally
        {
            if (shouldClose)
            {
                await dbContext.Database.CloseConnectionAsync();
            }
        }
    }

    public async Task<DbTableInfo?> GetTableAsync(string tableName)
    {
        // Loads the whole schema on every call and returns the first name match ignoring case, or
        // null when nothing matches.
        var tables = await GetTablesAsync();
        return tables.FirstOrDefault(x => string.Equals(x.Name, tableName, StringComparison.OrdinalIgnoreCase));
    }

    private static async Task<List<DbTableInfo>> ReadTablesAsync(DbConnection connection)
    {
        var result = new List<DbTableInfo>();

        await using var command = connection.CreateCommand();
        // Only ordinary tables (relkind 'r') in public are listed, so views are left out;
        // reltuples is the planner's estimate kept by VACUUM and ANALYZE, not an exact count; its -1
        // for a table never vacuumed or analysed is read as 0.
        command.CommandText = """
            SELECT c.relname AS table_name,
                   obj_description(c.oid) AS table_comment,
                   c.reltuples::bigint AS row_count
            FROM pg_class c
            JOIN pg_namespace n ON n.oid = c.relnamespace
            WHERE n.nspname = 'public' AND c.relkind = 'r'
            ORDER BY c.relname;
            """;

        await using var reader = await command.ExecuteReaderAsync();
        while (await reader.ReadAsync())
        {
            result.Add(new DbTableInfo
            {
                Name = reader.GetString(0),
                Schema = "public",
                Comment = reader.IsDBNull(1) ? null : reader.GetString(1),
                EstimatedRowCount = reader.IsDBNull(2) ? 0 : Math.Max(reader.GetInt64(2), 0)
            });
        }

        return result;
    }

    private static async Task<List<(string tableName, DbColumnInfo column)>> ReadColumnsAsync(DbConnection connection, string? tableName)
    {
        var result = new List<(string tableName, DbColumnInfo column)>();

        await using var command = connection.CreateCommand();
        command.CommandText = """
            SELECT c.table_name,
                   c.column_name,
                   c.data_type,
                   c.is_nullable,
                   c.character_maximum_length,
                   c.column_default,
                   c.is_identity,
                   col_description(format('%I.%I', c.table_schema, c.table_name)::regclass, c.ordinal_position) AS column_comment
            FROM information_schema.columns c
            WHERE c.table_schema = 'public'
              AND (CAST(@tableName AS text) IS NULL OR c.table_name = CAST(@tableName AS text))
            ORDER BY c.table_name, c.ordinal_position;
            """;
        // A null table name is sent as DBNull, which makes the CAST(...) IS NULL test true so
        // every public column is returned; the casts give the parameter a text type even when it
        // is null.
        var parameter = command.CreateParameter();
        parameter.ParameterName = "tableName";
        parameter.Value = (object?)tableName ?? DBNull.Value;
        command.Parameters.Add(parameter);

        await using var reader = await command.ExecuteReaderAsync();
        while (await reader.ReadAsync())
        {
            // The default is read first because the identity test also uses it. A column counts as
            // identity when information_schema marks it so, or when its default starts with
            // nextval, e.g. a serial column defaulting to nextval('orders_id_seq'::regclass).
            // MaxLength stays null for non-character types.
            var defaultValue = reader.IsDBNull(5) ? null : reader.GetString(5);
            result.Add((
                reader.GetString(0),
                new DbColumnInfo
                {
                    Name = reader.GetString(1),
                    DataType = reader.GetString(2),
                    IsNullable = string.Equals(reader.GetString(3), "YES", StringComparison.OrdinalIgnoreCase),
                    MaxLength = reader.IsDBNull(4) ? null : reader.GetInt32(4),
                    DefaultValue = defaultValue,
                    IsIdentity = (!reader.IsDBNull(6) && string.Equals(reader.GetString(6), "YES", StringComparison.OrdinalIgnoreCase))
                        || (defaultValue is not null && defaultValue.StartsWith("nextval", StringComparison.OrdinalIgnoreCase)),
                    Comment = reader.IsDBNull(7) ? null : reader.GetString(7)
                }));
        }

        return result;
    }

    private static async Task<HashSet<(string tableName, string columnName)>> ReadPrimaryKeysAsync(DbConnection connection)
    {
        // A set collapses duplicate pairs and gives constant-time Contains lookups in
        // GetTablesAsync.
        var result = new HashSet<(string tableName, string columnName)>();

        await using var command = connection.CreateCommand();
        // Each column of a primary-key constraint in public yields one pair; joining on both
        // constraint name and schema keeps same-named constraints in other schemas apart.
        command.CommandText = """
            SELECT tc.table_name, kcu.column_name
            FROM information_schema.table_constraints tc
            JOIN information_schema.key_column_usage kcu
              ON tc.constraint_name = kcu.constraint_name AND tc.table_schema = kcu.table_schema
            WHERE tc.constraint_type = 'PRIMARY KEY' AND tc.table_schema = 'public';
            """;

        await using var reader = await command.ExecuteReaderAsync();
        while (await reader.ReadAsync())
        {
            result.Add((reader.GetString(0), reader.GetString(1)));
        }

        return result;
    }
}

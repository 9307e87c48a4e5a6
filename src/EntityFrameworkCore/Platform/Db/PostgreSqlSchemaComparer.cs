/*
 * Compares the tables, columns and indexes that the EF Core model of RenraTiaDbContext expects
 * with what pg_catalog reports for the public schema, and lists migrations found on only one side.
 * CompareAsync drives the work: it builds the model view from a short-lived context, reads the
 * live catalog over a raw Npgsql connection, and reads the migration history. It then diffs tables
 * by name and hands each table present on both sides to BuildTableDiff. Name lookups are
 * case-insensitive, except columns, which PostgreSQL keeps apart when only their case differs. The
 * migrations history table is dropped from both views, so it never appears as extra or missing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using RenraTia.Platform.Db;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Npgsql;
using Npgsql.EntityFrameworkCore.PostgreSQL;
using Volo.Abp.BackgroundJobs.EntityFrameworkCore;
using Volo.Abp.AuditLogging.EntityFrameworkCore;
using Volo.Abp.BlobStoring.Database.EntityFrameworkCore;
using Volo.Abp.DependencyInjection;
using Volo.Abp.FeatureManagement.EntityFrameworkCore;
using Volo.Abp.Identity.EntityFrameworkCore;
using Volo.Abp.OpenIddict.EntityFrameworkCore;
using Volo.Abp.PermissionManagement.EntityFrameworkCore;
using Volo.Abp.SettingManagement.EntityFrameworkCore;
using Volo.Abp.TenantManagement.EntityFrameworkCore;

namespace RenraTia.EntityFrameworkCore.Platform.Db;

/// <summary>
/// PostgreSQL 实现：基于 EF Core 迁移元数据 + pg_catalog 比对库结构。
/// </summary>
[ExposeServices(typeof(IDatabaseSchemaComparer))]
public class PostgreSqlSchemaComparer : IDatabaseSchemaComparer, ITransientDependency
{
    /// <summary>
    /// Only tables in this schema are compared; model tables with a blank schema are treated as
    /// belonging to it.
    /// </summary>
    private const string SchemaName = "public";
    private const string MigrationsHistoryTable = "__EFMigrationsHistory";

    /// <summary>
    /// Used both for the EF context that supplies model metadata and for the catalog and history
    /// queries, so both sides describe the same database.
    /// </summary>
    private readonly string _connectionString;
    private readonly ILogger<PostgreSqlSchemaComparer> _logger;

    public PostgreSqlSchemaComparer(IConfiguration configuration, ILogger<PostgreSqlSchemaComparer> logger)
    {
        _logger = logger;
        // Prefers Read, falls back to Default, and fails at construction when neither exists, so a
        // missing setting surfaces before any comparison runs.
        _connectionString = configuration.GetConnectionString("Read")
            ?? configuration.GetConnectionString("Default")
            ?? throw new ArgumentNullException(nameof(configuration), "Neither ConnectionStrings:Read nor ConnectionStrings:Default is configured.");
    }

    public async Task<DatabaseDiffDto> CompareAsync()
    {
        var modelTables = LoadModelTables();

        var (dbTables, dbColumns, dbIndexes, databaseName) = await LoadDatabaseSchemaAsync();

        var migrationDiffs = await LoadMigrationDiffsAsync();

        var result = new DatabaseDiffDto
        {
            DatabaseName = databaseName,
            GeneratedAt = DateTime.Now,
            ModelTableCount = modelTables.Count,
            DatabaseTableCount = dbTables.Count
        };

        // 表差异
        foreach (var table in modelTables.Keys.OrderBy(x => x, StringComparer.OrdinalIgnoreCase))
        {
            // A model table absent from the database is reported once here, and its columns and
            // indexes are not compared below.
            if (!dbTables.Contains(table))
            {
                result.MissingTables.Add(table);
            }
        }

        foreach (var table in dbTables.OrderBy(x => x, StringComparer.OrdinalIgnoreCase))
        {
            if (!modelTables.ContainsKey(table))
            {
                result.ExtraTables.Add(table);
            }
        }

        // 字段 / 索引差异
        foreach (var (table, modelTable) in modelTables.OrderBy(x => x.Key, StringComparer.OrdinalIgnoreCase))
        {
            // Every database table has an entry in dbColumns, so this lookup fails exactly for
            // tables already reported missing, which keeps their columns from being listed one by
            // one.
            if (!dbColumns.TryGetValue(table, out var dbTableColumns))
            {
                continue;
            }

            // The loader gives every database table an index list, so the empty-list fallback only
            // guards the lookup.
            var tableDiff = BuildTableDiff(
                table,
                modelTable,
                dbTableColumns,
                dbIndexes.TryGetValue(table, out var tableIndexes) ? tableIndexes : new List<IndexDto>());

            // Tables that match fully are left out, so TableDiffs holds only tables with at least
            // one difference.
            if (tableDiff.HasDifferences)
            {
                result.TableDiffs.Add(tableDiff);
            }
        }

        result.MigrationDiffs = migrationDiffs;
        return result;
    }

    /// <summary>
    /// Built from plain Npgsql options outside dependency injection; it is used only to read model
    /// metadata and the migration list, not to query data.
    /// </summary>
    private RenraTiaDbContext CreateDesignTimeContext()
    {
        var options = new DbContextOptionsBuilder<RenraTiaDbContext>()
            .UseNpgsql(_connectionString)
            .Options;
        return new RenraTiaDbContext(options);
    }

    private Dictionary<string, ModelTable> LoadModelTables()
    {
        using var context = CreateDesignTimeContext();
        // IDesignTimeModel exposes the full model with relational facets such as store types and
        // index names, from which the relational view yields each table's mapped columns.
        var relationalModel = context.GetService<IDesignTimeModel>().Model.GetRelationalModel();
        var result = new Dictionary<string, ModelTable>(StringComparer.OrdinalIgnoreCase);
        foreach (var table in relationalModel.Tables)
        {
            if (!string.IsNullOrEmpty(table.Schema) && !table.Schema.Equals(SchemaName, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            if (table.Name.Equals(MigrationsHistoryTable, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            var modelTable = new ModelTable();
            foreach (var column in table.Columns)
            {
                // StoreType is the PostgreSQL type text the model maps the column to; it is
                // compared later only after NormalizeType.
                modelTable.Columns[column.Name] = new ColumnDto
                {
                    Name = column.Name,
                    Type = column.StoreType,
                    Nullable = column.IsNullable
                };
            }

            foreach (var index in table.Indexes)
            {
                // Columns are joined in index order with a bare comma, the same format string_agg
                // produces in the catalog query, e.g. TenantId,Name, so both sides key alike.
                var columns = string.Join(",", index.Columns.Select(c => c.Name));
                // An unnamed index falls back to its column list as its name; IsPrimaryKey is
                // always false for model indexes.
                modelTable.Indexes.Add(new IndexDto
                {
                    Name = index.Name ?? columns,
                    Columns = columns,
                    IsUnique = index.IsUnique,
                    IsPrimaryKey = false
                });
            }

            // Because the dictionary ignores case, a later table whose name differs only in case
            // would overwrite an earlier one.
            result[table.Name] = modelTable;
        }

        return result;
    }

    private async Task<(HashSet<string> Tables, Dictionary<string, Dictionary<string, ColumnDto>> Columns, Dictionary<string, List<IndexDto>> Indexes, string DatabaseName)>
        LoadDatabaseSchemaAsync()
    {
        // One connection serves three sequential reads (tables, then columns, then indexes), and
        // the later reads keep only rows for tables the first read registered.
        await using var connection = new NpgsqlConnection(_connectionString);
        await connection.OpenAsync();

        var databaseName = connection.Database;
        var tables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var columns = new Dictionary<string, Dictionary<string, ColumnDto>>(StringComparer.OrdinalIgnoreCase);
        var indexes = new Dictionary<string, List<IndexDto>>(StringComparer.OrdinalIgnoreCase);

        // relkind 'r' restricts the list to ordinary tables, so views and sequences are not
        // listed.
        await using (var cmd = new NpgsqlCommand(
            "SELECT c.relname AS TableName FROM pg_catalog.pg_class c " +
            "JOIN pg_catalog.pg_namespace n ON n.oid = c.relnamespace WHERE n.nspname = @schema AND c.relkind = 'r'",
            connection))
        {
            cmd.Parameters.AddWithValue("schema", SchemaName);
            await using var reader = await cmd.ExecuteReaderAsync();
            while (await reader.ReadAsync())
            {
                var tableName = reader.GetString(0);
                if (tableName.Equals(MigrationsHistoryTable, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                tables.Add(tableName);
                // Each table gets an empty column map and index list here; the later readers fill
                // them, and CompareAsync relies on their presence.
                columns[tableName] = new Dictionary<string, ColumnDto>(StringComparer.Ordinal);
                indexes[tableName] = new List<IndexDto>();
            }
        }

        // format_type with atttypmod renders the type with its modifiers, such as a length or
        // precision, so it can be compared with the model's store type; attnum > 0 skips system
        // columns and attisdropped skips dropped ones.
        await using (var cmd = new NpgsqlCommand(
            "SELECT c.relname AS TableName, a.attname AS ColumnName, " +
            "       pg_catalog.format_type(t.oid, a.atttypmod) AS DataType, " +
            "       NOT a.attnotnull AS Nullable " +
            "FROM pg_catalog.pg_attribute a " +
            "JOIN pg_catalog.pg_class c ON c.oid = a.attrelid " +
            "JOIN pg_catalog.pg_namespace n ON n.oid = c.relnamespace " +
            "JOIN pg_catalog.pg_type t ON t.oid = a.atttypid " +
            "WHERE n.nspname = @schema AND c.relkind = 'r' AND a.attnum > 0 AND NOT a.attisdropped",
            connection))
        {
            cmd.Parameters.AddWithValue("schema", SchemaName);
            await using var reader = await cmd.ExecuteReaderAsync();
            while (await reader.ReadAsync())
            {
                var tableName = reader.GetString(0);
                // Rows for the history table, or for anything not registered above, are skipped.
                if (!columns.TryGetValue(tableName, out var tableCols))
                {
                    continue;
                }

                var column = new ColumnDto
                {
                    Name = reader.GetString(1),
                    Type = reader.GetString(2),
                    Nullable = reader.GetBoolean(3)
                };
                tableCols[column.Name] = column;
            }
        }

        // The subquery turns the indkey array into a comma-joined column list in key order.
        // Expression keys have attnum 0, match no attribute and drop out, so an index made only of
        // expressions yields an empty string.
        await using (var cmd = new NpgsqlCommand(
            "SELECT c.relname AS TableName, i.relname AS IndexName, " +
            "       COALESCE((SELECT string_agg(att.attname, ',' ORDER BY x.ord) " +
            "                 FROM unnest(ix.indkey) WITH ORDINALITY AS x(attnum, ord) " +
            "                 JOIN pg_catalog.pg_attribute att ON att.attrelid = ix.indrelid AND att.attnum = x.attnum), '') AS Columns, " +
            "       ix.indisunique AS IsUnique, " +
            "       ix.indisprimary AS IsPrimaryKey " +
            "FROM pg_catalog.pg_index ix " +
            "JOIN pg_catalog.pg_class i ON i.oid = ix.indexrelid " +
            "JOIN pg_catalog.pg_class c ON c.oid = ix.indrelid " +
            "JOIN pg_catalog.pg_namespace n ON n.oid = c.relnamespace " +
            "WHERE n.nspname = @schema",
            connection))
        {
            cmd.Parameters.AddWithValue("schema", SchemaName);
            await using var reader = await cmd.ExecuteReaderAsync();
            while (await reader.ReadAsync())
            {
                var tableName = reader.GetString(0);
                if (!indexes.TryGetValue(tableName, out var tableIndexes))
                {
                    continue;
                }

                tableIndexes.Add(new IndexDto
                {
                    Name = reader.GetString(1),
                    Columns = reader.GetString(2),
                    IsUnique = reader.GetBoolean(3),
                    IsPrimaryKey = reader.GetBoolean(4)
                });
            }
        }

        return (tables, columns, indexes, databaseName);
    }

    /// <summary>
    /// Lists migrations defined in the assembly but absent from the history as Pending, and history
    /// rows with no assembly counterpart as Orphan, each group sorted by id; e.g. assembly {A, B}
    /// and history {B, C} give A Pending, then C Orphan.
    /// </summary>
    private async Task<List<MigrationDiffDto>> LoadMigrationDiffsAsync()
    {
        var result = new List<MigrationDiffDto>();
        using (var designContext = CreateDesignTimeContext())
        {
            var assemblyMigrations = designContext.Database.GetMigrations().ToHashSet(StringComparer.OrdinalIgnoreCase);
            var applied = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // Any failure reading the history, such as a missing table on a fresh database, is
            // logged and treated as no applied migrations, so every assembly migration then shows
            // as Pending.
            try
            {
                await using var connection = new NpgsqlConnection(_connectionString);
                await connection.OpenAsync();

                await using var cmd = new NpgsqlCommand(
                    $"SELECT \"MigrationId\" FROM \"{MigrationsHistoryTable}\"",
                    connection);
                await using var reader = await cmd.ExecuteReaderAsync();
                while (await reader.ReadAsync())
                {
                    applied.Add(reader.GetString(0));
                }
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "读取 {Table} 失败，视为空库", MigrationsHistoryTable);
            }

            foreach (var migrationId in assemblyMigrations.Where(m => !applied.Contains(m)).OrderBy(x => x))
            {
                result.Add(new MigrationDiffDto { MigrationId = migrationId, Status = "Pending" });
            }

            foreach (var migrationId in applied.Where(m => !assemblyMigrations.Contains(m)).OrderBy(x => x))
            {
                result.Add(new MigrationDiffDto { MigrationId = migrationId, Status = "Orphan" });
            }

            return result;
        }
    }

    /// <summary>
    /// Compares one table's columns by name and type, then its non-primary-key indexes by column
    /// list and uniqueness. Index names play no part, so a renamed index on the same columns counts
    /// as matching.
    /// </summary>
    private static TableDiffDto BuildTableDiff(
        string tableName,
        ModelTable modelTable,
        Dictionary<string, ColumnDto> dbColumns,
        List<IndexDto> dbIndexes)
    {
        var tableDiff = new TableDiffDto { TableName = tableName };

        // 字段
        foreach (var (columnName, modelColumn) in modelTable.Columns.OrderBy(x => x.Key, StringComparer.OrdinalIgnoreCase))
        {
            if (!dbColumns.TryGetValue(columnName, out var dbColumn))
            {
                tableDiff.MissingColumns.Add(modelColumn);
                continue;
            }

            // Types are compared after normalizing; e.g. timestamp with time zone and timestamp
            // both become timestamp and count as equal.
            if (!NormalizeType(modelColumn.Type).Equals(NormalizeType(dbColumn.Type), StringComparison.Ordinal))
            {
                tableDiff.TypeMismatches.Add(new ColumnTypeDiffDto
                {
                    Name = columnName,
                    ModelType = modelColumn.Type,
                    DatabaseType = dbColumn.Type
                });
            }
        }

        // Database columns the model does not map are reported as extra.
        foreach (var (columnName, dbColumn) in dbColumns.OrderBy(x => x.Key, StringComparer.OrdinalIgnoreCase))
        {
            if (!modelTable.Columns.ContainsKey(columnName))
            {
                tableDiff.ExtraColumns.Add(dbColumn);
            }
        }

        // 索引
        var modelIndexes = modelTable.Indexes
            .Where(x => !x.IsPrimaryKey)
            .Select(x => IndexKey(x.Columns, x.IsUnique))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        // Keyed by IndexKey, so two database indexes with the same columns and uniqueness share
        // one entry, though each is still checked and can be reported extra.
        var dbIndexMap = new Dictionary<string, IndexDto>(StringComparer.OrdinalIgnoreCase);
        // Primary keys and indexes with an empty column list, i.e. pure expression indexes, are
        // left out of the comparison.
        foreach (var index in dbIndexes.Where(x => !x.IsPrimaryKey && !string.IsNullOrWhiteSpace(x.Columns)))
        {
            var key = IndexKey(index.Columns, index.IsUnique);
            dbIndexMap[key] = index;
            if (!modelIndexes.Contains(key))
            {
                tableDiff.ExtraIndexes.Add(index);
            }
        }

        // A model index counts as missing only when no database index has the same column list and
        // uniqueness.
        foreach (var index in modelTable.Indexes.Where(x => !x.IsPrimaryKey))
        {
            var key = IndexKey(index.Columns, index.IsUnique);
            if (!dbIndexMap.ContainsKey(key))
            {
                tableDiff.MissingIndexes.Add(index);
            }
        }

        return tableDiff;
    }

    /// <summary>
    /// Builds the matching key; e.g. unique on TenantId,Name gives TenantId,Name|u. Column order
    /// matters, so the same columns in another order do not match.
    /// </summary>
    private static string IndexKey(string columns, bool isUnique) => $"{columns}|{(isUnique ? "u" : "n")}";

    /// <summary>
    /// Lower-cases the type, removes the time zone wording and collapses runs of spaces; e.g.
    /// Timestamp  Without Time Zone becomes timestamp.
    /// </summary>
    private static string NormalizeType(string storeType)
    {
        var normalized = storeType
            .ToLowerInvariant()
            .Replace(" with time zone", string.Empty)
            .Replace(" without time zone", string.Empty);

        return string.Join(' ', normalized.Split(' ', StringSplitOptions.RemoveEmptyEntries));
    }

    /// <summary>
    /// Model side of one table: columns keyed by exact name, plus its indexes in model
    /// order.
    /// </summary>
    private sealed class ModelTable
    {
        public Dictionary<string, ColumnDto> Columns { get; } = new(StringComparer.Ordinal);

        public List<IndexDto> Indexes { get; } = new();
    }
}

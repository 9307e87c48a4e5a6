// Compares the EF Core model and migrations with the database schema.
namespace RenraTia.Platform.Db;

public interface IDatabaseSchemaComparer
{
    Task<DatabaseDiffDto> CompareAsync();
}

public class DatabaseDiffDto
{
    public string DatabaseName { get; set; }
    public DateTime GeneratedAt { get; set; }
    /// <summary>
    /// The model and database table counts are stored apart from the name lists, so totals can be
    /// shown without counting those lists.
    /// </summary>
    public int ModelTableCount { get; set; }
    public int DatabaseTableCount { get; set; }
    public List<string> MissingTables { get; set; } = [];
    public List<string> ExtraTables { get; set; } = [];
    public List<TableDiffDto> TableDiffs { get; set; } = [];
    public List<MigrationDiffDto> MigrationDiffs { get; set; } = [];
}

public class TableDiffDto
{
    public string TableName { get; set; }
    public List<ColumnDto> MissingColumns { get; set; } = [];
    public List<ColumnDto> ExtraColumns { get; set; } = [];
    public List<ColumnTypeDiffDto> TypeMismatches { get; set; } = [];
    public List<IndexDto> ExtraIndexes { get; set; } = [];
    public List<IndexDto> MissingIndexes { get; set; } = [];

    /// <summary>
    /// Computed on each read from the five lists: a table with only one missing index gives a sum
    /// of 1 and so true.
    /// </summary>
    public bool HasDifferences => MissingColumns.Count + ExtraColumns.Count + TypeMismatches.Count + ExtraIndexes.Count + MissingIndexes.Count > 0;
}

public class ColumnDto
{
    public string Name { get; set; }
    public string Type { get; set; }
    public bool Nullable { get; set; }
}

public class IndexDto
{
    public string Name { get; set; }
    /// <summary>
    /// Columns is one string, so a multi-column index is described by a single joined value.
    /// </summary>
    public string Columns { get; set; }
    public bool IsUnique { get; set; }
    public bool IsPrimaryKey { get; set; }
}

public class ColumnTypeDiffDto
{
    public string Name { get; set; }
    /// <summary>
    /// ModelType and DatabaseType are plain strings, one from each side.
    /// </summary>
    public string ModelType { get; set; }
    public string DatabaseType { get; set; }
}

public class MigrationDiffDto
{
    public string MigrationId { get; set; }
    /// <summary>
    /// Status is free text; no set of values is defined here.
    /// </summary>
    public string Status { get; set; }
}

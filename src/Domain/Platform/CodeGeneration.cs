// Reads table and column metadata for code generation.
namespace RenraTia.Platform.CodeGeneration;

public interface ICodeGenerationSchemaReader
{
    Task<List<DbTableInfo>> GetTablesAsync();

    /// <summary>
    /// The nullable result leaves room for a name that matches no table.
    /// </summary>
    Task<DbTableInfo?> GetTableAsync(string tableName);
}

public class DbTableInfo
{
    /// <summary>
    /// Name and Schema are kept apart, so two tables with the same name in different schemas stay
    /// distinct.
    /// </summary>
    public string Name { get; set; }
    public string Schema { get; set; }
    public string? Comment { get; set; }
    public long EstimatedRowCount { get; set; }
    public List<DbColumnInfo> Columns { get; set; } = [];
}

public class DbColumnInfo
{
    public string Name { get; set; }
    public string DataType { get; set; }
    public bool IsNullable { get; set; }
    public int? MaxLength { get; set; }
    public string? DefaultValue { get; set; }
    public bool IsIdentity { get; set; }
    public string? Comment { get; set; }
    /// <summary>
    /// Set per column, so a composite key shows up as several flagged columns.
    /// </summary>
    public bool IsPrimaryKey { get; set; }
}

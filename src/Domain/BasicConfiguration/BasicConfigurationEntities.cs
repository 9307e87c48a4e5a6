// Dictionary entities: dictionary types and their entries.
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace RenraTia.BasicConfiguration;

/// <summary>
/// Dictionary type with an int key, filtered by tenant through IMultiTenant; lower-case type (a
/// string) and upper-case Type (an int) are two separate properties because C# names are
/// case-sensitive.
/// </summary>
public class SysDictType : Entity<int>, IMultiTenant
{
    public const int CodeMaxLength = 100;

    public Guid? TenantId { get; set; }
    public int? ParentId { get; set; }
    public string dictName { get; set; } = string.Empty;
    public string dictType { get; set; } = string.Empty;
    public string status { get; set; } = string.Empty;
    public string type { get; set; } = string.Empty;
    public string remark { get; set; } = string.Empty;
    public string customSql { get; set; } = string.Empty;
    public string Code { get; set; } = string.Empty;
    public int Type { get; set; }
    /// <summary>
    /// Starts as an empty list, so a new instance never has null Children.
    /// </summary>
    public ICollection<SysDictData> Children { get; set; } = new List<SysDictData>();
}

/// <summary>
/// Dictionary entry; it names its type both by SysDictTypeId (an int key) and by the dictType
/// string, and nothing here keeps the two in step.
/// </summary>
public class SysDictData : Entity<int>, IMultiTenant
{
    /// <summary>
    /// Limit for Info, which, unlike the other text fields, may be null.
    /// </summary>
    public const int InfoMaxLength = 500;

    public Guid? TenantId { get; set; }
    public int? ParentId { get; set; }
    public int dictSort { get; set; }
    public string dictLabel { get; set; } = string.Empty;
    public string dictValue { get; set; } = string.Empty;
    public string dictType { get; set; } = string.Empty;
    public string cssClass { get; set; } = string.Empty;
    public string listClass { get; set; } = string.Empty;
    public string isDefault { get; set; } = string.Empty;
    public string status { get; set; } = string.Empty;
    public string remark { get; set; } = string.Empty;
    public string langKey { get; set; } = string.Empty;
    public int SysDictTypeId { get; set; }
    public int? DictTypeCode { get; set; }
    public int Sort { get; set; }
    public string? Info { get; set; }
}

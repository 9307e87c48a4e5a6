// Catalogue entities: subjects, publishing houses, textbooks, volumes, units and tenant grants.
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace RenraTia.TextbookInfo;

/// <summary>
/// Defines the catalogue entities, each tenant-scoped through IMultiTenant and linked to its
/// parents only by id properties, with no navigation properties. Subjects and publishing houses are
/// parents of textbooks, which hold SubjectId and PublishingHouseId. Volumes hold TextbookId and a
/// nullable SubjectId. Units hold VolumeId, TextbookId and SubjectId. Five are audited aggregate
/// roots with int keys, and TenantTextbookGrant is a fully audited entity keyed by Guid that links
/// a tenant to a textbook and an optional adoption textbook. Non-nullable strings start as
/// string.Empty, so a fresh instance never holds null for them.
/// </summary>
public class Subject : AuditedAggregateRoot<int>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    /// <summary>
    /// Title is the required string here, while Name is nullable, the reverse of PublishingHouse,
    /// Textbook, Volume and Unit.
    /// </summary>
    public string Title { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string Code { get; set; } = string.Empty;
    public string? Name { get; set; }
    public string? EmbeddingText { get; set; }
    public string? EmbeddingModel { get; set; }
}

public class PublishingHouse : AuditedAggregateRoot<int>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public int Sort { get; set; }
    public string Code { get; set; } = string.Empty;
    public string? SupplierCode { get; set; }
}

public class Textbook : AuditedAggregateRoot<int>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string ShortName { get; set; } = string.Empty;
    public string? Description { get; set; }
    public int Sort { get; set; }
    public Guid? CoverId { get; set; }
    public bool Published { get; set; }
    public int? ActualId { get; set; }
    public int StageId { get; set; }
    public int StandardYear { get; set; }
    public int SubjectId { get; set; }
    public int PublishingHouseId { get; set; }
    public string Code { get; set; } = string.Empty;
    public string? Isbn { get; set; }
    public string? EmbeddingText { get; set; }
    public string? EmbeddingModel { get; set; }
    public string? Summary { get; set; }
    public string? SummaryModel { get; set; }
}

public class Volume : AuditedAggregateRoot<int>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string ShortName { get; set; } = string.Empty;
    public string? Description { get; set; }
    public int Sort { get; set; }
    public Guid? CoverId { get; set; }
    public bool Published { get; set; }
    public int? ActualId { get; set; }
    public int GradeNo { get; set; }
    public int TermNo { get; set; }
    public int TextbookId { get; set; }
    /// <summary>
    /// SubjectId is nullable on Volume, while Textbook and Unit declare it as a plain int.
    /// </summary>
    public int? SubjectId { get; set; }
    public int? VolumeNo { get; set; }
    public string Code { get; set; } = string.Empty;
    public string? EmbeddingText { get; set; }
    public string? EmbeddingModel { get; set; }
}

public class Unit : AuditedAggregateRoot<int>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string ShortName { get; set; } = string.Empty;
    public string? Title { get; set; }
    public string? Description { get; set; }
    public int Sort { get; set; }
    public Guid? CoverId { get; set; }
    public bool Published { get; set; }
    public int? ActualId { get; set; }
    public int VolumeId { get; set; }
    public int TextbookId { get; set; }
    public int SubjectId { get; set; }
    /// <summary>
    /// UnitNo is nullable, so a unit can exist without a number.
    /// </summary>
    public int? UnitNo { get; set; }
    public string Code { get; set; } = string.Empty;
    public string? EmbeddingText { get; set; }
    public string? EmbeddingModel { get; set; }
}

/// <summary>
/// FullAuditedEntity adds deletion auditing and soft delete on top of creation and modification
/// auditing, and the Guid key differs from the int keys of the other catalogue entities.
/// </summary>
public class TenantTextbookGrant : FullAuditedEntity<Guid>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public int TextbookId { get; set; }
    /// <summary>
    /// AdoptionTextbookId is optional, while TextbookId is always present on a grant.
    /// </summary>
    public int? AdoptionTextbookId { get; set; }
}

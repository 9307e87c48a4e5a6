// Tenancy entities: domains, the tenant database registry, content publishing and its ledger,
// tenant profiles and operation audit logs.
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace RenraTia.MultiTenancy;

/// <summary>
/// One host name per row; IMultiTenant lets ABP's filter hide other tenants' domains, and a null
/// TenantId marks a host-side domain.
/// </summary>
public class TenantDomain : Entity<Guid>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public string Host { get; set; } = string.Empty;
    public string? RedirectToHost { get; set; }
    public string? Entry { get; set; }
}

/// <summary>
/// Not IMultiTenant, and TenantId is non-nullable, so ABP does not filter these rows by the current
/// tenant and each row names its tenant explicitly.
/// </summary>
public class TenantDatabase : Entity<Guid>
{
    public Guid TenantId { get; set; }
    public string Server { get; set; } = string.Empty;
    public int Port { get; set; }
    public string DatabaseName { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;
    public string? EncryptedPassword { get; set; }
    public string? ServerGroup { get; set; }
    public string? LastError { get; set; }
    public string? LastContentVersion { get; set; }
    /// <summary>
    /// Three states: true, false, or null when no health value has been stored.
    /// </summary>
    public bool? IsHealthy { get; set; }
    public DateTime? LastHealthCheckAt { get; set; }
    public string? LastHealthMessage { get; set; }
    public string? SerializedSettings { get; set; }

    /// <summary>
    /// Overwrites the version as given, with no comparison to the previous value.
    /// </summary>
    public void SetContentVersion(string contentVersion) => LastContentVersion = contentVersion;
}

/// <summary>
/// Publish ledger row; its affected id arrays have the same shape as ContentSnapshot's TextbookIds
/// and SubjectIds, and Status is a bare int with no enum here.
/// </summary>
public class ContentPublishRecord : Entity<Guid>
{
    public string ContentVersion { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string? Operator { get; set; }
    public DateTime PublishedAt { get; set; }
    public string BatchNo { get; set; } = string.Empty;
    public string? ScopeValue { get; set; }
    public int[] AffectedTextbookIds { get; set; } = [];
    public int[] AffectedSubjectIds { get; set; } = [];
    public int Status { get; set; }
    public DateTime StartedAt { get; set; }
}

/// <summary>
/// RecordId and PublishRecordId are two separate Guid columns; TenantNameSnapshot is a plain string
/// copy, so it keeps the name as written even after a rename.
/// </summary>
public class TenantContentPublishResult : CreationAuditedEntity<Guid>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public Guid RecordId { get; set; }
    public Guid PublishRecordId { get; set; }
    public int Status { get; set; }
    public string TenantNameSnapshot { get; set; } = string.Empty;
    public string? ErrorStep { get; set; }
    public string? ErrorMessage { get; set; }
    public string? ContentVersion { get; set; }
}

/// <summary>
/// Aggregate root with full auditing, so rows are soft-deleted; it is not IMultiTenant and names
/// its target database by DatabaseName, with one TextbookId per row.
/// </summary>
public class ContentSyncState : FullAuditedAggregateRoot<Guid>
{
    public string DatabaseName { get; set; } = string.Empty;
    public int TextbookId { get; set; }
    public string ContentVersion { get; set; } = string.Empty;
    public DateTime SyncedAt { get; set; }
    public string? SourceTable { get; set; }
    public string? SourceId { get; set; }
}

public class TenantProfile : Entity<Guid>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public string? BrandName { get; set; }
    public string? BrandDisplayName { get; set; }
    public string? SalesOwner { get; set; }
    public string? ThemeTokens { get; set; }
    public string? MaintenanceMessage { get; set; }
    public string? Source { get; set; }
    /// <summary>
    /// IsolationMode and DomainMode are bare ints whose meanings are not defined here.
    /// </summary>
    public int IsolationMode { get; set; }
    public int DomainMode { get; set; }
    public string? CustomerCode { get; set; }
    public string? LegalName { get; set; }
    public string? DatabaseSchema { get; set; }
    public bool IsCodeEnabled { get; set; }
    public string? Code { get; set; }
    public Guid? QueryOperatorId { get; set; }
    public DateOnly? QueryDateLocal { get; set; }
    public string? QueryKind { get; set; }
    public string? RegistrationNumber { get; set; }
    public string? TaxId { get; set; }
    public string? Country { get; set; }
}

public class TenantOperationAuditLog : CreationAuditedEntity<Guid>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    /// <summary>
    /// TenantId drives ABP's tenant filter, while TargetTenantId is a plain column, so a host-side
    /// row can still record the tenant it concerns.
    /// </summary>
    public Guid? TargetTenantId { get; set; }
    public string? OperationKey { get; set; }
    public string Action { get; set; } = string.Empty;
    public string TargetKey { get; set; } = string.Empty;
    public string? OldValue { get; set; }
    public string? NewValue { get; set; }
    public string? OperatorName { get; set; }
    public string? IpAddress { get; set; }
    public string Result { get; set; } = string.Empty;
    public string? ErrorMessage { get; set; }
}

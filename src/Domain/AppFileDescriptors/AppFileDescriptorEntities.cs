// Stored file records.
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace RenraTia.AppFileDescriptors;

/// <summary>
/// File metadata row with creation auditing; through IMultiTenant, ABP filters it by TenantId, and
/// a null TenantId marks a host-side row.
/// </summary>
public class AppFileDescriptor : CreationAuditedEntity<Guid>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string MimeType { get; set; } = string.Empty;
    public string? BlobName { get; set; }
    public string? ContentHash { get; set; }
    public string? StorageProvider { get; set; }
    public long Size { get; set; }
    public string ContainerName { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
    public string? Blake3Hash { get; set; }
    public string? Source { get; set; }
    public string? EntityType { get; set; }
    /// <summary>
    /// EntityId is a string, so keys of any type, Guid or int, fit in it.
    /// </summary>
    public string? EntityId { get; set; }
}

// Creating, migrating, seeding and probing one tenant's own database.
namespace RenraTia.MultiTenancy.Provisioning;

/// <summary>
/// Every operation takes only a tenant id, so an implementation has to resolve that tenant's
/// database settings itself.
/// </summary>
public interface ITenantDatabaseProvisioner
{
    Task<bool> IsConfiguredAsync(Guid tenantId, CancellationToken cancellationToken = default);

    Task<bool> EnsureDatabaseAsync(Guid tenantId, CancellationToken cancellationToken = default);

    Task<TenantMigrationReportItem> MigrateAsync(Guid tenantId, CancellationToken cancellationToken = default);

    Task SeedAsync(Guid tenantId, CancellationToken cancellationToken = default);

    Task<TenantDatabaseProbeResult> TestConnectionAsync(Guid tenantId, CancellationToken cancellationToken = default);
}

/// <summary>
/// All text fields are nullable, so an item can be returned even when the tenant name or database
/// name is unknown.
/// </summary>
public class TenantMigrationReportItem
{
    public Guid TenantId { get; set; }
    public string? TenantName { get; set; }
    public string? DatabaseName { get; set; }
    public bool Success { get; set; }
    public string? ErrorStep { get; set; }
    public string? ErrorMessage { get; set; }
    public long DurationMs { get; set; }
    public string? FromMigration { get; set; }
    public string? ToMigration { get; set; }
}

/// <summary>
/// Success and DatabaseExists are separate flags, and ServerVersion and LastAppliedMigration are
/// nullable, so a probe can report a reachable server whose database is missing.
/// </summary>
public class TenantDatabaseProbeResult
{
    public bool Success { get; set; }
    public bool DatabaseExists { get; set; }
    public string? ServerVersion { get; set; }
    public string? LastAppliedMigration { get; set; }
    public string? Error { get; set; }
    public long ElapsedMilliseconds { get; set; }
}

// Report subscriptions.
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace RenraTia.Platform.Reporting;

/// <summary>
/// Filtered by tenant; NextRunTime is nullable and IsEnabled defaults to false.
/// </summary>
public class ReportSubscription : Entity<Guid>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public bool IsEnabled { get; set; }
    public DateTime? NextRunTime { get; set; }
}

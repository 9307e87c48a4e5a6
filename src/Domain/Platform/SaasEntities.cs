// SaaS editions, subscriptions, billing and invoices.
using Volo.Abp.Domain.Entities;

namespace RenraTia.Platform.Saas;

public class TenantEdition : Entity<Guid>;

/// <summary>
/// EndTime always has a value, while DowngradedAt, LastReminderAt and LastReminderDays stay null
/// until a value is stored.
/// </summary>
public class TenantSubscription : Entity<Guid>
{
    public DateTime EndTime { get; set; }
    public DateTime? DowngradedAt { get; set; }
    public DateTime? LastReminderAt { get; set; }
    public int? LastReminderDays { get; set; }
}

public class TenantSubscriptionOrder : Entity<Guid>;

public class BillingStatement : Entity<Guid>;

public class InvoiceRequest : Entity<Guid>
{
    /// <summary>
    /// A nullable Guid, the same key type as AppFileDescriptor.
    /// </summary>
    public Guid? SourceFileId { get; set; }
}

public class InvoiceOcrLog : Entity<Guid>;

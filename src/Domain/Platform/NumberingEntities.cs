// Number sequences, one row per tenant, business code and period.
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace RenraTia.Platform.Numbering;

public class NumberSequence : Entity<Guid>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public string BizCode { get; set; } = string.Empty;
    public string Period { get; set; } = string.Empty;
    public long CurrentValue { get; set; }
}

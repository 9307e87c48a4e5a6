// Portal login sessions.
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace RenraTia.Sessions;

/// <summary>
/// Filtered by tenant; UserId and UserName are nullable, so an attempt without a resolved user can
/// be stored, and LogoutTime stays null until a logout is recorded.
/// </summary>
public class PortalLoginSession : Entity<Guid>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public Guid? UserId { get; set; }
    public string Portal { get; set; } = string.Empty;
    public string Result { get; set; } = string.Empty;
    public string? UserName { get; set; }
    public string? CloseReason { get; set; }
    public string? ClientIpAddress { get; set; }
    public string? BrowserInfo { get; set; }
    public string? FailReason { get; set; }
    public DateTime LoginTime { get; set; }
    public DateTime? LogoutTime { get; set; }
}

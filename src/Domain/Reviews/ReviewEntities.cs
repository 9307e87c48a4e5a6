// Review workflow: tickets with their steps and actions.
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace RenraTia.Reviews;

/// <summary>
/// Tenant-filtered ticket; Status and CurrentStep are bare ints, and Steps and Actions start as
/// empty lists, so a new instance never has them null.
/// </summary>
public class ReviewTicket : CreationAuditedEntity<Guid>, IMultiTenant
{
    public Guid? TenantId { get; set; }
    public string TicketNo { get; set; } = string.Empty;
    public string BizType { get; set; } = string.Empty;
    public string BizKey { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string? Summary { get; set; }
    public string? SubmitterName { get; set; }
    public int Status { get; set; }
    public int CurrentStep { get; set; }
    public ICollection<ReviewStep> Steps { get; set; } = new List<ReviewStep>();
    public ICollection<ReviewAction> Actions { get; set; } = new List<ReviewAction>();
}

/// <summary>
/// Not IMultiTenant, so ABP's tenant filter does not apply to steps; TicketId ties each step to its
/// ticket.
/// </summary>
public class ReviewStep : Entity<Guid>
{
    public Guid TicketId { get; set; }
    /// <summary>
    /// An int, the same type as ReviewTicket.CurrentStep.
    /// </summary>
    public int Step { get; set; }
    public Guid? ApproverUserId { get; set; }
    public string? ApproverName { get; set; }
}

/// <summary>
/// Creation auditing supplies who and when; OperatorName is required text and Remark is optional.
/// </summary>
public class ReviewAction : CreationAuditedEntity<Guid>
{
    public Guid TicketId { get; set; }
    public string OperatorName { get; set; } = string.Empty;
    public string? Remark { get; set; }
}

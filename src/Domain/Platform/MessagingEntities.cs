// Outgoing message templates and logs.
using Volo.Abp.Domain.Entities;

namespace RenraTia.Platform.Messaging;

public class MessageTemplate : Entity<Guid>;

/// <summary>
/// NextRetryTime is nullable and RetryCount starts at zero; Status is a bare int with no enum here.
/// </summary>
public class MessageLog : Entity<Guid>
{
    public int Status { get; set; }
    public DateTime? NextRetryTime { get; set; }
    public int RetryCount { get; set; }
}

// Platform entities: positions, notices and scheduled jobs.
using Volo.Abp.Domain.Entities;

namespace RenraTia.Platform;

public class Position : Entity<Guid>;

public class SysNotice : Entity<Guid>
{
    /// <summary>
    /// TargetType is a bare int; TargetKey and TargetUserId are both nullable.
    /// </summary>
    public string? TargetKey { get; set; }
    public int TargetType { get; set; }
    public Guid? TargetUserId { get; set; }
}

public class SysNoticeRead : Entity<Guid>;

/// <summary>
/// LastRunFailed, RetryCount and MaxRetryCount are plain values; nothing here keeps RetryCount at
/// or below MaxRetryCount.
/// </summary>
public class ScheduledJob : Entity<Guid>
{
    public bool LastRunFailed { get; set; }
    public int MaxRetryCount { get; set; }
    public int RetryCount { get; set; }
}

public class ScheduledJobRun : Entity<Guid>;

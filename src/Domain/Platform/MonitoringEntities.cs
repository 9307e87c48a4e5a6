// Monitoring samples and alert rules.
using Volo.Abp.Domain.Entities;

namespace RenraTia.Platform.Monitoring;

public class MetricSample : Entity<Guid>;

public class MetricAlertRule : Entity<Guid>;

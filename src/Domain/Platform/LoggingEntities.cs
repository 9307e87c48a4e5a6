// Runtime log entries.
using Volo.Abp.Domain.Entities;

namespace RenraTia.Platform.Logging;

public class AppLogEntry : Entity<Guid>;

// AI invocation records.
using Volo.Abp.Domain.Entities;

namespace RenraTia.Platform.Ai;

public class AiInvocation : Entity<Guid>;

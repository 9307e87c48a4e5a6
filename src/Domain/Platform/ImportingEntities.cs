// Import sessions and their rows.
using Volo.Abp.Domain.Entities;

namespace RenraTia.Platform.Importing;

public class ImportSession : Entity<Guid>;

public class ImportSessionRow : Entity<Guid>;

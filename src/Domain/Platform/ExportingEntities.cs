// Export jobs.
using Volo.Abp.Domain.Entities;

namespace RenraTia.Platform.Exporting;

/// <summary>
/// ExportJob declares no columns of its own, only its Guid key.
/// </summary>
public class ExportJob : Entity<Guid>;

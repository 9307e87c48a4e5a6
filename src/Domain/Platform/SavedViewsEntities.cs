// Saved list views.
using Volo.Abp.Domain.Entities;

namespace RenraTia.Platform.SavedViews;

public class SavedView : Entity<Guid>;

// Data scopes and field security rules.
using Volo.Abp.Domain.Entities;

namespace RenraTia.Security;

public class UserDataScope : Entity<Guid>;

public class FieldSecurityRule : Entity<Guid>;

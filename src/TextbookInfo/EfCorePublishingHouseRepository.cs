// PublishingHouse repository: the base EF Core repository only.
using RenraTia.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace RenraTia.TextbookInfo;

/// <summary>
/// Adds nothing; all operations come from EfCoreRepository, with PublishingHouse keys of type int.
/// </summary>
public class EfCorePublishingHouseRepository : EfCoreRepository<RenraTiaDbContext, PublishingHouse, int>
{
    /// <summary>
    /// The base class asks this provider for the context on each operation.
    /// </summary>
    public EfCorePublishingHouseRepository(IDbContextProvider<RenraTiaDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }
}

// Subject repository: the base EF Core repository only.
using RenraTia.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace RenraTia.TextbookInfo;

/// <summary>
/// Adds nothing; all operations come from EfCoreRepository, with Subject keys of type int.
/// </summary>
public class EfCoreSubjectRepository : EfCoreRepository<RenraTiaDbContext, Subject, int>
{
    /// <summary>
    /// The base class gets its context from this provider.
    /// </summary>
    public EfCoreSubjectRepository(IDbContextProvider<RenraTiaDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }
}

/*
 * Concrete textbook repository that exposes the base class's queries through ITextbookRepository
 * and adds no behaviour of its own; its constructor only forwards the context provider.
 */
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using System.Linq.Dynamic.Core;
using Microsoft.EntityFrameworkCore;
using RenraTia;
using RenraTia.EntityFrameworkCore;
using RenraTia.Platform.Sorting;
using Volo.Abp.EntityFrameworkCore;
using System.Linq.Expressions;

namespace RenraTia.TextbookInfo
{
    public class EfCoreTextbookRepository : EfCoreTextbookRepositoryBase, ITextbookRepository
    {
        public EfCoreTextbookRepository(IDbContextProvider<RenraTiaDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }
    }
}

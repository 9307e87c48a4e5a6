// Stand-in for Volo.Abp.Ddd.Domain (IRepository) and Volo.Abp.EntityFrameworkCore (EfCoreRepository):
// the generic repository over the scoped ABP context.
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Entities;
using Volo.Abp.EntityFrameworkCore;

namespace Volo.Abp.Domain.Repositories
{
    public interface IRepository<TEntity, TKey> where TEntity : class, IEntity<TKey>
    {
        Task<IQueryable<TEntity>> GetQueryableAsync();

        Task<TEntity?> FindAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = true, CancellationToken cancellationToken = default);

        Task<List<TEntity>> GetListAsync(bool includeDetails = false, CancellationToken cancellationToken = default);

        Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);

        Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);

        Task DeleteManyAsync(IEnumerable<TKey> ids, bool autoSave = false, CancellationToken cancellationToken = default);
    }
}

namespace Volo.Abp.Domain.Repositories.EntityFrameworkCore
{
    public class EfCoreRepository<TDbContext, TEntity, TKey>(IDbContextProvider<TDbContext> dbContextProvider) : IRepository<TEntity, TKey>
        where TDbContext : IEfCoreDbContext
        where TEntity : class, IEntity<TKey>
    {
        protected virtual Task<TDbContext> GetDbContextAsync() => dbContextProvider.GetDbContextAsync();

        protected async Task<DbSet<TEntity>> GetDbSetAsync() => (await GetDbContextAsync()).Set<TEntity>();

        /// <summary>
        /// Returns the given token only; ABP falls back to the ambient cancellation token provider
        /// when none is given.
        /// </summary>
        protected CancellationToken GetCancellationToken(CancellationToken preferredValue = default) => preferredValue;

        public virtual async Task<IQueryable<TEntity>> GetQueryableAsync() => await GetDbSetAsync();

        /// <summary>
        /// includeDetails is ignored, whereas ABP's repository loads the configured details when it
        /// is true.
        /// </summary>
        public virtual async Task<TEntity?> FindAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = true, CancellationToken cancellationToken = default) =>
            await (await GetDbSetAsync()).SingleOrDefaultAsync(predicate, cancellationToken);

        public virtual async Task<List<TEntity>> GetListAsync(bool includeDetails = false, CancellationToken cancellationToken = default) =>
            await (await GetDbSetAsync()).ToListAsync(cancellationToken);

        public virtual async Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            await (await GetDbSetAsync()).AddAsync(entity, cancellationToken);
            await SaveAsync(autoSave, cancellationToken);
            return entity;
        }

        public virtual async Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            (await GetDbSetAsync()).Update(entity);
            await SaveAsync(autoSave, cancellationToken);
            return entity;
        }

        // Loads the rows and removes them, so soft delete applies to each.
        public virtual async Task DeleteManyAsync(IEnumerable<TKey> ids, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            var dbSet = await GetDbSetAsync();
            dbSet.RemoveRange(await dbSet.Where(e => ids.Contains(e.Id)).ToListAsync(cancellationToken));
            await SaveAsync(autoSave, cancellationToken);
        }

        /// <summary>
        /// With autoSave false this stub saves nothing, where ABP leaves the save to the current
        /// unit of work on completion.
        /// </summary>
        private async Task SaveAsync(bool autoSave, CancellationToken cancellationToken)
        {
            if (autoSave)
            {
                await (await GetDbContextAsync()).SaveChangesAsync(cancellationToken);
            }
        }
    }
}

/*
 * Reads and deletes lookup-list entries (SysDictData), optionally paired with the list type
 * (SysDictType) they point to. Two filter pipelines share the same optional criteria. One runs
 * over a left-joined projection of entry plus type and serves delete, count and the list-with-type
 * query. The other runs over bare entities and serves GetListAsync. Each criterion is applied
 * through ABP's WhereIf only when it is supplied. List queries resolve a caller sort string
 * through ListSorting with a fallback to a default order, then page the rows and load them without
 * change tracking.
 */
using RenraTia.BasicConfiguration;
using RenraTia.EntityFrameworkCore;
using RenraTia.Platform.Sorting;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace RenraTia.BasicConfiguration
{
    /// <summary>
    /// Holds all query logic for entries; the concrete class below adds only the repository
    /// interface, so behaviour changes belong here.
    /// </summary>
    public abstract class EfCoreSysDictDataRepositoryBase : EfCoreRepository<RenraTiaDbContext, SysDictData, int>
    {
        public EfCoreSysDictDataRepositoryBase(IDbContextProvider<RenraTiaDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }

        /// <summary>
        /// Deletes every entry matching the same criteria GetCountAsync accepts, so a prior count
        /// predicts how many rows go; with every argument left null the filter keeps all rows and
        /// every entry is deleted.
        /// </summary>
        public virtual async Task DeleteAllAsync(string filterText = null, int? parentIdMin = null, int? parentIdMax = null, int? dictSortMin = null, int? dictSortMax = null, string dictLabel = null, string dictValue = null, string dictType = null, string cssClass = null, string listClass = null, string isDefault = null, string status = null, string remark = null, string langKey = null, int? sysDictTypeId = null, CancellationToken cancellationToken = default)
        {
            // Starts from the joined query so sysDictTypeId can narrow the delete, which the
            // bare-entity filter cannot do.
            var query = await GetQueryForNavigationPropertiesAsync();

            query = ApplyFilter(query, filterText, parentIdMin, parentIdMax, dictSortMin, dictSortMax, dictLabel, dictValue, dictType, cssClass, listClass, isDefault, status, remark, langKey, sysDictTypeId);

            // Only ids are projected; this stays a query and runs when DeleteManyAsync enumerates
            // it.
            var ids = query.Select(x => x.SysDictData.Id);

            await DeleteManyAsync(ids, cancellationToken: GetCancellationToken(cancellationToken));
        }

        /// <summary>
        /// Returns the entry with the given id paired with its type, null when no entry has that
        /// id, and a null SysDictType when no type row matches the entry's SysDictTypeId.
        /// </summary>
        public virtual async Task<SysDictDataWithNavigationProperties> GetWithNavigationPropertiesAsync(int id, CancellationToken cancellationToken = default)
        {
            var dbContext = await GetDbContextAsync();

            // The type is looked up by a correlated subquery inside the projection rather than by
            // a second repository call.
            return (await GetDbSetAsync()).Where(b => b.Id == id)
                .Select(sysDictData => new SysDictDataWithNavigationProperties { SysDictData = sysDictData, SysDictType = dbContext.Set<SysDictType>().FirstOrDefault(c => c.Id == sysDictData.SysDictTypeId) }).FirstOrDefault();
        }

        /// <summary>
        /// Pipeline is joined query, then filter, then sort, then page; with the default skipCount
        /// 0 and maxResultCount int.MaxValue it returns every match.
        /// </summary>
        public virtual async Task<List<SysDictDataWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, int? parentIdMin = null, int? parentIdMax = null, int? dictSortMin = null, int? dictSortMax = null, string dictLabel = null, string dictValue = null, string dictType = null, string cssClass = null, string listClass = null, string isDefault = null, string status = null, string remark = null, string langKey = null, int? sysDictTypeId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
        {
            var query = await GetQueryForNavigationPropertiesAsync();
            query = ApplyFilter(query, filterText, parentIdMin, parentIdMax, dictSortMin, dictSortMax, dictLabel, dictValue, dictType, cssClass, listClass, isDefault, status, remark, langKey, sysDictTypeId);
            // A non-blank sorting string is resolved by ListSorting; if that yields null, or the
            // string is null or whitespace, the default order is used, and the true argument is
            // passed here where rows are the joined projection rather than bare entities.
            var sortingText = !string.IsNullOrWhiteSpace(sorting)
                ? (ListSorting.Resolve(typeof(SysDictDataWithNavigationProperties), sorting) ?? SysDictDataConsts.GetDefaultSorting(true))
                : SysDictDataConsts.GetDefaultSorting(true);
            // Dynamic LINQ parses sortingText at run time, so it must name members reachable from
            // the projected row type or the call throws.
            query = query.OrderBy(sortingText);

            // Sorting precedes PageBy so each page is cut from a fixed order; entities come back
            // untracked, so edits to them are not saved by this context unless attached.
            return await query.AsNoTracking()
                .PageBy(skipCount, maxResultCount)
                .ToListAsync(cancellationToken);
        }

        /// <summary>
        /// The join into plus DefaultIfEmpty makes a left join: an entry whose SysDictTypeId, say
        /// 7, matches no type still yields a row, with SysDictType null.
        /// </summary>
        protected virtual async Task<IQueryable<SysDictDataWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
        {
            return from sysDictData in (await GetDbSetAsync())
                   join sysDictType in (await GetDbContextAsync()).Set<SysDictType>() on sysDictData.SysDictTypeId equals sysDictType.Id into sysDictTypes
                   from sysDictType in sysDictTypes.DefaultIfEmpty()
                   select new SysDictDataWithNavigationProperties
                   {
                       SysDictData = sysDictData,
                       SysDictType = sysDictType
                   };
        }

        /// <summary>
        /// filterText matches if any of nine text columns contains it, while every other supplied
        /// argument narrows the result further; string fields match by substring, blank or
        /// whitespace strings are ignored, and ranges are inclusive, so dictSortMin 2 with
        /// dictSortMax 5 keeps sorts 2 through 5.
        /// </summary>
        protected virtual IQueryable<SysDictDataWithNavigationProperties> ApplyFilter(
            IQueryable<SysDictDataWithNavigationProperties> query,
            string filterText,
            int? parentIdMin = null,
            int? parentIdMax = null,
            int? dictSortMin = null,
            int? dictSortMax = null,
            string dictLabel = null,
            string dictValue = null,
            string dictType = null,
            string cssClass = null,
            string listClass = null,
            string isDefault = null,
            string status = null,
            string remark = null,
            string langKey = null,
            int? sysDictTypeId = null)
        {
            // The last condition requires a joined type row, so when sysDictTypeId is given,
            // entries whose type row is missing are excluded even if their SysDictTypeId equals
            // it.
            return query
                    .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.SysDictData.dictLabel.Contains(filterText) || e.SysDictData.dictValue.Contains(filterText) || e.SysDictData.dictType.Contains(filterText) || e.SysDictData.cssClass.Contains(filterText) || e.SysDictData.listClass.Contains(filterText) || e.SysDictData.isDefault.Contains(filterText) || e.SysDictData.status.Contains(filterText) || e.SysDictData.remark.Contains(filterText) || e.SysDictData.langKey.Contains(filterText))
                    .WhereIf(parentIdMin.HasValue, e => e.SysDictData.ParentId >= parentIdMin.Value)
                    .WhereIf(parentIdMax.HasValue, e => e.SysDictData.ParentId <= parentIdMax.Value)
                    .WhereIf(dictSortMin.HasValue, e => e.SysDictData.dictSort >= dictSortMin.Value)
                    .WhereIf(dictSortMax.HasValue, e => e.SysDictData.dictSort <= dictSortMax.Value)
                    .WhereIf(!string.IsNullOrWhiteSpace(dictLabel), e => e.SysDictData.dictLabel.Contains(dictLabel))
                    .WhereIf(!string.IsNullOrWhiteSpace(dictValue), e => e.SysDictData.dictValue.Contains(dictValue))
                    .WhereIf(!string.IsNullOrWhiteSpace(dictType), e => e.SysDictData.dictType.Contains(dictType))
                    .WhereIf(!string.IsNullOrWhiteSpace(cssClass), e => e.SysDictData.cssClass.Contains(cssClass))
                    .WhereIf(!string.IsNullOrWhiteSpace(listClass), e => e.SysDictData.listClass.Contains(listClass))
                    .WhereIf(!string.IsNullOrWhiteSpace(isDefault), e => e.SysDictData.isDefault.Contains(isDefault))
                    .WhereIf(!string.IsNullOrWhiteSpace(status), e => e.SysDictData.status.Contains(status))
                    .WhereIf(!string.IsNullOrWhiteSpace(remark), e => e.SysDictData.remark.Contains(remark))
                    .WhereIf(!string.IsNullOrWhiteSpace(langKey), e => e.SysDictData.langKey.Contains(langKey))
                    .WhereIf(sysDictTypeId.HasValue, e => e.SysDictType != null && e.SysDictType.Id == sysDictTypeId);
        }

        /// <summary>
        /// Works on bare entities with no type information and takes no sysDictTypeId, so it cannot
        /// filter by list type.
        /// </summary>
        public virtual async Task<List<SysDictData>> GetListAsync(string filterText = null, int? parentIdMin = null, int? parentIdMax = null, int? dictSortMin = null, int? dictSortMax = null, string dictLabel = null, string dictValue = null, string dictType = null, string cssClass = null, string listClass = null, string isDefault = null, string status = null, string remark = null, string langKey = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
        {
            // Uses the entity overload of ApplyFilter; its criteria equal the joined overload's
            // apart from the type id, so with sysDictTypeId null GetCountAsync gives this list's
            // unpaged total.
            var query = ApplyFilter((await GetQueryableAsync()), filterText, parentIdMin, parentIdMax, dictSortMin, dictSortMax, dictLabel, dictValue, dictType, cssClass, listClass, isDefault, status, remark, langKey);
            // Same fallback as the joined list, but with the false argument because rows here are
            // SysDictData entities.
            var sortingText = !string.IsNullOrWhiteSpace(sorting)
                ? (ListSorting.Resolve(typeof(SysDictData), sorting) ?? SysDictDataConsts.GetDefaultSorting(false))
                : SysDictDataConsts.GetDefaultSorting(false);
            query = query.OrderBy(sortingText);

            return await query.AsNoTracking()
                .PageBy(skipCount, maxResultCount).ToListAsync(cancellationToken);
        }

        /// <summary>
        /// Counts rows through the same joined query and filter as
        /// GetListWithNavigationPropertiesAsync, ignoring sorting and paging, so it gives that
        /// list's total for pagination.
        /// </summary>
        public virtual async Task<long> GetCountAsync(string filterText = null, int? parentIdMin = null, int? parentIdMax = null, int? dictSortMin = null, int? dictSortMax = null, string dictLabel = null, string dictValue = null, string dictType = null, string cssClass = null, string listClass = null, string isDefault = null, string status = null, string remark = null, string langKey = null, int? sysDictTypeId = null, CancellationToken cancellationToken = default)
        {
            var query = await GetQueryForNavigationPropertiesAsync();
            query = ApplyFilter(query, filterText, parentIdMin, parentIdMax, dictSortMin, dictSortMax, dictLabel, dictValue, dictType, cssClass, listClass, isDefault, status, remark, langKey, sysDictTypeId);
            // GetCancellationToken is ABP's helper that falls back to the ambient request token
            // when the default token is passed.
            return await query.LongCountAsync(GetCancellationToken(cancellationToken));
        }

        /// <summary>
        /// Mirrors the joined ApplyFilter field for field on bare entities; the two must be changed
        /// together, or GetListAsync results and GetCountAsync totals will disagree.
        /// </summary>
        protected virtual IQueryable<SysDictData> ApplyFilter(
            IQueryable<SysDictData> query,
            string filterText = null,
            int? parentIdMin = null,
            int? parentIdMax = null,
            int? dictSortMin = null,
            int? dictSortMax = null,
            string dictLabel = null,
            string dictValue = null,
            string dictType = null,
            string cssClass = null,
            string listClass = null,
            string isDefault = null,
            string status = null,
            string remark = null,
            string langKey = null)
        {
            return query
                    .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.dictLabel.Contains(filterText) || e.dictValue.Contains(filterText) || e.dictType.Contains(filterText) || e.cssClass.Contains(filterText) || e.listClass.Contains(filterText) || e.isDefault.Contains(filterText) || e.status.Contains(filterText) || e.remark.Contains(filterText) || e.langKey.Contains(filterText))
                    .WhereIf(parentIdMin.HasValue, e => e.ParentId >= parentIdMin.Value)
                    .WhereIf(parentIdMax.HasValue, e => e.ParentId <= parentIdMax.Value)
                    .WhereIf(dictSortMin.HasValue, e => e.dictSort >= dictSortMin.Value)
                    .WhereIf(dictSortMax.HasValue, e => e.dictSort <= dictSortMax.Value)
                    .WhereIf(!string.IsNullOrWhiteSpace(dictLabel), e => e.dictLabel.Contains(dictLabel))
                    .WhereIf(!string.IsNullOrWhiteSpace(dictValue), e => e.dictValue.Contains(dictValue))
                    .WhereIf(!string.IsNullOrWhiteSpace(dictType), e => e.dictType.Contains(dictType))
                    .WhereIf(!string.IsNullOrWhiteSpace(cssClass), e => e.cssClass.Contains(cssClass))
                    .WhereIf(!string.IsNullOrWhiteSpace(listClass), e => e.listClass.Contains(listClass))
                    .WhereIf(!string.IsNullOrWhiteSpace(isDefault), e => e.isDefault.Contains(isDefault))
                    .WhereIf(!string.IsNullOrWhiteSpace(status), e => e.status.Contains(status))
                    .WhereIf(!string.IsNullOrWhiteSpace(remark), e => e.remark.Contains(remark))
                    .WhereIf(!string.IsNullOrWhiteSpace(langKey), e => e.langKey.Contains(langKey));
        }
    }
    /// <summary>
    /// Binds the base implementation to ISysDictDataRepository without changing any behaviour.
    /// </summary>
    public class EfCoreSysDictDataRepository : EfCoreSysDictDataRepositoryBase, ISysDictDataRepository
    {
        /// <summary>
        /// Forwards the context provider to the base repository, which resolves the DbContext per
        /// call through GetDbContextAsync and GetDbSetAsync.
        /// </summary>
        public EfCoreSysDictDataRepository(IDbContextProvider<RenraTiaDbContext> dbContextProvider)
            : base(dbContextProvider)
        {

        }
    }
}

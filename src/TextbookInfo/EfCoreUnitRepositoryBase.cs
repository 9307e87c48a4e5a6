/*
 * Builds unit queries that left-join each unit to its volume, textbook and subject, narrow them
 * through ApplyFilter, and then list a sorted page, count, fetch one row or delete the matching
 * ids. A second ApplyFilter overload filters bare Unit rows for GetListAsync, which has no volume,
 * textbook or subject filters. List, count and delete share one filter path, so they select the
 * same units for the same arguments.
 */
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using RenraTia;
using RenraTia.EntityFrameworkCore;
using RenraTia.Platform.Sorting;
using Volo.Abp.EntityFrameworkCore;
using System.Linq.Expressions;

namespace RenraTia.TextbookInfo
{
    public abstract class EfCoreUnitRepositoryBase : EfCoreRepository<RenraTiaDbContext, Unit, int>
    {
        public EfCoreUnitRepositoryBase(IDbContextProvider<RenraTiaDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }

        /// <summary>
        /// With no arguments every filter is skipped and all units are selected. The ids are
        /// projected from the joined query and only run when DeleteManyAsync enumerates them. The
        /// false argument is autoSave, which leaves the save to the surrounding unit of work.
        /// </summary>
        public virtual async Task DeleteAllAsync(
            string? filterText = null,
            string? name = null,
            string? shortName = null,
            string? title = null,
            string? description = null,
            bool? published = null,
            int? volumeId = null,
            int? textbookId = null,
            int? subjectId = null,
            CancellationToken cancellationToken = default)
        {
            var query = await GetQueryForNavigationPropertiesAsync();

            query = ApplyFilter(query, filterText, name, shortName, title, description, published, volumeId, textbookId, subjectId);

            var ids = query.Select(x => x.Unit.Id);
            
            await DeleteManyAsync(ids, false, cancellationToken: GetCancellationToken(cancellationToken));
        }

        /// <summary>
        /// Returns null when no unit has the id. Volume, Textbook or Subject is null when the
        /// unit's reference matches no row.
        /// </summary>
        public virtual async Task<UnitWithNavigationProperties> GetWithNavigationPropertiesAsync(
            int id,
            CancellationToken cancellationToken = default)
        {
            return (await GetQueryForNavigationPropertiesAsync())
                .Where(b => b.Unit.Id == id)
                .FirstOrDefault();
        }

        /// <summary>
        /// Filters, orders, then pages, so Skip and Take apply to a defined order. With the
        /// defaults of int.MaxValue and 0 every matching unit is returned. For example, skipCount
        /// 40 with maxResultCount 20 returns rows 41 to 60.
        /// </summary>
        public virtual async Task<List<UnitWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
            string? filterText = null,
            string? name = null,
            string? shortName = null,
            string? title = null,
            string? description = null,
            bool? published = null,
            int? volumeId = null,
            int? textbookId = null,
            int? subjectId = null,
            string? sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            var query = await GetQueryForNavigationPropertiesAsync();

            query = ApplyFilter(query, filterText, name, shortName, title, description, published, volumeId, textbookId, subjectId);
            // A blank sorting string uses the UnitConsts default for the joined shape. A string
            // that Resolve maps to null against UnitWithNavigationProperties falls back to the
            // same default.
            query = query
                .OrderBy(string.IsNullOrWhiteSpace(sorting) ? UnitConsts.GetDefaultSorting(true) : ListSorting.Resolve(typeof(UnitWithNavigationProperties), sorting) ?? UnitConsts.GetDefaultSorting(true) );
            return await query
                    .AsNoTracking()
                    .PageBy(skipCount, maxResultCount)
                    .ToListAsync(cancellationToken);
        }

        /// <summary>
        /// Performs three left outer joins, so a unit whose VolumeId, TextbookId or SubjectId
        /// matches no row is kept, with that property null. The query is deferred until a caller
        /// runs it.
        /// </summary>
        protected virtual async Task<IQueryable<UnitWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
        {
            return from unit in (await GetDbSetAsync())
                   join volume in (await GetDbContextAsync()).Volumes on unit.VolumeId equals volume.Id into volumes
                   from volume in volumes.DefaultIfEmpty()
                   join textbook in (await GetDbContextAsync()).Textbooks on unit.TextbookId equals textbook.Id into textbooks
                   from textbook in textbooks.DefaultIfEmpty()
                   join subject in (await GetDbContextAsync()).Subjects on unit.SubjectId equals subject.Id into subjects
                   from subject in subjects.DefaultIfEmpty()
                   select new UnitWithNavigationProperties
                   {
                       Unit = unit,
                       Volume = volume,
                       Textbook = textbook,
                       Subject = subject
                   };
        }

        protected virtual IQueryable<UnitWithNavigationProperties> ApplyFilter(
            IQueryable<UnitWithNavigationProperties> query,
            string? filterText,
            string? name = null,
            string? shortName = null,
            string? title = null,
            string? description = null,
            bool? published = null,
            int? volumeId = null,
            int? textbookId = null,
            int? subjectId = null)
        {
            // Each WhereIf adds its condition only when its argument is given, and all conditions
            // must hold; blank or whitespace text is skipped. filterText matches when the name,
            // short name, title or description contains it. The volume, textbook and subject
            // filters test for null before the id. So when volumeId 5 is given, a unit whose
            // volume join found nothing is dropped, along with units on other volumes.
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Unit.Name.Contains(filterText!) || e.Unit.ShortName.Contains(filterText!) || e.Unit.Title.Contains(filterText!) || e.Unit.Description.Contains(filterText!))
                .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Unit.Name.Contains(name!))
                .WhereIf(!string.IsNullOrWhiteSpace(shortName), e => e.Unit.ShortName.Contains(shortName!))
                .WhereIf(!string.IsNullOrWhiteSpace(title), e => e.Unit.Title.Contains(title!))
                .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Unit.Description.Contains(description!))
                .WhereIf(published.HasValue, e => e.Unit.Published == published)
                .WhereIf(volumeId.HasValue, e => e.Volume != null && e.Volume.Id == volumeId)
                .WhereIf(textbookId.HasValue, e => e.Textbook != null && e.Textbook.Id == textbookId)
                .WhereIf(subjectId.HasValue, e => e.Subject != null && e.Subject.Id == subjectId);
        }

        /// <summary>
        /// Lists bare Unit entities without joins, sorting against Unit with the non-joined
        /// default. Only the text and published filters are available here.
        /// </summary>
        public virtual async Task<List<Unit>> GetListAsync(
            string? filterText = null,
            string? name = null,
            string? shortName = null,
            string? title = null,
            string? description = null,
            bool? published = null,
            string? sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            // The IQueryable<Unit> argument picks the bare-entity overload, and the arguments bind
            // by position.
            var query = ApplyFilter((await GetQueryableAsync()), filterText, name, shortName, title, description, published);
            return await query
                .OrderBy(string.IsNullOrWhiteSpace(sorting) ? UnitConsts.GetDefaultSorting(false) : ListSorting.Resolve(typeof(Unit), sorting) ?? UnitConsts.GetDefaultSorting(false) )
                .PageBy(skipCount, maxResultCount)
                .AsNoTracking()
                .ToListAsync(cancellationToken);
        }

        /// <summary>
        /// Uses the joined query and the same filters as GetListWithNavigationPropertiesAsync,
        /// giving the total for paging that list. LongCountAsync returns a long.
        /// </summary>
        public virtual async Task<long> GetCountAsync(
            string? filterText = null,
            string? name = null,
            string? shortName = null,
            string? title = null,
            string? description = null,
            bool? published = null,
            int? volumeId = null,
            int? textbookId = null,
            int? subjectId = null,
            CancellationToken cancellationToken = default)
        {
            var query = await GetQueryForNavigationPropertiesAsync();

            query = ApplyFilter(query, filterText, name, shortName, title, description, published, volumeId, textbookId, subjectId);
            
            return await query.LongCountAsync(GetCancellationToken(cancellationToken));
        }
        

        /// <summary>
        /// Applies the same text and published conditions as the joined overload, directly to the
        /// Unit columns.
        /// </summary>
        protected virtual IQueryable<Unit> ApplyFilter(
            IQueryable<Unit> query,
            string? filterText = null,
            string? name = null,
            string? shortName = null,
            string? title = null,
            string? description = null,
            bool? published = null)
        {
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText!) || e.ShortName.Contains(filterText!) || e.Title.Contains(filterText!) || e.Description.Contains(filterText!))
                .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name!))
                .WhereIf(!string.IsNullOrWhiteSpace(shortName), e => e.ShortName.Contains(shortName!))
                .WhereIf(!string.IsNullOrWhiteSpace(title), e => e.Title.Contains(title!))
                .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description!))
                .WhereIf(published.HasValue, e => e.Published == published);
        }
    }
}

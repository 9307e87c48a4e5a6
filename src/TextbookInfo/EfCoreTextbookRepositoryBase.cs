/*
 * Builds textbook queries for listing, counting, single lookup and bulk delete, both on bare
 * textbook rows and on textbooks left-joined to their subject and publishing house.
 * GetQueryForNavigationPropertiesAsync produces the joined query, and one ApplyFilter overload
 * narrows it. Each public method then sorts and pages that query, counts it, picks one row from it
 * or projects ids to delete. The second ApplyFilter overload narrows bare Textbook rows for
 * GetListAsync. List, count and delete share one filter path, so the same arguments select the
 * same textbooks in each.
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
    public abstract class EfCoreTextbookRepositoryBase : EfCoreRepository<RenraTiaDbContext, Textbook, int>
    {
        public EfCoreTextbookRepositoryBase(IDbContextProvider<RenraTiaDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }

        /// <summary>
        /// With no arguments every filter is skipped and all textbooks are selected. The ids are
        /// projected from the joined query, which does not run until DeleteManyAsync enumerates
        /// them. The false argument is the autoSave flag, so the deletes are saved with the
        /// surrounding unit of work rather than at once.
        /// </summary>
        public virtual async Task DeleteAllAsync(
            string? filterText = null,
            string? name = null,
            string? shortName = null,
            string? description = null,
            bool? published = null,
            int? stageIdMin = null,
            int? stageIdMax = null,
            int? standardYearMin = null,
            int? standardYearMax = null,
            int? subjectId = null,
            int? publishingHouseId = null,
            CancellationToken cancellationToken = default)
        {
            var query = await GetQueryForNavigationPropertiesAsync();

            query = ApplyFilter(query, filterText, name, shortName, description, published, stageIdMin, stageIdMax, standardYearMin, standardYearMax, subjectId, publishingHouseId);

            var ids = query.Select(x => x.Textbook.Id);
            
            await DeleteManyAsync(ids, false, cancellationToken: GetCancellationToken(cancellationToken));
        }

        /// <summary>
        /// Runs the joined query filtered on the id. The result is null when no textbook has that
        /// id, and Subject or PublishingHouse is null when the textbook's reference matches no row.
        /// </summary>
        public virtual async Task<TextbookWithNavigationProperties> GetWithNavigationPropertiesAsync(
            int id,
            CancellationToken cancellationToken = default)
        {
            return (await GetQueryForNavigationPropertiesAsync())
                .Where(b => b.Textbook.Id == id)
                .FirstOrDefault();
        }

        /// <summary>
        /// Filters, orders, then pages, so Skip and Take act on a defined order. The defaults of
        /// int.MaxValue and 0 return every match. For example, skipCount 20 with maxResultCount 10
        /// returns the 21st to 30th rows.
        /// </summary>
        public virtual async Task<List<TextbookWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
            string? filterText = null,
            string? name = null,
            string? shortName = null,
            string? description = null,
            bool? published = null,
            int? stageIdMin = null,
            int? stageIdMax = null,
            int? standardYearMin = null,
            int? standardYearMax = null,
            int? subjectId = null,
            int? publishingHouseId = null,
            string? sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            var query = await GetQueryForNavigationPropertiesAsync();

            query = ApplyFilter(query, filterText, name, shortName, description, published, stageIdMin, stageIdMax, standardYearMin, standardYearMax, subjectId, publishingHouseId);
            // A blank sorting string uses the default order. Any other string is resolved against
            // TextbookWithNavigationProperties, and when Resolve returns null the default is used
            // as well. The true argument asks for the default that fits the joined shape.
            query = query
                .OrderBy(string.IsNullOrWhiteSpace(sorting) ? TextbookConsts.GetDefaultSorting(true) : ListSorting.Resolve(typeof(TextbookWithNavigationProperties), sorting) ?? TextbookConsts.GetDefaultSorting(true) );
            // AsNoTracking leaves the returned entities detached, so editing them does not change
            // the database unless they are attached and saved.
            return await query
                    .AsNoTracking()
                    .PageBy(skipCount, maxResultCount)
                    .ToListAsync(cancellationToken);
        }

        protected virtual async Task<IQueryable<TextbookWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
        {
            // Each join-into and from-DefaultIfEmpty pair is a left outer join. A textbook whose
            // SubjectId or PublishingHouseId matches no row is kept, with that property null.
            // Nothing runs until a caller executes the query.
            return from textbook in (await GetDbSetAsync())
                   join subject in (await GetDbContextAsync()).Subjects on textbook.SubjectId equals subject.Id into subjects
                   from subject in subjects.DefaultIfEmpty()
                   join publishingHouse in (await GetDbContextAsync()).PublishingHouses on textbook.PublishingHouseId equals publishingHouse.Id into publishingHouses
                   from publishingHouse in publishingHouses.DefaultIfEmpty()
                   select new TextbookWithNavigationProperties
                   {
                       Textbook = textbook,
                       Subject = subject,
                       PublishingHouse = publishingHouse
                   };
        }

        protected virtual IQueryable<TextbookWithNavigationProperties> ApplyFilter(
            IQueryable<TextbookWithNavigationProperties> query,
            string? filterText,
            string? name = null,
            string? shortName = null,
            string? description = null,
            bool? published = null,
            int? stageIdMin = null,
            int? stageIdMax = null,
            int? standardYearMin = null,
            int? standardYearMax = null,
            int? subjectId = null,
            int? publishingHouseId = null)
        {
            // Each WhereIf adds its condition only when its argument is given, and all added
            // conditions must hold; null, empty or whitespace text is skipped. filterText matches
            // when the name, short name or description contains it. Ranges are inclusive:
            // stageIdMin 2 and stageIdMax 4 keep StageId 2, 3 and 4, and a minimum above the
            // maximum keeps nothing. The subject and publishing-house filters test for null first,
            // so a textbook whose join found no row is dropped whenever that filter is given.
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Textbook.Name.Contains(filterText!) || e.Textbook.ShortName.Contains(filterText!) || e.Textbook.Description.Contains(filterText!))
                .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Textbook.Name.Contains(name!))
                .WhereIf(!string.IsNullOrWhiteSpace(shortName), e => e.Textbook.ShortName.Contains(shortName!))
                .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Textbook.Description.Contains(description!))
                .WhereIf(published.HasValue, e => e.Textbook.Published == published)
                .WhereIf(stageIdMin.HasValue, e => e.Textbook.StageId >= stageIdMin!.Value)
                .WhereIf(stageIdMax.HasValue, e => e.Textbook.StageId <= stageIdMax!.Value)
                .WhereIf(standardYearMin.HasValue, e => e.Textbook.StandardYear >= standardYearMin!.Value)
                .WhereIf(standardYearMax.HasValue, e => e.Textbook.StandardYear <= standardYearMax!.Value)
                .WhereIf(subjectId.HasValue, e => e.Subject != null && e.Subject.Id == subjectId)
                .WhereIf(publishingHouseId.HasValue, e => e.PublishingHouse != null && e.PublishingHouse.Id == publishingHouseId);
        }

        /// <summary>
        /// Lists bare Textbook entities without joins, so no subject or publishing-house filters
        /// exist here. The sorting string is resolved against Textbook, and false selects the
        /// default order for the bare entity.
        /// </summary>
        public virtual async Task<List<Textbook>> GetListAsync(
            string? filterText = null,
            string? name = null,
            string? shortName = null,
            string? description = null,
            bool? published = null,
            int? stageIdMin = null,
            int? stageIdMax = null,
            int? standardYearMin = null,
            int? standardYearMax = null,
            string? sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default)
        {
            // The IQueryable<Textbook> argument picks the bare-entity overload, and the arguments
            // bind by position.
            var query = ApplyFilter((await GetQueryableAsync()), filterText, name, shortName, description, published, stageIdMin, stageIdMax, standardYearMin, standardYearMax);
            return await query
                .OrderBy(string.IsNullOrWhiteSpace(sorting) ? TextbookConsts.GetDefaultSorting(false) : ListSorting.Resolve(typeof(Textbook), sorting) ?? TextbookConsts.GetDefaultSorting(false) )
                .PageBy(skipCount, maxResultCount)
                .AsNoTracking()
                .ToListAsync(cancellationToken);
        }

        /// <summary>
        /// Counts joined rows with the same filters as GetListWithNavigationPropertiesAsync, giving
        /// the total for paging that list. LongCountAsync returns a long.
        /// </summary>
        public virtual async Task<long> GetCountAsync(
            string? filterText = null,
            string? name = null,
            string? shortName = null,
            string? description = null,
            bool? published = null,
            int? stageIdMin = null,
            int? stageIdMax = null,
            int? standardYearMin = null,
            int? standardYearMax = null,
            int? subjectId = null,
            int? publishingHouseId = null,
            CancellationToken cancellationToken = default)
        {
            var query = await GetQueryForNavigationPropertiesAsync();

            query = ApplyFilter(query, filterText, name, shortName, description, published, stageIdMin, stageIdMax, standardYearMin, standardYearMax, subjectId, publishingHouseId);
            
            return await query.LongCountAsync(GetCancellationToken(cancellationToken));
        }
        

        /// <summary>
        /// Applies the same text, published and range conditions as the joined overload, directly
        /// to the Textbook columns.
        /// </summary>
        protected virtual IQueryable<Textbook> ApplyFilter(
            IQueryable<Textbook> query,
            string? filterText = null,
            string? name = null,
            string? shortName = null,
            string? description = null,
            bool? published = null,
            int? stageIdMin = null,
            int? stageIdMax = null,
            int? standardYearMin = null,
            int? standardYearMax = null)
        {
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText!) || e.ShortName.Contains(filterText!) || e.Description.Contains(filterText!))
                .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name!))
                .WhereIf(!string.IsNullOrWhiteSpace(shortName), e => e.ShortName.Contains(shortName!))
                .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description!))
                .WhereIf(published.HasValue, e => e.Published == published)
                .WhereIf(stageIdMin.HasValue, e => e.StageId >= stageIdMin!.Value)
                .WhereIf(stageIdMax.HasValue, e => e.StageId <= stageIdMax!.Value)
                .WhereIf(standardYearMin.HasValue, e => e.StandardYear >= standardYearMin!.Value)
                .WhereIf(standardYearMax.HasValue, e => e.StandardYear <= standardYearMax!.Value);
        }
    }
}

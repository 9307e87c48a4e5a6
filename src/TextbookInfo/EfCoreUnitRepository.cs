/*
 * Serves paged, filtered lists of units, each wrapped with its volume, textbook and subject, plus
 * the matching total. Both public methods pass the base class's navigation query through
 * ApplyPublisherFilter, so a page and its count always use the same conditions. Only the list
 * method sorts and pages.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using RenraTia;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EntityFrameworkCore;
using RenraTia.EntityFrameworkCore;
using RenraTia.Platform.Sorting;

namespace RenraTia.TextbookInfo;

public class EfCoreUnitRepository : EfCoreUnitRepositoryBase, IUnitRepository
{
    public EfCoreUnitRepository(IDbContextProvider<RenraTiaDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public virtual async Task<List<UnitWithNavigationProperties>> GetPagedListWithNavigationPropertiesAsync(
        string? filterText = null,
        string? name = null,
        int? subjectId = null,
        int? textbookId = null,
        int? volumeId = null,
        int? publishingHouseId = null,
        string? sorting = null,
        int maxResultCount = Int32.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default)
    {
        var baseQuery = await GetQueryForNavigationPropertiesAsync();
        var query = ApplyPublisherFilter(baseQuery, filterText, name, subjectId, textbookId, volumeId, publishingHouseId);
        // A blank request, or one for which ListSorting.Resolve yields null, falls back to the
        // default order of UnitConsts, so the dynamic OrderBy never receives a null sort string.
        var orderBy = string.IsNullOrWhiteSpace(sorting)
            ? UnitConsts.GetDefaultSorting(true)
            : ListSorting.Resolve(typeof(UnitWithNavigationProperties), sorting) ?? UnitConsts.GetDefaultSorting(true);

        // Ordering comes before PageBy so that skip and take cut a fixed sequence. With the
        // defaults, skipCount 0 and maxResultCount Int32.MaxValue, the whole filtered set comes
        // back.
        return await query
            .OrderBy(orderBy)
            .PageBy(skipCount, maxResultCount)
            .ToListAsync(GetCancellationToken(cancellationToken));
    }

    public virtual async Task<long> GetPagedCountAsync(
        string? filterText = null,
        string? name = null,
        int? subjectId = null,
        int? textbookId = null,
        int? volumeId = null,
        int? publishingHouseId = null,
        CancellationToken cancellationToken = default)
    {
        var baseQuery = await GetQueryForNavigationPropertiesAsync();
        var query = ApplyPublisherFilter(baseQuery, filterText, name, subjectId, textbookId, volumeId, publishingHouseId);
        return await query.LongCountAsync(GetCancellationToken(cancellationToken));
    }

    /// <summary>
    /// Each WhereIf adds its condition only when its argument is set, and the set conditions
    /// combine with AND, so all-null arguments return every row. Related-item filters check the
    /// navigation for null first, so a row lacking that volume, textbook or subject drops out once
    /// the filter is given. The publisher is matched through the textbook's PublishingHouseId.
    /// </summary>
    protected virtual IQueryable<UnitWithNavigationProperties> ApplyPublisherFilter(
        IQueryable<UnitWithNavigationProperties> query,
        string filterText,
        string? name,
        int? subjectId,
        int? textbookId,
        int? volumeId,
        int? publishingHouseId)
    {
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Unit.Name.Contains(filterText!) || e.Unit.ShortName.Contains(filterText!) || e.Unit.Title.Contains(filterText!) || e.Unit.Description.Contains(filterText!))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Unit.Name.Contains(name!))
            .WhereIf(volumeId.HasValue, e => e.Volume != null && e.Volume.Id == volumeId.Value)
            .WhereIf(textbookId.HasValue, e => e.Textbook != null && e.Textbook.Id == textbookId.Value)
            .WhereIf(subjectId.HasValue, e => e.Subject != null && e.Subject.Id == subjectId.Value)
            .WhereIf(publishingHouseId.HasValue, e => e.Textbook != null && e.Textbook.PublishingHouseId == publishingHouseId.Value);
    }
}

/*
 * Serves paged, filtered lists of volumes, each wrapped with its textbook and subject, plus the
 * matching total, built on the navigation query of EfCoreVolumeRepositoryBase. Both public methods
 * run the same ApplyPublisherFilter, so a page and its count agree. Only the list method sorts,
 * using the default of VolumeConsts when the request is blank or unresolved, and then pages.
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

public class EfCoreVolumeRepository : EfCoreVolumeRepositoryBase, IVolumeRepository
{
    public EfCoreVolumeRepository(IDbContextProvider<RenraTiaDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public virtual async Task<List<VolumeWithNavigationProperties>> GetPagedListWithNavigationPropertiesAsync(
        string? filterText = null,
        string? name = null,
        int? subjectId = null,
        int? textbookId = null,
        int? publishingHouseId = null,
        string? sorting = null,
        int maxResultCount = Int32.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default)
    {
        var baseQuery = await GetQueryForNavigationPropertiesAsync();
        var query = ApplyPublisherFilter(baseQuery, filterText, name, subjectId, textbookId, publishingHouseId);
        var orderBy = string.IsNullOrWhiteSpace(sorting)
            ? VolumeConsts.GetDefaultSorting(true)
            : ListSorting.Resolve(typeof(VolumeWithNavigationProperties), sorting) ?? VolumeConsts.GetDefaultSorting(true);

        // Sorting precedes PageBy so that pages come from a fixed order; for example, skipCount 20
        // with maxResultCount 10 returns items 21 to 30 of the sorted set.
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
        int? publishingHouseId = null,
        CancellationToken cancellationToken = default)
    {
        var baseQuery = await GetQueryForNavigationPropertiesAsync();
        var query = ApplyPublisherFilter(baseQuery, filterText, name, subjectId, textbookId, publishingHouseId);
        return await query.LongCountAsync(GetCancellationToken(cancellationToken));
    }

    /// <summary>
    /// Unlike the base class's ApplyFilter, this one offers no short-name, description, published,
    /// grade or term conditions, but it adds a publisher condition reached through the textbook's
    /// PublishingHouseId. Each WhereIf applies only when its argument is set, and the set
    /// conditions combine with AND. A volume whose joined textbook or subject is null is excluded
    /// whenever the related filter is given.
    /// </summary>
    protected virtual IQueryable<VolumeWithNavigationProperties> ApplyPublisherFilter(
        IQueryable<VolumeWithNavigationProperties> query,
        string filterText,
        string? name,
        int? subjectId,
        int? textbookId,
        int? publishingHouseId)
    {
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Volume.Name.Contains(filterText!) || e.Volume.ShortName.Contains(filterText!) || e.Volume.Description.Contains(filterText!))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Volume.Name.Contains(name!))
            .WhereIf(textbookId.HasValue, e => e.Textbook != null && e.Textbook.Id == textbookId.Value)
            .WhereIf(subjectId.HasValue, e => e.Subject != null && e.Subject.Id == subjectId.Value)
            .WhereIf(publishingHouseId.HasValue, e => e.Textbook != null && e.Textbook.PublishingHouseId == publishingHouseId.Value);
    }
}

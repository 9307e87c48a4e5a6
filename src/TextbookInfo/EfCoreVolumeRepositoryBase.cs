/*
 * Provides the volume queries shared by the volume repository: a base query that left-joins each
 * volume to its textbook and subject, two filter sets, and list, count, single-item and
 * bulk-delete methods built on them. Navigation-aware methods start from
 * GetQueryForNavigationPropertiesAsync and the wrapper ApplyFilter, while GetListAsync filters
 * plain Volume rows with the narrower overload. Lists pick a sort string, fall back to the
 * VolumeConsts default when it is blank or ListSorting.Resolve yields null, order the rows, then
 * page. Reads return untracked entities.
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
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using RenraTia.EntityFrameworkCore;
using RenraTia.Platform.Sorting;

namespace RenraTia.TextbookInfo;

public abstract class EfCoreVolumeRepositoryBase : EfCoreRepository<RenraTiaDbContext, Volume, int>
{
    public EfCoreVolumeRepositoryBase(IDbContextProvider<RenraTiaDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    /// <summary>
    /// Deletes every volume that matches the same conditions as GetCountAsync, so the count for a
    /// filter tells how many rows this removes. With no arguments set, ApplyFilter adds nothing and
    /// every volume is deleted.
    /// </summary>
    public virtual async Task DeleteAllAsync(
        string? filterText = null,
        string? name = null,
        string? shortName = null,
        string? description = null,
        bool? published = null,
        int? gradeNoMin = null,
        int? gradeNoMax = null,
        int? termNoMin = null,
        int? termNoMax = null,
        int? textbookId = null,
        int? subjectId = null,
        CancellationToken cancellationToken = default)
    {
        var query = await GetQueryForNavigationPropertiesAsync();

        query = ApplyFilter(query, filterText, name, shortName, description, published, gradeNoMin, gradeNoMax, termNoMin, termNoMax, textbookId, subjectId);

        // Only the ids are projected, and the query stays deferred until DeleteManyAsync reads it,
        // so the joins and filters are evaluated at that point.
        var ids = query.Select(x => x.Volume.Id);

        await DeleteManyAsync(ids, cancellationToken: GetCancellationToken(cancellationToken));
    }

    /// <summary>
    /// The id condition sits before the joins, and the into/DefaultIfEmpty pairs make them left
    /// joins. A volume whose textbook or subject is missing therefore still comes back, with that
    /// property null, and an unknown id gives null.
    /// </summary>
    public virtual async Task<VolumeWithNavigationProperties?> GetWithNavigationPropertiesAsync(
        int id,
        CancellationToken cancellationToken = default)
    {
        var dbContext = await GetDbContextAsync();
        var query = from volume in (await GetDbSetAsync())
            where volume.Id == id
            join textbook in dbContext.Set<Textbook>() on volume.TextbookId equals textbook.Id into textbooks
            from textbook in textbooks.DefaultIfEmpty()
            join subject in dbContext.Set<Subject>() on volume.SubjectId equals subject.Id into subjects
            from subject in subjects.DefaultIfEmpty()
            select new VolumeWithNavigationProperties
            {
                Volume = volume,
                Textbook = textbook,
                Subject = subject
            };
        // Because of AsNoTracking, changes made to the returned Volume are not picked up when the
        // context saves.
        return await query.AsNoTracking().FirstOrDefaultAsync(GetCancellationToken(cancellationToken));
    }

    public virtual async Task<List<VolumeWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        string? name = null,
        string? shortName = null,
        string? description = null,
        bool? published = null,
        int? gradeNoMin = null,
        int? gradeNoMax = null,
        int? termNoMin = null,
        int? termNoMax = null,
        int? textbookId = null,
        int? subjectId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default)
    {
        var query = await GetQueryForNavigationPropertiesAsync();
        query = ApplyFilter(query, filterText, name, shortName, description, published, gradeNoMin, gradeNoMax, termNoMin, termNoMax, textbookId, subjectId);
        var orderBy = string.IsNullOrWhiteSpace(sorting)
            ? VolumeConsts.GetDefaultSorting(true)
            : ListSorting.Resolve(typeof(VolumeWithNavigationProperties), sorting) ?? VolumeConsts.GetDefaultSorting(true);
        // Ordering is applied before paging so that skip and take select from a fixed sequence.
        query = query.OrderBy(orderBy);

        return await query.AsNoTracking()
                    .PageBy(skipCount, maxResultCount)
                    .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// This is the shared starting point for delete, list and count. The left joins keep volumes
    /// that have no matching textbook or subject and leave those properties null. The query is only
    /// built here and runs when a caller enumerates it.
    /// </summary>
    protected virtual async Task<IQueryable<VolumeWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
    {
        var dbContext = await GetDbContextAsync();
        return from volume in (await GetDbSetAsync())
                    join textbook in dbContext.Set<Textbook>() on volume.TextbookId equals textbook.Id into textbooks
                    from textbook in textbooks.DefaultIfEmpty()
                    join subject in dbContext.Set<Subject>() on volume.SubjectId equals subject.Id into subjects
                    from subject in subjects.DefaultIfEmpty()
                    select new VolumeWithNavigationProperties
                    {
                        Volume = volume,
                        Textbook = textbook,
                        Subject = subject
                    };
    }

    /// <summary>
    /// Each WhereIf adds its condition only when its argument is set, and the set conditions
    /// combine with AND. filterText matches a substring of Name, ShortName or Description, while
    /// name, shortName and description each test one column. Grade and term bounds are inclusive:
    /// gradeNoMin 3 with gradeNoMax 5 keeps grades 3, 4 and 5, and a minimum above the maximum
    /// matches nothing. Textbook and subject filters test for null first, because the left joins
    /// can leave those navigations empty.
    /// </summary>
    protected virtual IQueryable<VolumeWithNavigationProperties> ApplyFilter(
        IQueryable<VolumeWithNavigationProperties> query,
        string? filterText,
        string? name = null,
        string? shortName = null,
        string? description = null,
        bool? published = null,
        int? gradeNoMin = null,
        int? gradeNoMax = null,
        int? termNoMin = null,
        int? termNoMax = null,
        int? textbookId = null,
        int? subjectId = null)
    {
        return query.WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Volume.Name.Contains(filterText!) || e.Volume.ShortName.Contains(filterText!) || e.Volume.Description.Contains(filterText!))
                    .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Volume.Name.Contains(name!))
                    .WhereIf(!string.IsNullOrWhiteSpace(shortName), e => e.Volume.ShortName.Contains(shortName!))
                    .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Volume.Description.Contains(description!))
                    .WhereIf(published.HasValue, e => e.Volume.Published == published)
                    .WhereIf(gradeNoMin.HasValue, e => e.Volume.GradeNo >= gradeNoMin.Value)
                    .WhereIf(gradeNoMax.HasValue, e => e.Volume.GradeNo <= gradeNoMax.Value)
                    .WhereIf(termNoMin.HasValue, e => e.Volume.TermNo >= termNoMin.Value)
                    .WhereIf(termNoMax.HasValue, e => e.Volume.TermNo <= termNoMax.Value)
                    .WhereIf(textbookId.HasValue, e => e.Textbook != null && e.Textbook.Id == textbookId)
                    .WhereIf(subjectId.HasValue, e => e.Subject != null && e.Subject.Id == subjectId);
    }

    /// <summary>
    /// Works on plain Volume rows from GetQueryableAsync without joins, so it takes no textbook or
    /// subject filter. Sort strings are resolved against Volume, and the default comes from
    /// GetDefaultSorting(false) rather than the true variant used with the wrapper type.
    /// </summary>
    public virtual async Task<List<Volume>> GetListAsync(
        string? filterText = null,
        string? name = null,
        string? shortName = null,
        string? description = null,
        bool? published = null,
        int? gradeNoMin = null,
        int? gradeNoMax = null,
        int? termNoMin = null,
        int? termNoMax = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default)
    {
        var query = ApplyFilter((await GetQueryableAsync()), filterText, name, shortName, description, published, gradeNoMin, gradeNoMax, termNoMin, termNoMax);
        var orderBy = string.IsNullOrWhiteSpace(sorting)
            ? VolumeConsts.GetDefaultSorting(false)
            : ListSorting.Resolve(typeof(Volume), sorting) ?? VolumeConsts.GetDefaultSorting(false);
        query = query.OrderBy(orderBy);

        return await query.AsNoTracking()
                    .PageBy(skipCount, maxResultCount)
                    .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Counts over the joined query, including the textbook and subject filters, so for the same
    /// arguments it matches GetListWithNavigationPropertiesAsync and DeleteAllAsync rather than
    /// GetListAsync.
    /// </summary>
    public virtual async Task<long> GetCountAsync(
        string? filterText = null,
        string? name = null,
        string? shortName = null,
        string? description = null,
        bool? published = null,
        int? gradeNoMin = null,
        int? gradeNoMax = null,
        int? termNoMin = null,
        int? termNoMax = null,
        int? textbookId = null,
        int? subjectId = null,
        CancellationToken cancellationToken = default)
    {
        var query = await GetQueryForNavigationPropertiesAsync();
        query = ApplyFilter(query, filterText, name, shortName, description, published, gradeNoMin, gradeNoMax, termNoMin, termNoMax, textbookId, subjectId);
        return await query.LongCountAsync(GetCancellationToken(cancellationToken));
    }

    /// <summary>
    /// Applies the same column conditions and inclusive grade and term bounds as the wrapper
    /// overload, directly to Volume properties; it is the filter behind GetListAsync.
    /// </summary>
    protected virtual IQueryable<Volume> ApplyFilter(
        IQueryable<Volume> query,
        string? filterText = null,
        string? name = null,
        string? shortName = null,
        string? description = null,
        bool? published = null,
        int? gradeNoMin = null,
        int? gradeNoMax = null,
        int? termNoMin = null,
        int? termNoMax = null)
    {
        return query.WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText!) || e.ShortName.Contains(filterText!) || e.Description.Contains(filterText!))
                    .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name!))
                    .WhereIf(!string.IsNullOrWhiteSpace(shortName), e => e.ShortName.Contains(shortName!))
                    .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description!))
                    .WhereIf(published.HasValue, e => e.Published == published)
                    .WhereIf(gradeNoMin.HasValue, e => e.GradeNo >= gradeNoMin.Value)
                    .WhereIf(gradeNoMax.HasValue, e => e.GradeNo <= gradeNoMax.Value)
                    .WhereIf(termNoMin.HasValue, e => e.TermNo >= termNoMin.Value)
                    .WhereIf(termNoMax.HasValue, e => e.TermNo <= termNoMax.Value);
    }
}

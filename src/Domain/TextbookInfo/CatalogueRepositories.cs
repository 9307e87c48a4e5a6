// Default sortings, joined rows and repository interfaces of the textbook catalogue.
using Volo.Abp.Domain.Repositories;

namespace RenraTia.TextbookInfo;

/// <summary>
/// Builds default sort strings for textbooks, volumes and units, and defines row types that pair
/// each of these entities with the parent rows it refers to by id. It also declares the repository
/// contracts for those three entities over int keys. Every repository exposes the same family of
/// calls: delete by filter, fetch one joined row, list joined rows, list bare entities and count.
/// Each filter parameter is optional and defaults to null. List calls default to maxResultCount
/// int.MaxValue and skipCount 0. The volume and unit repositories add paged list and paged count
/// calls that take a smaller filter set.
/// </summary>
public static class TextbookConsts
{
    /// <summary>
    /// GetDefaultSorting(true) yields "Textbook.Sort asc" and GetDefaultSorting(false) yields "Sort
    /// asc". The prefixed form names the Textbook property of TextbookWithNavigationProperties, so
    /// it reads through the joined row rather than the bare entity.
    /// </summary>
    public static string GetDefaultSorting(bool withEntityName) => $"{(withEntityName ? "Textbook." : "")}Sort asc";
}

public static class VolumeConsts
{
    /// <summary>
    /// The "Volume." prefix matches the Volume property of both VolumeWithNavigationProperties and
    /// UnitWithNavigationProperties.
    /// </summary>
    public static string GetDefaultSorting(bool withEntityName) => $"{(withEntityName ? "Volume." : "")}Sort asc";
}

public static class UnitConsts
{
    public static string GetDefaultSorting(bool withEntityName) => $"{(withEntityName ? "Unit." : "")}Sort asc";
}

/// <summary>
/// Textbook is declared non-nullable while Subject and PublishingHouse are nullable, so a consumer
/// must allow either parent to be absent from a joined row.
/// </summary>
public class TextbookWithNavigationProperties
{
    public Textbook Textbook { get; set; }
    public Subject? Subject { get; set; }
    public PublishingHouse? PublishingHouse { get; set; }
}

/// <summary>
/// Subject sits beside Textbook rather than under it, which mirrors Volume carrying its own
/// nullable SubjectId.
/// </summary>
public class VolumeWithNavigationProperties
{
    public Volume Volume { get; set; }
    public Textbook? Textbook { get; set; }
    public Subject? Subject { get; set; }
}

/// <summary>
/// Only Unit is non-nullable here; the Volume, Textbook and Subject parents may each be null.
/// </summary>
public class UnitWithNavigationProperties
{
    public Unit Unit { get; set; }
    public Volume? Volume { get; set; }
    public Textbook? Textbook { get; set; }
    public Subject? Subject { get; set; }
}

public interface ITextbookRepository : IRepository<Textbook, int>
{
    /// <summary>
    /// Takes exactly the filter parameters of GetCountAsync, in the same order, with no sorting or
    /// paging arguments.
    /// </summary>
    Task DeleteAllAsync(string? filterText = null, string? name = null, string? shortName = null, string? description = null, bool? published = null, int? stageIdMin = null, int? stageIdMax = null, int? standardYearMin = null, int? standardYearMax = null, int? subjectId = null, int? publishingHouseId = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// The return type is non-nullable, unlike IVolumeRepository's version, which declares a
    /// nullable result.
    /// </summary>
    Task<TextbookWithNavigationProperties> GetWithNavigationPropertiesAsync(int id, CancellationToken cancellationToken = default);

    /// <summary>
    /// Paging defaults are int.MaxValue for maxResultCount and 0 for skipCount, so a call that
    /// passes neither asks for every matching row.
    /// </summary>
    Task<List<TextbookWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? name = null, string? shortName = null, string? description = null, bool? published = null, int? stageIdMin = null, int? stageIdMax = null, int? standardYearMin = null, int? standardYearMax = null, int? subjectId = null, int? publishingHouseId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    /// <summary>
    /// Unlike the joined-row list and the count, this overload has no subjectId or
    /// publishingHouseId parameter.
    /// </summary>
    Task<List<Textbook>> GetListAsync(string? filterText = null, string? name = null, string? shortName = null, string? description = null, bool? published = null, int? stageIdMin = null, int? stageIdMax = null, int? standardYearMin = null, int? standardYearMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(string? filterText = null, string? name = null, string? shortName = null, string? description = null, bool? published = null, int? stageIdMin = null, int? stageIdMax = null, int? standardYearMin = null, int? standardYearMax = null, int? subjectId = null, int? publishingHouseId = null, CancellationToken cancellationToken = default);
}

public interface IVolumeRepository : IRepository<Volume, int>
{
    Task DeleteAllAsync(string? filterText = null, string? name = null, string? shortName = null, string? description = null, bool? published = null, int? gradeNoMin = null, int? gradeNoMax = null, int? termNoMin = null, int? termNoMax = null, int? textbookId = null, int? subjectId = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Declared nullable, so callers must handle a null result for an id that yields no row.
    /// </summary>
    Task<VolumeWithNavigationProperties?> GetWithNavigationPropertiesAsync(int id, CancellationToken cancellationToken = default);

    Task<List<VolumeWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? name = null, string? shortName = null, string? description = null, bool? published = null, int? gradeNoMin = null, int? gradeNoMax = null, int? termNoMin = null, int? termNoMax = null, int? textbookId = null, int? subjectId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    Task<List<Volume>> GetListAsync(string? filterText = null, string? name = null, string? shortName = null, string? description = null, bool? published = null, int? gradeNoMin = null, int? gradeNoMax = null, int? termNoMin = null, int? termNoMax = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(string? filterText = null, string? name = null, string? shortName = null, string? description = null, bool? published = null, int? gradeNoMin = null, int? gradeNoMax = null, int? termNoMin = null, int? termNoMax = null, int? textbookId = null, int? subjectId = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes a smaller filter set than GetListWithNavigationPropertiesAsync, and its
    /// publishingHouseId parameter has no matching property on Volume or
    /// VolumeWithNavigationProperties.
    /// </summary>
    Task<List<VolumeWithNavigationProperties>> GetPagedListWithNavigationPropertiesAsync(string? filterText = null, string? name = null, int? subjectId = null, int? textbookId = null, int? publishingHouseId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the same filters as GetPagedListWithNavigationPropertiesAsync, minus sorting and
    /// paging.
    /// </summary>
    Task<long> GetPagedCountAsync(string? filterText = null, string? name = null, int? subjectId = null, int? textbookId = null, int? publishingHouseId = null, CancellationToken cancellationToken = default);
}

public interface IUnitRepository : IRepository<Unit, int>
{
    /// <summary>
    /// Units filter on title as well as name, short name and description. The parent filters are
    /// ids only, with no range pairs like those on the textbook and volume repositories.
    /// </summary>
    Task DeleteAllAsync(string? filterText = null, string? name = null, string? shortName = null, string? title = null, string? description = null, bool? published = null, int? volumeId = null, int? textbookId = null, int? subjectId = null, CancellationToken cancellationToken = default);

    Task<UnitWithNavigationProperties> GetWithNavigationPropertiesAsync(int id, CancellationToken cancellationToken = default);

    Task<List<UnitWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? name = null, string? shortName = null, string? title = null, string? description = null, bool? published = null, int? volumeId = null, int? textbookId = null, int? subjectId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    /// <summary>
    /// This overload drops the volumeId, textbookId and subjectId filters that the joined-row list
    /// and count accept.
    /// </summary>
    Task<List<Unit>> GetListAsync(string? filterText = null, string? name = null, string? shortName = null, string? title = null, string? description = null, bool? published = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(string? filterText = null, string? name = null, string? shortName = null, string? title = null, string? description = null, bool? published = null, int? volumeId = null, int? textbookId = null, int? subjectId = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Adds a volumeId filter to the volume repository's paged parameter set, again including
    /// publishingHouseId.
    /// </summary>
    Task<List<UnitWithNavigationProperties>> GetPagedListWithNavigationPropertiesAsync(string? filterText = null, string? name = null, int? subjectId = null, int? textbookId = null, int? volumeId = null, int? publishingHouseId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    Task<long> GetPagedCountAsync(string? filterText = null, string? name = null, int? subjectId = null, int? textbookId = null, int? volumeId = null, int? publishingHouseId = null, CancellationToken cancellationToken = default);
}

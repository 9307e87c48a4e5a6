// Default sortings, the joined row and the repository interfaces of the lookup lists.
using Volo.Abp.Domain.Repositories;

namespace RenraTia.BasicConfiguration;

public static class SysDictTypeConsts
{
    /// <summary>
    /// With withEntityName true the result is "SysDictType.dictName asc", for queries over joined
    /// rows where the column is reached through the entity object; false gives plain "dictName
    /// asc".
    /// </summary>
    public static string GetDefaultSorting(bool withEntityName) => $"{(withEntityName ? "SysDictType." : "")}dictName asc";
}

public static class SysDictDataConsts
{
    /// <summary>
    /// Same pattern: "SysDictData.dictSort asc" or "dictSort asc", so by default entries sort by
    /// their numeric dictSort, lowest first.
    /// </summary>
    public static string GetDefaultSorting(bool withEntityName) => $"{(withEntityName ? "SysDictData." : "")}dictSort asc";
}

/// <summary>
/// Joined row returned by the navigation queries: the entry and its dictionary type, which may be
/// null.
/// </summary>
public class SysDictDataWithNavigationProperties
{
    public SysDictData SysDictData { get; set; }
    public SysDictType? SysDictType { get; set; }
}

public interface ISysDictTypeRepository : IRepository<SysDictType, int>
{
    /// <summary>
    /// Every filter defaults to null, and the parameters repeat those of GetListAsync and
    /// GetCountAsync, so one filter set can be listed, counted or deleted.
    /// </summary>
    Task DeleteAllAsync(string? filterText = null, int? parentIdMin = null, int? parentIdMax = null, string? dictName = null, string? dictType = null, string? status = null, string? type = null, string? remark = null, string? customSql = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// parentIdMin and parentIdMax bound a range; the defaults (no sorting, int.MaxValue results,
    /// skip 0) ask for the whole filtered set in one page.
    /// </summary>
    Task<List<SysDictType>> GetListAsync(string? filterText = null, int? parentIdMin = null, int? parentIdMax = null, string? dictName = null, string? dictType = null, string? status = null, string? type = null, string? remark = null, string? customSql = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(string? filterText = null, int? parentIdMin = null, int? parentIdMax = null, string? dictName = null, string? dictType = null, string? status = null, string? type = null, string? remark = null, string? customSql = null, CancellationToken cancellationToken = default);
}

public interface ISysDictDataRepository : IRepository<SysDictData, int>
{
    Task DeleteAllAsync(string filterText = null, int? parentIdMin = null, int? parentIdMax = null, int? dictSortMin = null, int? dictSortMax = null, string dictLabel = null, string dictValue = null, string dictType = null, string cssClass = null, string listClass = null, string isDefault = null, string status = null, string remark = null, string langKey = null, int? sysDictTypeId = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Loads one entry together with its dictionary type, looked up by the entry's int id.
    /// </summary>
    Task<SysDictDataWithNavigationProperties> GetWithNavigationPropertiesAsync(int id, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the same filters as GetCountAsync plus paging; pass identical filters to both to build
    /// a paged list with a matching total.
    /// </summary>
    Task<List<SysDictDataWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, int? parentIdMin = null, int? parentIdMax = null, int? dictSortMin = null, int? dictSortMax = null, string dictLabel = null, string dictValue = null, string dictType = null, string cssClass = null, string listClass = null, string isDefault = null, string status = null, string remark = null, string langKey = null, int? sysDictTypeId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    /// <summary>
    /// Unlike the other query methods of this interface, it takes no sysDictTypeId filter, so here
    /// entries of a given type are narrowed only by the dictType string.
    /// </summary>
    Task<List<SysDictData>> GetListAsync(string filterText = null, int? parentIdMin = null, int? parentIdMax = null, int? dictSortMin = null, int? dictSortMax = null, string dictLabel = null, string dictValue = null, string dictType = null, string cssClass = null, string listClass = null, string isDefault = null, string status = null, string remark = null, string langKey = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(string filterText = null, int? parentIdMin = null, int? parentIdMax = null, int? dictSortMin = null, int? dictSortMax = null, string dictLabel = null, string dictValue = null, string dictType = null, string cssClass = null, string listClass = null, string isDefault = null, string status = null, string remark = null, string langKey = null, int? sysDictTypeId = null, CancellationToken cancellationToken = default);
}

/*
 * Builds and runs queries over SysDictType records. One shared filter is applied the same way by
 * the list, count and bulk delete methods, so a count describes exactly the rows a list pages
 * through or a delete removes. Listing orders by a caller-supplied sort string only after it has
 * been reduced to known property names and directions, falling back to the default order. It then
 * pages the result without change tracking.
 */
using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace RenraTia.BasicConfiguration
{
    /// <summary>
    /// SysDictType 仓储基类（Repository Base）
    /// 所有 ef core 有关的方法请在本类中添加
    /// 无需手动执行 DbContext.SaveChanges() 方法，UnitOfWork 会统一提交
    /// 只读方法已启用 .AsNoTracking() 方法，禁止使用 .AsNoTracking(false) 来启用跟踪
    /// 禁止使用 .Result , .ResultAsync() 会导致死锁，必须使用 await
    /// </summary>
    public abstract class EfCoreSysDictTypeRepositoryBase : EfCoreRepository<RenraTiaDbContext, SysDictType, int>
    {
        public EfCoreSysDictTypeRepositoryBase(IDbContextProvider<RenraTiaDbContext> dbContextProvider)
        : base(dbContextProvider)
        {
        }

        /// <summary>
        /// 删除符合筛选条件的所有实体
        /// </summary>
        public virtual async Task DeleteAllAsync(
            string? filterText = null,
            int? parentIdMin = null,
            int? parentIdMax = null,
            string? dictName = null,
            string? dictType = null,
            string? status = null,
            string? type = null,
            string? remark = null,
            string? customSql = null,
            CancellationToken cancellationToken = default
        )
        {
            var query = await GetQueryableAsync();
            query = ApplyFilter(
                query,
                filterText,
                parentIdMin,
                parentIdMax,
                dictName,
                dictType,
                status,
                type,
                remark,
                customSql
            );

            // Filters are composed on the queryable before anything runs, and selecting only Id
            // means just the keys are read from the database.
            var ids = query.Select(x => x.Id);
            // The ids query executes when the delete enumerates it; with autoSave false, the
            // removal is written only when the surrounding unit of work saves.
            await DeleteManyAsync(ids, autoSave: false, cancellationToken: GetCancellationToken(cancellationToken));
        }

        /// <summary>
        /// 获取符合筛选条件的系统字典类型（表示字典组或分类定义）列表
        /// </summary>
        public virtual async Task<List<SysDictType>> GetListAsync(
    string? filterText = null,
    int? parentIdMin = null,
    int? parentIdMax = null,
    string? dictName = null,
    string? dictType = null,
    string? status = null,
    string? type = null,
    string? remark = null,
    string? customSql = null,
    string sorting = null,
    int maxResultCount = int.MaxValue,
    int skipCount = 0,
    CancellationToken cancellationToken = default
)
        {
            var query = await GetQueryableAsync();
            query = ApplyFilter(
                query,
                filterText,
                parentIdMin,
                parentIdMax,
                dictName,
                dictType,
                status,
                type,
                remark,
                customSql
            );

            // A blank or whitespace sorting uses the default order; anything else goes through
            // SanitizeSorting, so the dynamic OrderBy never receives an unknown field name.
            string sortExpr = string.IsNullOrWhiteSpace(sorting) 
                ? SysDictTypeConsts.GetDefaultSorting(false) 
                : SanitizeSorting(sorting);

            // Ordering comes before paging so pages follow the requested order; skipCount 20 with
            // maxResultCount 10 returns rows 21 to 30 of the sorted set.
            return await query.OrderBy(sortExpr).PageBy(skipCount, maxResultCount).AsNoTracking().ToListAsync(cancellationToken);
        }

        /// <summary>
        /// Keeps each comma-separated item whose first word is a public property name of
        /// SysDictType, matched case-insensitively, and whose remainder is empty or a direction
        /// word. Example: "dictName desc, Id, foo asc, Id up" gives "dictName desc, Id". If every
        /// item is dropped, the default sorting is returned.
        /// </summary>
        protected virtual string SanitizeSorting(string sorting)
        {
            var allowedFields = typeof(SysDictType)
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => p.Name)
                .ToHashSet(StringComparer.OrdinalIgnoreCase);

            var allowedDirections = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "asc", "desc", "ascending", "descending" };

            var fields = new List<string>();

            foreach (var part in sorting.Split(','))
            {
                var item = part.Trim();
                if (item.Length == 0) continue;

                // 只取第一个字段名（去掉 asc/desc）
                var fieldName = item.Split(' ')[0].Trim();
                // The direction is everything after the first space, trimmed. An item with no
                // space gets an empty direction, and "dictName desc extra" yields "desc extra",
                // which is rejected.
                var direction = item.Substring(item.IndexOf(' ') < 0 ? item.Length : item.IndexOf(' ')).Trim();

                // Accepted items are added verbatim, keeping their original spacing and casing.
                if (allowedFields.Contains(fieldName) && (direction.Length == 0 || allowedDirections.Contains(direction)))
                    fields.Add(item);
            }

            return fields.Count > 0 
                ? string.Join(", ", fields) 
                : SysDictTypeConsts.GetDefaultSorting(false);
        }

        /// <summary>
        /// 获取符合筛选条件的系统字典类型（表示字典组或分类定义）数量
        /// </summary>
        public virtual async Task<long> GetCountAsync(
            string? filterText = null,
            int? parentIdMin = null,
            int? parentIdMax = null,
            string? dictName = null,
            string? dictType = null,
            string? status = null,
            string? type = null,
            string? remark = null,
            string? customSql = null,
            CancellationToken cancellationToken = default)
        {
            // Counts with the same filter as GetListAsync but without paging, giving the total a
            // paged list is drawn from; LongCount allows totals above the int range.
            IQueryable<SysDictType> query = await GetDbSetAsync();
            query = ApplyFilter(
                query,
                filterText,
                parentIdMin,
                parentIdMax,
                dictName,
                dictType,
                status,
                type,
                remark,
                customSql);
            return await query.LongCountAsync(GetCancellationToken(cancellationToken));
        }

        /// <summary>
        /// 应用查询过滤器（用于字典类型的过滤与搜索）
        /// 注：此方法只负责构造 LINQ 条件，
        /// 禁止在这里直接执行查询操作（如 ToList / Any / Count / FirstOrDefault），
        /// 所有查询请在调用方通过 await 异步执行，避免死锁
        /// 注：本方法支持筛选条件,如果需要添加自定义的查询条件，请在 EfCoreSysDictTypeRepository 里面新建重载方法，不要在本方法下添加
        /// </summary>
        protected virtual IQueryable<SysDictType> ApplyFilter(
            IQueryable<SysDictType> query,
            string? filterText = null,
            int? parentIdMin = null,
            int? parentIdMax = null,
            string? dictName = null,
            string? dictType = null,
            string? status = null,
            string? type = null,
            string? remark = null,
            string? customSql = null)
        {
            // Each WhereIf adds its condition only when its argument is non-blank or has a value,
            // and all added conditions are combined with AND. filterText matches when any of the
            // six text fields contains it. The parent range is inclusive at both ends, so min 5
            // with max 3 matches nothing.
            return query
                    .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.dictName.Contains(filterText) || e.dictType.Contains(filterText) || e.status.Contains(filterText) || e.type.Contains(filterText) || e.remark.Contains(filterText) || e.customSql.Contains(filterText)).WhereIf(parentIdMin.HasValue, e => e.ParentId >= parentIdMin!.Value).WhereIf(parentIdMax.HasValue, e => e.ParentId <= parentIdMax!.Value).WhereIf(!string.IsNullOrWhiteSpace(dictName), e => e.dictName.Contains(dictName)).WhereIf(!string.IsNullOrWhiteSpace(dictType), e => e.dictType.Contains(dictType)).WhereIf(!string.IsNullOrWhiteSpace(status), e => e.status.Contains(status)).WhereIf(!string.IsNullOrWhiteSpace(type), e => e.type.Contains(type)).WhereIf(!string.IsNullOrWhiteSpace(remark), e => e.remark.Contains(remark)).WhereIf(!string.IsNullOrWhiteSpace(customSql), e => e.customSql.Contains(customSql))
;
        }
    }
}

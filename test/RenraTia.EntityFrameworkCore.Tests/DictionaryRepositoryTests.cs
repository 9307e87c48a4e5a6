// Dictionary repositories as the module registers them: filters, sorting, paging, counts, delete-all.
using Microsoft.Extensions.DependencyInjection;
using RenraTia.BasicConfiguration;
using Volo.Abp.Uow;
using Xunit;

namespace RenraTia.EntityFrameworkCore.Tests;

/// <summary>
/// One seeded database is shared across these tests, so every row a test writes carries a
/// test-specific prefix (l_, f_, s_, e_) in dictType, and each query filters on that prefix.
/// </summary>
public class DictionaryRepositoryTests(TestDatabase db) : IClassFixture<TestDatabase>, IDisposable
{
    /// <summary>
    /// One scope per test instance, disposed in Dispose; both repository properties resolve from it
    /// on each access.
    /// </summary>
    private readonly IServiceScope _scope = db.Services.CreateScope();
    private ISysDictTypeRepository Types => _scope.ServiceProvider.GetRequiredService<ISysDictTypeRepository>();
    private ISysDictDataRepository Entries => _scope.ServiceProvider.GetRequiredService<ISysDictDataRepository>();

    public void Dispose() => _scope.Dispose();

    /// <summary>
    /// dictType and Code both get the prefix plus the name, and the tests' dictType filters match
    /// on that; the row is saved at once and its Id is returned.
    /// </summary>
    private async Task<int> AddType(string name, string tag, int? parent = null, string status = "", string type = "", string remark = "", string sql = "") =>
        (await Types.InsertAsync(new SysDictType { dictName = name, dictType = tag + name, Code = tag + name, ParentId = parent, status = status, type = type, remark = remark, customSql = sql }, autoSave: true)).Id;

    /// <summary>
    /// An entry's dictType equals its label, so the label's prefix doubles as the entry filter.
    /// </summary>
    private Task<SysDictData> AddEntry(string label, int sort, int typeId, int? parent = null, string lang = "") =>
        Entries.InsertAsync(new SysDictData { dictLabel = label, dictType = label, dictSort = sort, SysDictTypeId = typeId, ParentId = parent, langKey = lang }, autoSave: true);

    /// <summary>
    /// The delete-all calls run inside a unit of work that is completed, so their changes are
    /// committed before the following counts read them.
    /// </summary>
    private async Task InUnitOfWork(Func<Task> action)
    {
        using var uow = _scope.ServiceProvider.GetRequiredService<IUnitOfWorkManager>().Begin();
        await action();
        await uow.CompleteAsync();
    }

    [Fact]
    public async Task Dictionary_repositories_list_count_and_delete_entries_with_their_type()
    {
        var type = await AddType("Gender", "l_");
        var male = await AddEntry("l_m", 2, type);
        await AddEntry("l_f", 1, type);

        // Entries come back ordered by dictSort, l_f (1) before l_m (2), each joined to its type.
        var list = await Entries.GetListWithNavigationPropertiesAsync(dictType: "l_", sysDictTypeId: type);
        Assert.Equal(["l_f", "l_m"], list.Select(x => x.SysDictData.dictLabel));
        Assert.All(list, x => Assert.Equal("Gender", x.SysDictType!.dictName));
        Assert.Equal("Gender", (await Entries.GetWithNavigationPropertiesAsync(male.Id)).SysDictType!.dictName);
        Assert.Equal(2, await Entries.GetCountAsync(dictType: "l_"));
        Assert.Equal("Gender", Assert.Single(await Types.GetListAsync(dictType: "l_")).dictName);

        await InUnitOfWork(async () =>
        {
            await Entries.DeleteAllAsync(sysDictTypeId: type);
            await Types.DeleteAllAsync(dictType: "l_");
        });
        Assert.Equal(0, await Entries.GetCountAsync(dictType: "l_"));
        Assert.Equal(0, await Types.GetCountAsync(dictType: "l_"));
    }

    [Fact]
    public async Task Type_filters_and_inclusive_parent_range_agree_with_count_and_delete_all()
    {
        // ParentId runs 1, 2, 3; only Beta has custom SQL, and only Alpha and Beta have remarks.
        await AddType("Alpha", "f_", 1, "0", "sys", "r-one");
        await AddType("Beta", "f_", 2, "1", "biz", "r-two", "select 1");
        await AddType("Gamma", "f_", 3, "1", "sys");
        async Task Check(string expected, string? text = null, int? min = null, int? max = null, string? name = null, string dictType = "f_", string? status = null, string? type = null, string? remark = null, string? sql = null)
        {
            // Each filter set is checked on both the list and the count, so the two queries must
            // apply identical filters.
            var list = await Types.GetListAsync(text, min, max, name, dictType, status, type, remark, sql);
            Assert.Equal(expected, string.Join(",", list.Select(x => x.dictName)));
            Assert.Equal(list.Count, await Types.GetCountAsync(text, min, max, name, dictType, status, type, remark, sql));
        }

        await Check("Alpha,Beta,Gamma");
        // Free text reaches customSql ("select" matches only Beta) and remark ("r-" matches Alpha
        // and Beta).
        await Check("Beta", text: "select");
        await Check("Alpha,Beta", text: "r-");
        await Check("Alpha", name: "lph");
        // A longer dictType value narrows the match to Beta alone.
        await Check("Beta", dictType: "f_Be");
        await Check("Beta,Gamma", status: "1");
        await Check("Alpha,Gamma", type: "sys");
        await Check("Beta", remark: "two");
        await Check("Beta", sql: "select");
        // The parent range is inclusive at both ends: 2 to 3 keeps Beta and Gamma, and 2 to 2
        // keeps Beta.
        await Check("Beta,Gamma", min: 2, max: 3);
        await Check("Beta", min: 2, max: 2);

        // Deleting with only a lower parent bound removes Beta (2) and Gamma (3) and leaves Alpha
        // (1).
        await InUnitOfWork(() => Types.DeleteAllAsync(parentIdMin: 2, dictType: "f_"));
        await Check("Alpha");
    }

    [Fact]
    public async Task Type_sorting_drops_unknown_fields_and_directions_then_pages()
    {
        // The parent ids make parent order (Beta, Gamma, Alpha) differ from name order (Alpha,
        // Beta, Gamma).
        await AddType("Alpha", "s_", 3);
        await AddType("Beta", "s_", 1);
        await AddType("Gamma", "s_", 2);
        async Task<string> Sorted(string? sorting, int max = int.MaxValue, int skip = 0) =>
            string.Join(",", (await Types.GetListAsync(dictType: "s_", sorting: sorting, maxResultCount: max, skipCount: skip)).Select(x => x.dictName));

        Assert.Equal("Alpha,Beta,Gamma", await Sorted(" "));
        // The unknown field foo is dropped, while "descending" is accepted as a direction: Alpha
        // (3), Gamma (2), Beta (1).
        Assert.Equal("Alpha,Gamma,Beta", await Sorted("foo desc, ParentId descending"));
        // An empty segment is skipped, and the field name matches regardless of case and sorts
        // ascending by default.
        Assert.Equal("Beta,Gamma,Alpha", await Sorted(" , parentid"));
        // Both clauses are dropped, the first for its unknown direction and the second for its
        // extra word; if "ParentId up" were kept, the order would start with Beta.
        Assert.Equal("Alpha,Beta,Gamma", await Sorted("ParentId up, dictName desc extra"));
        // Descending by name gives Gamma, Beta, Alpha, and skipping one then taking one leaves
        // Beta.
        Assert.Equal("Beta", await Sorted("dictName desc", 1, 1));
    }

    [Fact]
    public async Task Entry_filters_sorting_paging_and_type_filtered_delete()
    {
        var fruit = await AddType("Fruit", "e_");
        var grain = await AddType("Grain", "e_");
        // Apple has sort 3, parent 1 and a langKey; bean has sort 1, parent 2; corn, under the
        // other type, has sort 2, parent 3.
        await AddEntry("e_apple", 3, fruit, 1, "food.apple");
        await AddEntry("e_bean", 1, fruit, 2);
        await AddEntry("e_corn", 2, grain, 3);
        async Task<string> Labels(string? text = null, int? pMin = null, int? pMax = null, int? sMin = null, int? sMax = null, string? sorting = null, int max = int.MaxValue, int skip = 0)
        {
            var list = await Entries.GetListAsync(text, pMin, pMax, sMin, sMax, dictType: "e_", sorting: sorting, maxResultCount: max, skipCount: skip);
            // Counts are compared only for unpaged calls, since a page can hold fewer rows than
            // the count.
            if (max == int.MaxValue)
            {
                Assert.Equal(list.Count, await Entries.GetCountAsync(text, pMin, pMax, sMin, sMax, dictType: "e_"));
            }

            return string.Join(",", list.Select(x => x.dictLabel[2..]));
        }

        async Task<string> Joined(string sorting, int? typeId = null) =>
            string.Join(",", (await Entries.GetListWithNavigationPropertiesAsync(dictType: "e_", sysDictTypeId: typeId, sorting: sorting)).Select(x => x.SysDictData.dictLabel[2..]));

        // The default order is by dictSort: bean 1, corn 2, apple 3.
        Assert.Equal("bean,corn,apple", await Labels());
        Assert.Equal("apple", await Labels("food"));
        Assert.Equal("bean,corn", await Labels(pMin: 2, pMax: 3));
        Assert.Equal("corn,apple", await Labels(sMin: 2, sMax: 3));
        Assert.Equal("corn,bean,apple", await Labels(sorting: "dictLabel desc, nope"));
        // A name qualified with SysDictData. is not accepted by the plain list, which falls back
        // to dictSort order; sorting by label ascending would start with apple.
        Assert.Equal("bean,corn,apple", await Labels(sorting: "SysDictData.dictLabel"));
        Assert.Equal("corn", await Labels(max: 1, skip: 1));
        // The joined list sorts by qualified names: Grain's corn first, then Fruit's entries by
        // descending label.
        Assert.Equal("corn,bean,apple", await Joined("SysDictType.dictName desc, SysDictData.dictLabel desc"));
        // Here an unqualified name is dropped, leaving the default order.
        Assert.Equal("bean,corn,apple", await Joined("dictLabel desc"));
        Assert.Equal("apple,bean", await Joined("SysDictData.dictLabel", fruit));
        Assert.Equal(2, await Entries.GetCountAsync(dictType: "e_", sysDictTypeId: fruit));

        // Restricting the delete to the Fruit type removes apple and bean and leaves corn.
        await InUnitOfWork(() => Entries.DeleteAllAsync(dictType: "e_", sysDictTypeId: fruit));
        Assert.Equal("corn", await Labels());
    }
}

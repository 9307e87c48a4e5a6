// Catalogue repositories as the module registers them, over rows stored through those repositories.
using Microsoft.Extensions.DependencyInjection;
using RenraTia.TextbookInfo;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Uow;
using Xunit;

namespace RenraTia.EntityFrameworkCore.Tests;

/// <summary>
/// Fills the database with two subjects, two houses, three textbooks and one volume and one unit
/// under each textbook, every row inserted through the repositories the module registers, so the
/// tests read data written the same way.
/// </summary>
public class CatalogueDatabase : TestDatabase
{
    /// <summary>
    /// Generated ids in insertion order; tests pick rows by index, e.g. TextbookIds[2] is Chinese C
    /// and VolumeIds[1] is V2, the only volume without a subject.
    /// </summary>
    public int[] SubjectIds = [], HouseIds = [], TextbookIds = [], VolumeIds = [], UnitIds = [];

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await using var scope = Services.CreateAsyncScope();
        // Inserts with autoSave so the row is written and its generated Id returned before the
        // next row, which may reference it, is built.
        async Task<int> Add<TEntity>(TEntity e) where TEntity : class, IEntity<int> =>
            (await scope.ServiceProvider.GetRequiredService<IRepository<TEntity, int>>().InsertAsync(e, autoSave: true)).Id;
        // Worked values: "Math A" gets ShortName "MA" (first and last character), and stages 1, 2,
        // 3 give StandardYear 2020, 2022, 2024; s and p index into SubjectIds and HouseIds, so
        // subjects and houses must be added first.
        Textbook Book(string name, int sort, int stage, int s, int p, bool published) =>
            new() { Name = name, ShortName = name[..1] + name[^1..], Sort = sort, StageId = stage, StandardYear = 2018 + 2 * stage, SubjectId = SubjectIds[s], PublishingHouseId = HouseIds[p], Published = published, Code = name };
        // Volume i belongs to textbook i, is named V{i+1} with grade i+1; a null s leaves it
        // without a subject.
        Volume Vol(int i, int sort, int term, int? s) =>
            new() { Name = $"V{i + 1}", Sort = sort, GradeNo = i + 1, TermNo = term, TextbookId = TextbookIds[i], SubjectId = s };
        // Unit i hangs under volume i and textbook i, so units must be added after volumes.
        Unit Un(int i, int sort, int s, string? title = null) =>
            new() { Name = $"U{i + 1}", Title = title, Sort = sort, VolumeId = VolumeIds[i], TextbookId = TextbookIds[i], SubjectId = SubjectIds[s] };
        SubjectIds = [await Add(new Subject { Title = "Math", Code = "m" }), await Add(new Subject { Title = "Chinese", Code = "c" })];
        HouseIds = [await Add(new PublishingHouse { Name = "PEP", Code = "p" }), await Add(new PublishingHouse { Name = "BNU", Code = "b" })];
        // Sort values 2, 1, 3 make the Sort order Math B, Math A, Chinese C, unlike insertion
        // order; Math B is the only unpublished book and the only one from BNU.
        TextbookIds = [await Add(Book("Math A", 2, 1, 0, 0, true)), await Add(Book("Math B", 1, 2, 0, 1, false)), await Add(Book("Chinese C", 3, 3, 1, 0, true))];
        // Sorts 2, 1, 3 give V2, V1, V3; grades run 1 to 3 and terms are 1, 2, 1.
        VolumeIds = [await Add(Vol(0, 2, 1, SubjectIds[0])), await Add(Vol(1, 1, 2, null)), await Add(Vol(2, 3, 1, SubjectIds[1]))];
        // Only U1 has a title; sorts 2, 1, 3 give U2, U1, U3.
        UnitIds = [await Add(Un(0, 2, 0, "numbers")), await Add(Un(1, 1, 0)), await Add(Un(2, 3, 1))];
    }
}

/// <summary>
/// xUnit builds one instance per test, so each test gets its own DI scope while all share the
/// fixture's rows; Dispose ends the scope.
/// </summary>
public class CatalogueRepositoryTests(CatalogueDatabase db) : IClassFixture<CatalogueDatabase>, IDisposable
{
    private readonly IServiceScope _scope = db.Services.CreateScope();
    /// <summary>
    /// Each call resolves again from this test's scope, so a service registered as scoped is one
    /// instance for the whole test.
    /// </summary>
    private T Get<T>() where T : notnull => _scope.ServiceProvider.GetRequiredService<T>();
    private ITextbookRepository Books => Get<ITextbookRepository>();
    private IVolumeRepository Volumes => Get<IVolumeRepository>();
    private IUnitRepository Units => Get<IUnitRepository>();

    public void Dispose() => _scope.Dispose();

    /// <summary>
    /// Keeps the rows' order, so assertions on the joined names check ordering too.
    /// </summary>
    private static string Names<TRow>(IEnumerable<TRow> rows, Func<TRow, string> name) => string.Join(",", rows.Select(name));

    [Fact]
    public async Task Catalogue_repositories_list_count_and_get_rows_with_their_parents()
    {
        // Plain GetListAsync gets no sorting here, so names are ordered before comparing.
        Assert.Equal(["Chinese", "Math"], (await Get<IRepository<Subject, int>>().GetListAsync()).Select(x => x.Title).Order());
        Assert.Equal(["BNU", "PEP"], (await Get<IRepository<PublishingHouse, int>>().GetListAsync()).Select(x => x.Name).Order());
        // Navigation lists come back by Sort (Math B 1, Math A 2, Chinese C 3) with subject and
        // house attached.
        Assert.Equal("Math B/Math/BNU,Math A/Math/PEP,Chinese C/Chinese/PEP",
            Names(await Books.GetListWithNavigationPropertiesAsync(), x => $"{x.Textbook.Name}/{x.Subject!.Title}/{x.PublishingHouse!.Name}"));
        var unit = await Units.GetWithNavigationPropertiesAsync(db.UnitIds[0]);
        Assert.Equal("U1/V1/Math A/Math", $"{unit.Unit.Name}/{unit.Volume!.Name}/{unit.Textbook!.Name}/{unit.Subject!.Title}");
        Assert.Equal(3, await Units.GetCountAsync());
        // Only V2's textbook is from BNU, so PEP's pages hold V1 and V3.
        Assert.Equal("V1,V3", Names(await Volumes.GetPagedListWithNavigationPropertiesAsync(publishingHouseId: db.HouseIds[0]), x => x.Volume.Name));
        Assert.Equal(2, await Volumes.GetPagedCountAsync(publishingHouseId: db.HouseIds[0]));
    }

    [Fact]
    public async Task Textbook_filters_inclusive_ranges_sorting_and_paging()
    {
        // Passes the same filters to list and count; a null leaves that filter off.
        async Task<string> List(string? text = null, string? shortName = null, bool? published = null, int? stageMin = null, int? stageMax = null, int? yearMin = null, int? yearMax = null, int? subject = null, int? publisher = null, string? sorting = null, int max = int.MaxValue, int skip = 0)
        {
            var list = await Books.GetListWithNavigationPropertiesAsync(text, null, shortName, null, published, stageMin, stageMax, yearMin, yearMax, subject, publisher, sorting, max, skip);
            // Counts ignore paging: with max set, the unfiltered count must stay 3 while the page
            // is shorter; otherwise count and list length must agree.
            Assert.Equal(max == int.MaxValue ? list.Count : 3, await Books.GetCountAsync(text, null, shortName, null, published, stageMin, stageMax, yearMin, yearMax, subject, publisher));
            return Names(list, x => x.Textbook.Name);
        }

        Assert.Equal("Math B,Math A", await List(text: "Math"));
        Assert.Equal("Chinese C", await List(shortName: "CC"));
        Assert.Equal("Math A,Chinese C", await List(published: true));
        // Ranges include both ends: stage 2 to 3 keeps Math B (2) and Chinese C (3).
        Assert.Equal("Math B,Chinese C", await List(stageMin: 2, stageMax: 3));
        // Years 2020 and 2022 are both kept, listed by Sort as Math B, Math A.
        Assert.Equal("Math B,Math A", await List(yearMin: 2020, yearMax: 2022));
        Assert.Equal("Chinese C", await List(subject: db.SubjectIds[1]));
        Assert.Equal("Math A,Chinese C", await List(publisher: db.HouseIds[0]));
        // The expected order matches house name then Sort descending: BNU's Math B, then PEP's
        // Chinese C (3) before Math A (2); name ascending first would have put Chinese C first.
        Assert.Equal("Math B,Chinese C,Math A", await List(sorting: "Name, PublishingHouse.Name, Textbook.Sort desc, Textbook.Id up"));
        Assert.Equal("Math B,Math A,Chinese C", await List(sorting: "Name desc"));
        // Skipping one of Math B, Math A, Chinese C and taking one leaves Math A.
        Assert.Equal("Math A", await List(max: 1, skip: 1));
        // Of Math B (stage 2, Sort 1) and Chinese C (stage 3, Sort 3), Sort ascending first would
        // give Math B first; the expected result matches StageId descending.
        Assert.Equal("Chinese C,Math B", Names(await Books.GetListAsync(stageIdMin: 2, sorting: "Textbook.Sort, StageId desc"), x => x.Name));
    }

    [Fact]
    public async Task Volume_filters_missing_subject_sorting_and_publisher_pages()
    {
        async Task<string> List(int? gMin = null, int? gMax = null, int? tMin = null, int? tMax = null, int? book = null, int? subject = null, string? sorting = null)
        {
            var list = await Volumes.GetListWithNavigationPropertiesAsync(gradeNoMin: gMin, gradeNoMax: gMax, termNoMin: tMin, termNoMax: tMax, textbookId: book, subjectId: subject, sorting: sorting);
            Assert.Equal(list.Count, await Volumes.GetCountAsync(gradeNoMin: gMin, gradeNoMax: gMax, termNoMin: tMin, termNoMax: tMax, textbookId: book, subjectId: subject));
            return Names(list, x => $"{x.Volume.Name}/{x.Textbook!.Name}/{x.Subject?.Title}");
        }

        // V2 has no subject, so the null-safe Title prints nothing after its last slash; Sort
        // order gives V2, V1, V3.
        Assert.Equal("V2/Math B/,V1/Math A/Math,V3/Chinese C/Chinese", await List());
        Assert.Equal("V2/Math B/,V3/Chinese C/Chinese", await List(gMin: 2, gMax: 3));
        // Terms are 1, 2, 1, so the range 1 to 1 drops V2.
        Assert.Equal("V1/Math A/Math,V3/Chinese C/Chinese", await List(tMin: 1, tMax: 1));
        Assert.Equal("V1/Math A/Math", await List(book: db.TextbookIds[0]));
        // V2's textbook is a Math book, yet only V1 comes back: the filter matches the volume's
        // own subject.
        Assert.Equal("V1/Math A/Math", await List(subject: db.SubjectIds[0]));
        // Standard years 2024, 2022, 2020 of Chinese C, Math B, Math A give V3, V2, V1.
        Assert.Equal("V3/Chinese C/Chinese,V2/Math B/,V1/Math A/Math", await List(sorting: "Textbook.StandardYear desc"));
        Assert.Null((await Volumes.GetWithNavigationPropertiesAsync(db.VolumeIds[1]))!.Subject);
        // An unknown id gives null rather than throwing.
        Assert.Null(await Volumes.GetWithNavigationPropertiesAsync(-1));
        // PEP's V1 and V3 by name descending, cut to one, leave V3.
        Assert.Equal("V3", Names(await Volumes.GetPagedListWithNavigationPropertiesAsync(publishingHouseId: db.HouseIds[0], sorting: "Volume.Name desc", maxResultCount: 1), x => x.Volume.Name));
        Assert.Equal("V1", Names(await Volumes.GetPagedListWithNavigationPropertiesAsync(name: "V", subjectId: db.SubjectIds[0], publishingHouseId: db.HouseIds[0]), x => x.Volume.Name));
        // TextbookIds[2] is Chinese C, published by PEP, so its one volume V3 counts.
        Assert.Equal(1, await Volumes.GetPagedCountAsync(textbookId: db.TextbookIds[2], publishingHouseId: db.HouseIds[0]));
    }

    [Fact]
    public async Task Unit_filters_sorting_paging_and_publisher_pages()
    {
        async Task<string> List(string? text = null, int? volume = null, int? book = null, int? subject = null, string? sorting = null, int max = int.MaxValue, int skip = 0)
        {
            var list = await Units.GetListWithNavigationPropertiesAsync(text, volumeId: volume, textbookId: book, subjectId: subject, sorting: sorting, maxResultCount: max, skipCount: skip);
            Assert.Equal(max == int.MaxValue ? list.Count : 3, await Units.GetCountAsync(text, volumeId: volume, textbookId: book, subjectId: subject));
            return Names(list, x => x.Unit.Name);
        }

        Assert.Equal("U2,U1,U3", await List());
        // Only U1 has a title, "numbers", and its name is U1, so the text filter reaches the
        // title.
        Assert.Equal("U1", await List(text: "numb"));
        Assert.Equal("U2", await List(volume: db.VolumeIds[1]));
        Assert.Equal("U3", await List(book: db.TextbookIds[2]));
        Assert.Equal("U2,U1", await List(subject: db.SubjectIds[0]));
        // Grades 3, 2, 1 of V3, V2, V1 order the units U3, U2, U1.
        Assert.Equal("U3,U2,U1", await List(sorting: "Volume.GradeNo desc"));
        // Skipping one of U2, U1, U3 and taking two leaves U1, U3; the helper then expects the
        // unpaged count 3.
        Assert.Equal("U1,U3", await List(max: 2, skip: 1));
        // By name U1 would come first; the expected U2 is the first by Sort (1).
        Assert.Equal("U2", Names(await Units.GetListAsync(sorting: "Unit.Name", maxResultCount: 1), x => x.Name));
        // PEP's units are U1 (textbook stage 1) and U3 (stage 3), so stage descending puts U3
        // first.
        Assert.Equal("U3,U1", Names(await Units.GetPagedListWithNavigationPropertiesAsync(publishingHouseId: db.HouseIds[0], sorting: "Textbook.StageId desc"), x => x.Unit.Name));
        Assert.Equal(1, await Units.GetPagedCountAsync(volumeId: db.VolumeIds[0], publishingHouseId: db.HouseIds[0]));
    }

    [Fact]
    public async Task Delete_all_removes_the_rows_the_same_filter_counts()
    {
        // Each insert saves at once so the next row can reference the new Id.
        var book = await Books.InsertAsync(new Textbook { Name = "Tmp", ShortName = "T", SubjectId = db.SubjectIds[0], PublishingHouseId = db.HouseIds[0], Code = "tmp" }, autoSave: true);
        var volume = await Volumes.InsertAsync(new Volume { Name = "Tmp", TextbookId = book.Id }, autoSave: true);
        await Units.InsertAsync(new Unit { Name = "Tmp", VolumeId = volume.Id, TextbookId = book.Id, SubjectId = db.SubjectIds[0] }, autoSave: true);
        Assert.Equal(1, await Units.GetCountAsync(name: "Tmp"));

        // The deletes share one unit of work saved on CompleteAsync; units go first, then volumes,
        // then textbooks, so each row is removed before the rows it points to.
        using (var uow = Get<IUnitOfWorkManager>().Begin())
        {
            await Units.DeleteAllAsync(name: "Tmp");
            await Volumes.DeleteAllAsync(name: "Tmp");
            await Books.DeleteAllAsync(name: "Tmp");
            await uow.CompleteAsync();
        }

        Assert.Equal(0, await Units.GetCountAsync(name: "Tmp") + await Volumes.GetCountAsync(name: "Tmp") + await Books.GetCountAsync(name: "Tmp"));
        // The fixture's three units, three volumes and three textbooks remain (3 + 3 + 3 = 9), so
        // only the Tmp rows went and the counts other tests check are unchanged.
        Assert.Equal(9, await Units.GetCountAsync() + await Volumes.GetCountAsync() + await Books.GetCountAsync());
    }
}

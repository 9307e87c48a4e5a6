// Content publishing through TenantContentSynchronizer into a provisioned tenant database.
using Dapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using RenraTia.MultiTenancy;
using RenraTia.MultiTenancy.Provisioning;
using RenraTia.TextbookInfo;
using Xunit;

namespace RenraTia.EntityFrameworkCore.Tests;

// The host catalogue (houses 1-2, subjects 1-2, textbooks 1-3, volumes 1-2 and unit 1 of textbook 1)
// and one tenant whose "Default" connection string reaches its own migrated database.
public class ContentSyncDatabase : TestDatabase
{
    /// <summary>
    /// The tenant database takes the fixture's database name plus "_c"; DisposeAsync drops it by
    /// the same name.
    /// </summary>
    public string TenantDb => Name + "_c";

    public Guid TenantId { get; private set; }

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        // The tenant must exist with its connection string before the provisioner creates and
        // migrates its database, and migration must succeed before any sync test runs.
        TenantId = await ProvisioningTests.AddTenantAsync(this, TenantDb, connectionString: $"{Server};Database={TenantDb}");
        var provisioner = Services.GetRequiredService<ITenantDatabaseProvisioner>();
        await provisioner.EnsureDatabaseAsync(TenantId);
        Assert.True((await provisioner.MigrateAsync(TenantId)).Success);
        // Fixed ids let the tests name rows: Algebra (1) and Mechanics (3) are House A's, Geometry
        // (2) is House B's; volumes 1 and 2 and unit 1 belong to Algebra.
        await WithContextAsync(c =>
        {
            c.AddRange(
                new PublishingHouse { Id = 1, Name = "House A" }, new PublishingHouse { Id = 2, Name = "House B" },
                new Subject { Id = 1, Title = "Maths" }, new Subject { Id = 2, Title = "Physics" },
                new Textbook { Id = 1, Name = "Algebra", SubjectId = 1, PublishingHouseId = 1, Published = true },
                new Textbook { Id = 2, Name = "Geometry", SubjectId = 1, PublishingHouseId = 2, Published = true },
                new Textbook { Id = 3, Name = "Mechanics", SubjectId = 2, PublishingHouseId = 1, Published = true },
                new Volume { Id = 1, Name = "Book 1", TextbookId = 1, SubjectId = 1, Published = true },
                new Volume { Id = 2, Name = "Book 2", TextbookId = 1, SubjectId = 1, Published = true },
                new Unit { Id = 1, Name = "Numbers", VolumeId = 1, TextbookId = 1, SubjectId = 1, Published = true });
            return c.SaveChangesAsync();
        });
    }

    public override async Task DisposeAsync()
    {
        await base.DisposeAsync();
        // The tenant database is dropped on its own; FORCE ends connections still open to it, such
        // as pooled Npgsql connections the tests left.
        await ExecuteAsync(Server, $"DROP DATABASE IF EXISTS \"{TenantDb}\" WITH (FORCE)");
    }
}

public class ContentSyncTests(ContentSyncDatabase db) : IClassFixture<ContentSyncDatabase>
{
    private ITenantContentSynchronizer Sync => db.Services.GetRequiredService<ITenantContentSynchronizer>();

    private static string Ids(IEnumerable<int> ids) => string.Join(",", ids.Order());

    /// <summary>
    /// Reads the tenant database directly with Dapper, past the application, so tests see what the
    /// sync wrote.
    /// </summary>
    private async Task<List<T>> TenantAsync<T>(string sql)
    {
        await using var connection = new NpgsqlConnection($"{TestDatabase.Server};Database={db.TenantDb}");
        return (await connection.QueryAsync<T>(sql)).ToList();
    }

    // The ids of the houses, subjects, published textbooks, published volumes and published units.
    private async Task<string> TenantCatalogueAsync() => string.Join(";", await TenantAsync<string>(string.Join(" UNION ALL ",
        new[] { "\"AppPublishingHouses\"", "\"AppSubjects\"", "\"AppTextbooks\" WHERE \"Published\"", "\"AppVolumes\" WHERE \"Published\"", "\"AppUnits\" WHERE \"Published\"" }
            .Select((from, i) => $"(SELECT coalesce(string_agg(\"Id\"::text, ',' ORDER BY \"Id\"), ''), {i} FROM {from})")) + " ORDER BY 2"));

    /// <summary>
    /// The host's sync ledger for the tenant database as "textbookId:version" entries, ordered by
    /// textbook id.
    /// </summary>
    private Task<List<string>> LedgerAsync() => db.WithContextAsync(c => c.Set<ContentSyncState>()
        .Where(s => s.DatabaseName == db.TenantDb).OrderBy(s => s.TextbookId)
        .Select(s => s.TextbookId + ":" + s.ContentVersion).ToListAsync());

    [Fact]
    public async Task Publishes_the_full_catalogue_into_the_tenant_database_and_records_it_in_the_host()
    {
        var snapshot = await Sync.TakeSnapshotAsync(ContentPublishScopeType.Full, "");
        var result = await Sync.SyncAsync(db.TenantId, snapshot);

        Assert.True(result.Success, result.ErrorMessage);
        Assert.Equal((snapshot.ContentVersion, snapshot.Textbooks.Count, null), (result.ContentVersion, result.SyncedTextbookCount, result.ErrorStep));
        Assert.Equal(string.Join(";", Ids(snapshot.PublishingHouses.Select(h => h.Id)), Ids(snapshot.SubjectIds), Ids(snapshot.TextbookIds),
            Ids(snapshot.Volumes.Select(v => v.Id)), Ids(snapshot.Units.Select(u => u.Id))), await TenantCatalogueAsync());
        // Only entries with this snapshot's version are compared, as the shared fixture may hold
        // entries from other tests' syncs, such as textbook 3 at an older version.
        Assert.Equal(snapshot.TextbookIds.Select(id => $"{id}:{snapshot.ContentVersion}"), (await LedgerAsync()).Where(l => l.EndsWith(snapshot.ContentVersion)));
        // The host also records the version on the tenant's database row.
        Assert.Equal(snapshot.ContentVersion, await db.WithContextAsync(c => c.Set<TenantDatabase>()
            .Where(t => t.TenantId == db.TenantId).Select(t => t.LastContentVersion).SingleAsync()));
    }

    [Fact]
    public async Task Scopes_narrow_the_snapshot_and_later_syncs_update_and_unpublish_in_place()
    {
        // Formats a snapshot as textbooks/subjects/houses/volumes.
        static string Scope(ContentSnapshot s) => $"{Ids(s.TextbookIds)}/{Ids(s.SubjectIds)}/{Ids(s.PublishingHouses.Select(h => h.Id))}/{Ids(s.Volumes.Select(v => v.Id))}";
        // Subject 1 (Maths) covers Algebra and Geometry, hence houses 1 and 2 and Algebra's
        // volumes 1 and 2.
        Assert.Equal("1,2/1/1,2/1,2", Scope(await Sync.TakeSnapshotAsync(ContentPublishScopeType.Subject, "1")));
        // Mechanics has subject 2, house 1 and no volumes, so the last part is empty.
        Assert.Equal("3/2/1/", Scope(await Sync.TakeSnapshotAsync(ContentPublishScopeType.Textbook, "3")));

        var full = await Sync.TakeSnapshotAsync(ContentPublishScopeType.Full, "");
        // Unchanged data gives the same version twice; after the edit below it differs.
        Assert.Equal(full.ContentVersion, (await Sync.TakeSnapshotAsync(ContentPublishScopeType.Full, "")).ContentVersion);
        Assert.True((await Sync.SyncAsync(db.TenantId, full)).Success);
        // Parts are houses; subjects; published textbooks; published volumes; published units.
        Assert.Equal("1,2;1,2;1,2,3;1,2;1", await TenantCatalogueAsync());

        var before = await Sync.TakeSnapshotAsync(ContentPublishScopeType.Textbook, "1");
        await db.WithContextAsync(async c =>
        {
            (await c.Set<Textbook>().FindAsync(1))!.Name = "Renamed";
            c.Remove((await c.Set<Volume>().FindAsync(2))!);
            await c.SaveChangesAsync();
        });
        var one = await Sync.TakeSnapshotAsync(ContentPublishScopeType.Textbook, "1");
        Assert.NotEqual(before.ContentVersion, one.ContentVersion);
        Assert.True((await Sync.SyncAsync(db.TenantId, one)).Success);
        Assert.Equal(["Renamed"], await TenantAsync<string>("SELECT \"Name\" FROM \"AppTextbooks\" WHERE \"Id\" = 1"));
        // Volume 2, deleted in the host, no longer counts among the tenant's published volumes,
        // while the textbook-scoped sync leaves textbooks 2 and 3 as they were.
        Assert.Equal("1,2;1,2;1,2,3;1;1", await TenantCatalogueAsync());

        await db.WithContextAsync(async c =>
        {
            c.Remove((await c.Set<Textbook>().FindAsync(3))!);
            await c.SaveChangesAsync();
        });
        var last = await Sync.TakeSnapshotAsync(ContentPublishScopeType.Full, "");
        Assert.True((await Sync.SyncAsync(db.TenantId, last)).Success);
        Assert.Equal("1,2;1,2;1,2;1;1", await TenantCatalogueAsync());
        // One ledger entry per textbook: 1 and 2 carry the last version, while 3, absent from the
        // last snapshot, keeps the version of the first full sync.
        Assert.Equal([$"1:{last.ContentVersion}", $"2:{last.ContentVersion}", $"3:{full.ContentVersion}"], await LedgerAsync());
    }

    [Fact]
    public async Task Tenants_without_a_database_of_their_own_fail_at_the_connection_step_and_nothing_is_written()
    {
        var snapshot = await Sync.TakeSnapshotAsync(ContentPublishScopeType.Full, "");
        // An id that no tenant has fails at the Connection step.
        var unknown = await Sync.SyncAsync(Guid.NewGuid(), snapshot);
        Assert.Equal((false, "Connection"), (unknown.Success, unknown.ErrorStep));

        var name = db.Name + "_w";
        // This tenant is added without the connection string argument, and its sync fails at the
        // same step.
        var unbound = await ProvisioningTests.AddTenantAsync(db, name);
        var wrong = await Sync.SyncAsync(unbound, snapshot);
        Assert.Equal((false, "Connection"), (wrong.Success, wrong.ErrorStep));
        // No ledger row is written under the name given to that tenant.
        Assert.False(await db.WithContextAsync(c => c.Set<ContentSyncState>().AnyAsync(s => s.DatabaseName == name)));
        // SingleAsync requires the tenant's database row to exist; its LastContentVersion stays
        // null.
        Assert.Null(await db.WithContextAsync(c => c.Set<TenantDatabase>().Where(t => t.TenantId == unbound).Select(t => t.LastContentVersion).SingleAsync()));
    }
}

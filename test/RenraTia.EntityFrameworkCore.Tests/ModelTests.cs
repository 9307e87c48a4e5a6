// The model: each entity group stored and read back, the tenant and soft-delete filters, the
// education switch and the tenant's Code column. Alone in its collection, as it flips the switch.
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using RenraTia.AppFileDescriptors;
using RenraTia.BasicConfiguration;
using RenraTia.Education;
using RenraTia.Localization;
using RenraTia.MultiTenancy;
using RenraTia.Platform;
using RenraTia.Platform.Messaging;
using RenraTia.Platform.Numbering;
using RenraTia.Platform.OpenApi;
using RenraTia.Platform.Reporting;
using RenraTia.Platform.Saas;
using RenraTia.Reviews;
using RenraTia.Sessions;
using RenraTia.TextbookInfo;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using Volo.Abp.PermissionManagement;
using Volo.Abp.TenantManagement;
using Xunit;

namespace RenraTia.EntityFrameworkCore.Tests;

/// <summary>
/// DisableParallelization keeps this collection from running alongside any other collection, not
/// only alongside other classes in it.
/// </summary>
[CollectionDefinition(nameof(ModelTests), DisableParallelization = true)]
public class ModelCollection;

[Collection(nameof(ModelTests))]
public class ModelTests(TestDatabase db) : IClassFixture<TestDatabase>
{
    /// <summary>
    /// A whole-second UTC time survives PostgreSQL's microsecond timestamp precision unchanged, so
    /// stamping it on every creation time lets saved and reloaded rows compare equal.
    /// </summary>
    private static readonly DateTime Time = new(2025, 3, 7, 10, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Adds the rows with the children reachable from them, overrides the creation time of every
    /// tracked entry that has one, then saves in the same call.
    /// </summary>
    private Task SaveAsync(params object[] rows) => db.WithContextAsync(c =>
    {
        c.AddRange(rows);
        foreach (var entry in c.ChangeTracker.Entries<IHasCreationTime>())
        {
            entry.Entity.CreationTime = Time;
        }
        return c.SaveChangesAsync();
    });

    private async Task RoundTripAsync(params object[] rows)
    {
        await SaveAsync(rows);
        await db.WithContextAsync(async c =>
        {
            foreach (var row in rows)
            {
                // Each row must expose a public Id property; the row is looked up by its runtime
                // type and that key, and compared member by member with the original.
                Assert.Equivalent(row, await c.FindAsync(row.GetType(), row.GetType().GetProperty("Id")!.GetValue(row)));
            }
        });
    }

    [Fact]
    public async Task Catalogue_round_trips_its_foreign_keys_hold_and_one_live_grant_per_textbook()
    {
        Subject subject = new() { Title = "Maths", Code = "MA" }, spare = new() { Title = "Spare", Code = "SP" };
        var house = new PublishingHouse { Name = "House", Code = "H", Sort = 2 };
        await RoundTripAsync(subject, spare, house);
        // Ids assigned by the earlier saves link the chain: subject and house, then textbook,
        // volume and unit.
        var textbook = new Textbook { Name = "Maths 1", ShortName = "M1", Code = "M1", SubjectId = subject.Id, PublishingHouseId = house.Id, StageId = 3 };
        await RoundTripAsync(textbook);
        // The volume points at the spare subject, so deleting spare later can be checked
        // separately from the textbook's subject.
        var volume = new Volume { Name = "Vol 1", ShortName = "V1", TextbookId = textbook.Id, SubjectId = spare.Id, VolumeNo = 1 };
        await RoundTripAsync(volume);
        await RoundTripAsync(new Unit { Name = "Unit 1", ShortName = "U1", VolumeId = volume.Id, TextbookId = textbook.Id, SubjectId = subject.Id, UnitNo = 1 });

        // Subject -1 matches no row, so the foreign key rejects the insert.
        await Assert.ThrowsAsync<DbUpdateException>(() => SaveAsync(new Textbook { Name = "X", ShortName = "X", Code = "X", SubjectId = -1, PublishingHouseId = house.Id }));
        // The bulk delete goes straight to the database, where the textbook's reference blocks it
        // and a PostgresException surfaces.
        await Assert.ThrowsAsync<PostgresException>(() => db.WithContextAsync(c => c.Subjects.Where(s => s.Id == subject.Id).ExecuteDeleteAsync()));
        // The spare subject is referenced only by the volume; deleting it succeeds and clears the
        // volume's SubjectId.
        await db.WithContextAsync(c => c.Subjects.Where(s => s.Id == spare.Id).ExecuteDeleteAsync());
        Assert.Null((await db.WithContextAsync(c => c.Volumes.SingleAsync(v => v.Id == volume.Id))).SubjectId);

        var tenantId = Guid.NewGuid();
        var grant = new TenantTextbookGrant { TenantId = tenantId, TextbookId = textbook.Id };
        await SaveAsync(grant);
        // A second live grant for the same tenant and textbook is rejected.
        await Assert.ThrowsAsync<DbUpdateException>(() => SaveAsync(new TenantTextbookGrant { TenantId = tenantId, TextbookId = textbook.Id }));
        // Removing the grant soft-deletes it, and a new grant then saves, so the uniqueness covers
        // only rows that are not deleted; the query shows one deleted row and one live row.
        await db.WithContextAsync(c => { c.Remove(grant); return c.SaveChangesAsync(); });
        await SaveAsync(new TenantTextbookGrant { TenantId = tenantId, TextbookId = textbook.Id });
        Assert.Equal([true, false], await db.WithContextAsync(c => c.TenantTextbookGrants.IgnoreQueryFilters()
            .Where(g => g.TenantId == tenantId).OrderByDescending(g => g.IsDeleted).Select(g => g.IsDeleted).ToListAsync()));
    }

    [Fact]
    public async Task Dictionaries_round_trip_with_their_entries_and_a_type_takes_its_entries_when_deleted()
    {
        var type = new SysDictType { dictName = "Gender", dictType = "sys_gender", status = "0", type = "1", Code = "gender", Type = 1 };
        await SaveAsync(type);
        // The entry is saved in a second call after its type has been given an Id.
        type.Children.Add(new SysDictData { SysDictTypeId = type.Id, DictTypeCode = type.Id, dictType = "sys_gender", dictLabel = "Male", dictValue = "1", isDefault = "Y", status = "0", Sort = 1, Info = "m" });
        await db.WithContextAsync(c => { c.AddRange(type.Children); return c.SaveChangesAsync(); });
        Assert.Equivalent(type, await db.WithContextAsync(c => c.SysDictTypes.Include(t => t.Children).SingleAsync(t => t.Id == type.Id)));

        // Deleting the type in bulk at the database also removes its entries, so the delete
        // cascades.
        await db.WithContextAsync(c => c.SysDictTypes.Where(t => t.Id == type.Id).ExecuteDeleteAsync());
        Assert.False(await db.WithContextAsync(c => c.SysDictDatas.AnyAsync(d => d.SysDictTypeId == type.Id)));
    }

    [Fact]
    public Task File_descriptors_round_trip() => RoundTripAsync(new AppFileDescriptor
    {
        Name = "a.pdf", MimeType = "application/pdf", ContainerName = "docs", FileName = "a.pdf", Size = 1234, Blake3Hash = "b3", EntityType = "Textbook", EntityId = "7",
    });

    [Fact]
    public Task Platform_and_saas_rows_round_trip() => RoundTripAsync(
        new SysNotice { TargetKey = "class:1", TargetType = 2 },
        new ScheduledJob { LastRunFailed = true, MaxRetryCount = 3 },
        new MessageLog { Status = 2, NextRetryTime = Time },
        new ReportSubscription { IsEnabled = true, NextRunTime = Time },
        new NumberSequence { BizCode = "ORD", Period = "202503", CurrentValue = 9 },
        new TenantSubscription { EndTime = Time, LastReminderDays = 7 }, new InvoiceRequest { SourceFileId = Guid.NewGuid() });

    [Fact]
    public async Task A_review_ticket_round_trips_with_its_steps_and_actions()
    {
        var ticket = new ReviewTicket { TicketNo = "RT-1", BizType = "Leave", BizKey = "42", Title = "Leave", Status = 1, CurrentStep = 2 };
        ticket.Steps.Add(new ReviewStep { Step = 1, ApproverName = "A" });
        ticket.Steps.Add(new ReviewStep { Step = 2, ApproverUserId = Guid.NewGuid() });
        ticket.Actions.Add(new ReviewAction { OperatorName = "A", Remark = "ok" });
        // Steps and actions are added through the ticket's collections and saved with it in one
        // call.
        await SaveAsync(ticket);
        Assert.Equivalent(ticket, await db.WithContextAsync(c => c.ReviewTickets.Include(t => t.Steps).Include(t => t.Actions).SingleAsync(t => t.Id == ticket.Id)));
    }

    [Fact]
    public Task Localization_rows_round_trip() => RoundTripAsync(
        new AppLanguage { CultureName = "zh-CN", DisplayName = "中文", IsEnabled = true },
        new AppLocalizationText { ResourceName = "Default", CultureName = "zh-CN", Name = "Welcome", Value = "欢迎" });

    [Fact]
    public Task Open_api_rows_round_trip() => RoundTripAsync(
        new ApiClient { Name = "ERP", KeyId = "k1", SecretHash = "h", Scopes = "read" },
        new ApiCallLog { KeyId = "k1", Method = "GET", Path = "/api/x" });

    [Fact]
    public async Task Tenancy_rows_round_trip_and_publish_id_lists_are_jsonb_edited_in_place()
    {
        var record = new ContentPublishRecord { ContentVersion = "v1", BatchNo = "B1", PublishedAt = Time, StartedAt = Time, AffectedTextbookIds = [3, 5], AffectedSubjectIds = [1] };
        await RoundTripAsync(record,
            new TenantDomain { Host = "a.example.com", Entry = "portal" },
            new TenantDatabase { TenantId = Guid.NewGuid(), Server = "db1", Port = 5432, DatabaseName = "t_a", UserName = "u" },
            new TenantContentPublishResult { RecordId = record.Id, PublishRecordId = record.Id, TenantNameSnapshot = "A", Status = 1 },
            new ContentSyncState { DatabaseName = "t_a", TextbookId = 3, ContentVersion = "v1", SyncedAt = Time, SourceTable = "AppTextbooks", SourceId = "3" },
            new PortalLoginSession { Portal = "admin", Result = "ok", LoginTime = Time },
            new TenantProfile { CustomerCode = "C1", DatabaseSchema = "s1", QueryDateLocal = new DateOnly(2025, 3, 7), IsolationMode = 1 },
            new TenantOperationAuditLog { Action = "Create", TargetKey = "t", Result = "ok" });

        // ->> returns a zero-based jsonb array element as text: textbook index 1 is 5 and subject
        // index 0 is 1, so the lists are stored as jsonb arrays.
        Assert.Equal("5,1", await db.WithContextAsync(c => c.Database.SqlQueryRaw<string>(
            "SELECT concat(\"AffectedTextbookIds\" ->> 1, ',', \"AffectedSubjectIds\" ->> 0) AS \"Value\" FROM \"AppContentPublishRecords\"").SingleAsync()));
        await db.WithContextAsync(async c =>
        {
            var stored = await c.ContentPublishRecords.SingleAsync();
            // Elements are changed in place without assigning a new list, and the reload shows
            // that SaveChangesAsync still wrote them: [7, 5] and [9].
            stored.AffectedTextbookIds[0] = 7;
            stored.AffectedSubjectIds[0] = 9;
            await c.SaveChangesAsync();
        });
        var edited = await db.WithContextAsync(c => c.ContentPublishRecords.SingleAsync());
        Assert.Equal([7, 5], edited.AffectedTextbookIds);
        Assert.Equal([9], edited.AffectedSubjectIds);
    }

    [Fact]
    public Task Education_rows_round_trip() => RoundTripAsync(
        new Student { DepartmentId = Guid.NewGuid() }, new Guardian { BindCode = "123456", UserId = Guid.NewGuid() },
        new Course(), new Term(), new CourseClass { TermId = Guid.NewGuid() }, new ClassEnrollment { OrderId = Guid.NewGuid() },
        new Lesson { IsMakeup = true }, new EducationHoliday { Date = new DateOnly(2025, 10, 1) },
        new StudentLeave { CurrentStepIndex = 1, TotalSteps = 2 }, new EnrollmentOrder());

    [Fact]
    public async Task A_tenant_sees_its_own_rows_the_host_its_own_and_soft_deleted_rows_are_hidden()
    {
        var currentTenant = db.Services.GetRequiredService<ICurrentTenant>();
        var tenantId = Guid.NewGuid();
        var grant = new TenantTextbookGrant { TextbookId = 1 };
        // Rows added while the tenant is switched get that tenant's id without it being set, as
        // the grant's TenantId check below shows.
        using (currentTenant.Change(tenantId))
        {
            await SaveAsync(new TenantDomain { Host = "tenant.example.org" }, grant, new PermissionGrant { Name = "tenant.example.org", ProviderName = "R", ProviderKey = "admin" });
        }
        await SaveAsync(new TenantDomain { Host = "host.example.org" }, new PermissionGrant { Name = "host.example.org", ProviderName = "R", ProviderKey = "admin" });

        // Both queries keep only rows ending in .example.org, so rows written by other tests do
        // not count.
        Task<List<string>> HostsAsync() => db.WithContextAsync(c => c.TenantDomains.Where(d => d.Host.EndsWith(".example.org")).Select(d => d.Host).ToListAsync());
        Task<List<string>> GrantsAsync() => db.WithContextAsync(c => c.Set<PermissionGrant>().Where(g => g.Name.EndsWith(".example.org")).Select(g => g.Name).ToListAsync());
        // With no current tenant the filters show only host rows, for the application's
        // TenantDomain and the framework's PermissionGrant alike.
        Assert.Equal(["host.example.org"], await HostsAsync());
        Assert.Equal(["host.example.org"], await GrantsAsync());
        using (currentTenant.Change(tenantId))
        {
            Assert.Equal(["tenant.example.org"], await HostsAsync());
            Assert.Equal(["tenant.example.org"], await GrantsAsync());
            Assert.Equal(tenantId, (await db.WithContextAsync(c => c.TenantTextbookGrants.SingleAsync(g => g.Id == grant.Id))).TenantId);
            // Removal is a soft delete: the row disappears from filtered queries, but
            // IgnoreQueryFilters still finds it with IsDeleted set.
            await db.WithContextAsync(c => { c.Remove(grant); return c.SaveChangesAsync(); });
            Assert.False(await db.WithContextAsync(c => c.TenantTextbookGrants.AnyAsync(g => g.Id == grant.Id)));
            Assert.True((await db.WithContextAsync(c => c.TenantTextbookGrants.IgnoreQueryFilters().SingleAsync(g => g.Id == grant.Id))).IsDeleted);
        }
    }

    [Fact]
    public async Task Education_switched_off_builds_a_model_of_its_own_without_the_education_types()
    {
        // The options are built directly, so each context below is constructed by hand, and its
        // model follows the switch as it stands at construction.
        var options = new DbContextOptionsBuilder<RenraTiaDbContext>().UseNpgsql(db.ConnectionString).Options;
        Microsoft.EntityFrameworkCore.Metadata.IModel off;
        // The switch is static, so it is restored in finally even when an assertion fails.
        RenraTiaEducationFeature.Enabled = false;
        try
        {
            await using var context = new RenraTiaDbContext(options);
            off = context.Model;
            Assert.DoesNotContain(off.GetEntityTypes(), t => t.ClrType.Namespace == typeof(Student).Namespace);
            // The Students set still exists on the context but has no entity type in this model,
            // so querying it throws.
            await Assert.ThrowsAsync<InvalidOperationException>(() => context.Students.ToListAsync());
        }
        finally
        {
            RenraTiaEducationFeature.Enabled = true;
        }

        await using var on = new RenraTiaDbContext(options);
        // With the switch back on, a different model instance is built instead of the switched-off
        // one being reused; it holds 22 education entity types, and Students can be queried.
        Assert.NotSame(off, on.Model);
        Assert.Equal(22, on.Model.GetEntityTypes().Count(t => t.ClrType.Namespace == typeof(Student).Namespace));
        await on.Students.CountAsync();
    }

    [Fact]
    public async Task A_tenant_code_extra_property_is_saved_in_the_16_character_Code_column_and_read_back()
    {
        var tenant = new Tenant { Name = "coded" };
        // The code is set only through ExtraProperties, with no separate property on the tenant.
        tenant.ExtraProperties["Code"] = "T001";
        await SaveAsync(tenant);
        // Reads the Code column directly with raw SQL, bypassing the entity mapping.
        Task<string> CodeAsync() => db.WithContextAsync(c => c.Database.SqlQuery<string>($"SELECT \"Code\" AS \"Value\" FROM \"AbpTenants\" WHERE \"Id\" = {tenant.Id}").SingleAsync());
        Assert.Equal(16, await db.WithContextAsync(c => c.Database.SqlQuery<int>(
            $"SELECT character_maximum_length AS \"Value\" FROM information_schema.columns WHERE table_name = 'AbpTenants' AND column_name = 'Code'").SingleAsync()));
        Assert.Equal("T001", await CodeAsync());

        await db.WithContextAsync(async c =>
        {
            var stored = await c.Tenants.SingleAsync(t => t.Id == tenant.Id);
            Assert.Equal("T001", stored.ExtraProperties["Code"]);
            // Changing the extra property on a tracked tenant updates the column when saved.
            stored.ExtraProperties["Code"] = "T002";
            await c.SaveChangesAsync();
        });
        Assert.Equal("T002", await CodeAsync());
    }
}

/*
 * Configures the Entity Framework Core model for the review workflow and tenancy entities through
 * two private helpers on the partial context. Each helper uses a ModelBuilder to set table names,
 * column lengths, required flags, indexes and relationships. ConfigureReviewMappings ties steps
 * and actions to a ticket through a required TicketId foreign key. ConfigureTenancyMappings covers
 * tenant domains, databases, profiles, content publishing and sync records, login sessions and
 * audit logs. The helpers share no state and do not call each other, so their order is free, but
 * they only take effect if called on the builder while the model is being created.
 */
using Microsoft.EntityFrameworkCore;
using RenraTia.MultiTenancy;
using RenraTia.Reviews;
using RenraTia.Sessions;
using Volo.Abp.BackgroundJobs.EntityFrameworkCore;
using Volo.Abp.BlobStoring.Database.EntityFrameworkCore;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Identity.EntityFrameworkCore;
using Volo.Abp.OpenIddict.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore.Modeling;
using Volo.Abp.EntityFrameworkCore.PostgreSql;
using Volo.Abp.PermissionManagement.EntityFrameworkCore;
using Volo.Abp.SettingManagement.EntityFrameworkCore;
using Volo.Abp.TenantManagement;
using Volo.Abp.TenantManagement.EntityFrameworkCore;

namespace RenraTia.EntityFrameworkCore;

public partial class RenraTiaDbContext : AbpDbContext<RenraTiaDbContext>, ITenantManagementDbContext, IIdentityDbContext
{
    private void ConfigureReviewMappings(ModelBuilder builder)
    {
        builder.Entity<ReviewTicket>(b =>
        {
            b.ToTable("AppReviewTickets");
            // ConfigureByConvention applies ABP's standard mapping for the entity's base
            // properties, such as auditing and extra properties; the explicit property and index
            // settings that follow add to it.
            b.ConfigureByConvention();

            // The 32-character cap pairs with the unique index below, so an insert with a
            // duplicate or overlong ticket number fails at the database.
            b.Property(x => x.TicketNo).IsRequired().HasMaxLength(32);
            b.Property(x => x.BizType).IsRequired().HasMaxLength(64);
            b.Property(x => x.BizKey).IsRequired().HasMaxLength(64);
            b.Property(x => x.Title).IsRequired().HasMaxLength(128);
            b.Property(x => x.Summary).HasMaxLength(1024);
            b.Property(x => x.SubmitterName).HasMaxLength(64);

            // TenantId is not part of this unique index, so a ticket number can exist only once
            // across all tenants, not once per tenant.
            b.HasIndex(x => x.TicketNo).IsUnique();
            // Status leads this composite index, so it serves filters on Status alone or on Status
            // with CurrentStep, but not on CurrentStep by itself.
            b.HasIndex(x => new { x.Status, x.CurrentStep });
            b.HasIndex(x => new { x.BizType, x.BizKey, x.Status });
            // Supports per-tenant listings filtered by status and ordered or ranged by creation
            // time.
            b.HasIndex(x => new { x.TenantId, x.Status, x.CreationTime });

            // WithOne() is called without a navigation, so steps and actions hold only the
            // TicketId column, and IsRequired makes it non-nullable: a step or action cannot be
            // saved without a ticket.
            b.HasMany(x => x.Steps).WithOne().HasForeignKey(x => x.TicketId).IsRequired();
            b.HasMany(x => x.Actions).WithOne().HasForeignKey(x => x.TicketId).IsRequired();
        });

        builder.Entity<ReviewStep>(b =>
        {
            b.ToTable("AppReviewSteps");
            b.ConfigureByConvention();

            b.Property(x => x.ApproverName).HasMaxLength(64);

            // Unique pair: a ticket can have only one row per step number, so saving a second step
            // 1 for the same ticket fails.
            b.HasIndex(x => new { x.TicketId, x.Step }).IsUnique();
            // Lets a lookup by approver, optionally narrowed by step number, use an index.
            b.HasIndex(x => new { x.ApproverUserId, x.Step });
        });

        builder.Entity<ReviewAction>(b =>
        {
            b.ToTable("AppReviewActions");
            b.ConfigureByConvention();

            b.Property(x => x.OperatorName).IsRequired().HasMaxLength(64);
            b.Property(x => x.Remark).HasMaxLength(512);

            // Reads a ticket's actions in creation order without a separate sort over the table.
            b.HasIndex(x => new { x.TicketId, x.CreationTime });
        });
    }

    private void ConfigureTenancyMappings(ModelBuilder builder)
    {
        builder.Entity<TenantDomain>(b =>
        {
            b.ToTable("AppTenantDomains");
            b.ConfigureByConvention();

            // 253 is the maximum length of a DNS host name, and the redirect target uses the same
            // limit.
            b.Property(x => x.Host).IsRequired().HasMaxLength(253);
            b.Property(x => x.RedirectToHost).HasMaxLength(253);

            // Each host can belong to only one domain row, so a host resolves to at most one
            // tenant.
            b.HasIndex(x => x.Host).IsUnique();
            b.HasIndex(x => new { x.TenantId, x.Entry });
        });

        builder.Entity<TenantDatabase>(b =>
        {
            b.ToTable("AppTenantDatabases");
            b.ConfigureByConvention();

            b.Property(x => x.Server).IsRequired().HasMaxLength(253);
            // 63 matches PostgreSQL's default identifier length limit, so longer database names
            // are rejected here and not silently truncated by the server.
            b.Property(x => x.DatabaseName).IsRequired().HasMaxLength(63);
            b.Property(x => x.UserName).IsRequired().HasMaxLength(128);
            b.Property(x => x.EncryptedPassword).HasMaxLength(512);
            b.Property(x => x.ServerGroup).HasMaxLength(64);
            b.Property(x => x.LastError).HasMaxLength(1024);
            b.Property(x => x.LastContentVersion).HasMaxLength(32);
            b.Property(x => x.LastHealthMessage).HasMaxLength(256);

            // A tenant has at most one database record, and the unique (Server, DatabaseName) pair
            // stops two tenants from pointing at the same database.
            b.HasIndex(x => x.TenantId).IsUnique();
            b.HasIndex(x => new { x.Server, x.DatabaseName }).IsUnique();
        });

        builder.Entity<ContentPublishRecord>(b =>
        {
            b.ToTable("AppContentPublishRecords");
            b.ConfigureByConvention();

            b.Property(x => x.ContentVersion).IsRequired().HasMaxLength(32);
            b.Property(x => x.Description).HasMaxLength(512);
            b.Property(x => x.Operator).HasMaxLength(128);

            b.HasIndex(x => x.PublishedAt);
            // Each content version string can be published only once.
            b.HasIndex(x => x.ContentVersion).IsUnique();
        });

        builder.Entity<TenantContentPublishResult>(b =>
        {
            b.ToTable("AppTenantContentPublishResults");
            b.ConfigureByConvention();

            b.Property(x => x.TenantNameSnapshot).IsRequired().HasMaxLength(256);
            b.Property(x => x.ErrorStep).HasMaxLength(64);
            b.Property(x => x.ErrorMessage).HasMaxLength(1024);
            b.Property(x => x.ContentVersion).HasMaxLength(32);

            // Supports counting or listing a publish record's per-tenant results by status.
            b.HasIndex(x => new { x.RecordId, x.Status });
            b.HasIndex(x => new { x.TenantId, x.CreationTime });
        });

        builder.Entity<ContentSyncState>(b =>
        {
            b.ToTable("AppContentSyncStates");
            b.ConfigureByConvention();

            b.Property(x => x.DatabaseName).IsRequired().HasMaxLength(79);
            b.Property(x => x.ContentVersion).IsRequired().HasMaxLength(32);

            // Keeps exactly one sync state per database and textbook, so the sync status for that
            // pair is updated in place instead of duplicated.
            b.HasIndex(x => new { x.DatabaseName, x.TextbookId }).IsUnique();
        });

        builder.Entity<PortalLoginSession>(b =>
        {
            b.ToTable("AppPortalLoginSessions");
            b.ConfigureByConvention();

            // Portal and Result are required and capped at 16 characters, so values longer than
            // that are rejected on save.
            b.Property(x => x.Portal).IsRequired().HasMaxLength(16);
            b.Property(x => x.Result).IsRequired().HasMaxLength(16);
            b.Property(x => x.UserName).HasMaxLength(256);
            b.Property(x => x.CloseReason).HasMaxLength(16);
            b.Property(x => x.ClientIpAddress).HasMaxLength(64);
            b.Property(x => x.BrowserInfo).HasMaxLength(512);
            b.Property(x => x.FailReason).HasMaxLength(256);

            // Separate indexes on login and logout time allow range queries on either timestamp
            // alone.
            b.HasIndex(x => x.LoginTime);
            b.HasIndex(x => x.LogoutTime);
            b.HasIndex(x => new { x.TenantId, x.UserId });
        });

        builder.Entity<TenantProfile>(b =>
        {
            b.ToTable("AppTenantProfiles");
            b.ConfigureByConvention();

            b.Property(x => x.BrandName).HasMaxLength(128);
            b.Property(x => x.BrandDisplayName).HasMaxLength(128);
            b.Property(x => x.SalesOwner).HasMaxLength(512);
            b.Property(x => x.ThemeTokens).HasMaxLength(4096);
            b.Property(x => x.MaintenanceMessage).HasMaxLength(512);
            b.Property(x => x.Source).HasMaxLength(32);

            // One profile per tenant.
            b.HasIndex(x => x.TenantId).IsUnique();
            b.HasIndex(x => new { x.IsolationMode, x.DomainMode });
        });

        builder.Entity<TenantOperationAuditLog>(b =>
        {
            b.ToTable("AppTenantOperationAuditLogs");
            b.ConfigureByConvention();

            b.Property(x => x.Action).IsRequired().HasMaxLength(64);
            b.Property(x => x.TargetKey).IsRequired().HasMaxLength(128);
            b.Property(x => x.OldValue).HasMaxLength(512);
            b.Property(x => x.NewValue).HasMaxLength(512);
            b.Property(x => x.OperatorName).HasMaxLength(128);
            b.Property(x => x.IpAddress).HasMaxLength(64);
            b.Property(x => x.Result).IsRequired().HasMaxLength(32);
            b.Property(x => x.ErrorMessage).HasMaxLength(1024);

            // Serves a tenant's audit trail in time order, and the Action index below serves
            // filtering by action type across tenants.
            b.HasIndex(x => new { x.TenantId, x.CreationTime });
            b.HasIndex(x => x.Action);
        });
    }
}

/*
 * Builds one Entity Framework Core model for PostgreSQL that holds ABP's infrastructure modules
 * (permissions, settings, background jobs, audit logs, features, identity, OpenIddict, tenants,
 * blobs) together with the application's own entities. The ReplaceDbContext attributes make ABP's
 * identity and tenant-management repositories use this context, so their tables share its
 * "Default" connection with the application's tables. OnModelCreating lets the base class and each
 * ABP module configure their entities, then tightens some permission indexes. It then either drops
 * or maps the education entities depending on RenraTiaEducationFeature.Enabled. OnConfiguring
 * swaps in a custom model cache key factory, which controls when Entity Framework Core reuses a
 * model it has already built.
 */
using RenraTia.Security;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Infrastructure;
using RenraTia.AppFileDescriptors;
using RenraTia.BasicConfiguration;
using RenraTia.Education;
using RenraTia.MultiTenancy;
using RenraTia.Platform.Ai;
using RenraTia.Platform.OpenApi;
using RenraTia.Platform.Reporting;
using RenraTia.Sessions;
using RenraTia.Platform.Exporting;
using RenraTia.Platform.Logging;
using RenraTia.Platform.Monitoring;
using RenraTia.Platform.Importing;
using RenraTia.Platform.Messaging;
using RenraTia.Platform.Numbering;
using RenraTia.Platform.SavedViews;
using RenraTia.Platform.Saas;
using RenraTia.Localization;
using RenraTia.Platform;
using RenraTia.TextbookInfo;
using RenraTia.Reviews;
using Volo.Abp.EntityFrameworkCore.Modeling;
using Volo.Abp.AuditLogging.EntityFrameworkCore;
using Volo.Abp.BackgroundJobs.EntityFrameworkCore;
using Volo.Abp.BlobStoring.Database.EntityFrameworkCore;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Identity;
using Volo.Abp.Identity.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Npgsql.EntityFrameworkCore.PostgreSQL;
using Volo.Abp.FeatureManagement.EntityFrameworkCore;
using Volo.Abp.PermissionManagement;
using Volo.Abp.PermissionManagement.EntityFrameworkCore;
using Volo.Abp.SettingManagement.EntityFrameworkCore;
using Volo.Abp.OpenIddict.EntityFrameworkCore;
using Volo.Abp.TenantManagement;
using Volo.Abp.TenantManagement.EntityFrameworkCore;
using Volo.Abp.Data;

namespace RenraTia.EntityFrameworkCore;

[ReplaceDbContext(typeof(IIdentityDbContext))]
[ReplaceDbContext(typeof(ITenantManagementDbContext))]
[ConnectionStringName("Default")]
public partial class RenraTiaDbContext : AbpDbContext<RenraTiaDbContext>, ITenantManagementDbContext, IIdentityDbContext
{
    /// <summary>
    /// Users through Sessions are the sets IIdentityDbContext requires, so the ABP identity
    /// module's repositories read and write them through this context.
    /// </summary>
    public DbSet<IdentityUser> Users { get; set; }
    public DbSet<IdentityRole> Roles { get; set; }
    public DbSet<IdentityClaimType> ClaimTypes { get; set; }
    public DbSet<OrganizationUnit> OrganizationUnits { get; set; }
    public DbSet<IdentitySecurityLog> SecurityLogs { get; set; }
    public DbSet<IdentityLinkUser> LinkUsers { get; set; }
    public DbSet<IdentityUserDelegation> UserDelegations { get; set; }
    public DbSet<IdentitySession> Sessions { get; set; }
    /// <summary>
    /// Tenants and TenantConnectionStrings satisfy ITenantManagementDbContext in the same way as
    /// the identity sets above.
    /// </summary>
    public DbSet<Tenant> Tenants { get; set; }
    public DbSet<TenantConnectionString> TenantConnectionStrings { get; set; }
    /// <summary>
    /// The catalogue, platform and review sets from here to FieldSecurityRules are always part of
    /// the model, because their mapping helpers run unconditionally in OnModelCreating.
    /// </summary>
    public DbSet<Subject> Subjects { get; set; }
    public DbSet<PublishingHouse> PublishingHouses { get; set; }
    public DbSet<Textbook> Textbooks { get; set; }
    public DbSet<Volume> Volumes { get; set; }
    public DbSet<Unit> Units { get; set; }
    public DbSet<TenantTextbookGrant> TenantTextbookGrants { get; set; }
    public DbSet<SysDictType> SysDictTypes { get; set; }
    public DbSet<SysDictData> SysDictDatas { get; set; }
    public DbSet<AppFileDescriptor> AppFileDescriptors { get; set; }
    public DbSet<Position> Positions { get; set; }
    public DbSet<SysNotice> SysNotices { get; set; }
    public DbSet<SysNoticeRead> SysNoticeReads { get; set; }
    public DbSet<AppLogEntry> AppLogEntries { get; set; }
    public DbSet<ImportSession> ImportSessions { get; set; }
    public DbSet<ImportSessionRow> ImportSessionRows { get; set; }
    public DbSet<UserDataScope> UserDataScopes { get; set; }
    public DbSet<ScheduledJob> ScheduledJobs { get; set; }
    public DbSet<ScheduledJobRun> ScheduledJobRuns { get; set; }
    public DbSet<AiInvocation> AiInvocations { get; set; }
    public DbSet<ReportSubscription> ReportSubscriptions { get; set; }
    public DbSet<MetricSample> MetricSamples { get; set; }
    public DbSet<MetricAlertRule> MetricAlertRules { get; set; }
    public DbSet<MessageTemplate> MessageTemplates { get; set; }
    public DbSet<MessageLog> MessageLogs { get; set; }
    public DbSet<TenantEdition> TenantEditions { get; set; }
    public DbSet<NumberSequence> NumberSequences { get; set; }
    public DbSet<TenantSubscription> TenantSubscriptions { get; set; }
    public DbSet<TenantSubscriptionOrder> TenantSubscriptionOrders { get; set; }
    public DbSet<BillingStatement> BillingStatements { get; set; }
    public DbSet<InvoiceRequest> InvoiceRequests { get; set; }
    public DbSet<ReviewTicket> ReviewTickets { get; set; }
    public DbSet<SavedView> SavedViews { get; set; }
    public DbSet<FieldSecurityRule> FieldSecurityRules { get; set; }
    /// <summary>
    /// Student through EnrollmentDailyClosing stay declared even when the education feature is off.
    /// In that case OnModelCreating ignores their types, so any query or save through these sets
    /// fails because the type is not in the model.
    /// </summary>
    public DbSet<Student> Students { get; set; }
    public DbSet<Guardian> Guardians { get; set; }
    public DbSet<Course> Courses { get; set; }
    public DbSet<CourseClass> CourseClasses { get; set; }
    public DbSet<ClassEnrollment> ClassEnrollments { get; set; }
    public DbSet<Term> Terms { get; set; }
    public DbSet<ScheduleRule> ScheduleRules { get; set; }
    public DbSet<Lesson> Lessons { get; set; }
    public DbSet<EducationHoliday> EducationHolidays { get; set; }
    public DbSet<AttendanceRecord> AttendanceRecords { get; set; }
    public DbSet<ConsumptionLog> ConsumptionLogs { get; set; }
    public DbSet<LessonReview> LessonReviews { get; set; }
    public DbSet<StudentLeave> StudentLeaves { get; set; }
    public DbSet<ConsumptionAdjustRequest> ConsumptionAdjustRequests { get; set; }
    public DbSet<LeaveApprovalStep> LeaveApprovalSteps { get; set; }
    public DbSet<TeacherPayRate> TeacherPayRates { get; set; }
    public DbSet<Instructor> Instructors { get; set; }
    public DbSet<EnrollmentOrder> EnrollmentOrders { get; set; }
    public DbSet<EnrollmentOrderItem> EnrollmentOrderItems { get; set; }
    public DbSet<EnrollmentPayment> EnrollmentPayments { get; set; }
    public DbSet<EnrollmentRefund> EnrollmentRefunds { get; set; }
    public DbSet<EnrollmentDailyClosing> EnrollmentDailyClosings { get; set; }
    /// <summary>
    /// These localization, export, open API and tenancy sets are mapped unconditionally by the
    /// helpers that run at the end of OnModelCreating.
    /// </summary>
    public DbSet<AppLanguage> AppLanguages { get; set; }
    public DbSet<AppLocalizationText> AppLocalizationTexts { get; set; }
    public DbSet<ExportJob> ExportJobs { get; set; }
    public DbSet<InvoiceOcrLog> InvoiceOcrLogs { get; set; }
    public DbSet<ApiClient> ApiClients { get; set; }
    public DbSet<ApiCallLog> ApiCallLogs { get; set; }
    public DbSet<TenantDomain> TenantDomains { get; set; }
    public DbSet<TenantDatabase> TenantDatabases { get; set; }
    public DbSet<ContentPublishRecord> ContentPublishRecords { get; set; }
    public DbSet<TenantContentPublishResult> TenantContentPublishResults { get; set; }
    public DbSet<ContentSyncState> ContentSyncStates { get; set; }
    public DbSet<PortalLoginSession> PortalLoginSessions { get; set; }
    public DbSet<TenantProfile> TenantProfiles { get; set; }
    public DbSet<TenantOperationAuditLog> TenantOperationAuditLogs { get; set; }

    /// <summary>
    /// ABP's dependency injection creates the context through this constructor and passes in
    /// options that already carry the PostgreSQL provider and connection.
    /// </summary>
    public RenraTiaDbContext(DbContextOptions<RenraTiaDbContext> options)
        : base(options)
    {
        /* This constructor is used by ABP infrastructure. Keep this signature. */
    }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        // Entity Framework Core runs OnModelCreating once per cache key and reuses the result
        // afterwards. The replacement factory therefore decides whether a later context instance
        // gets a freshly built model or a cached one. The replacement is registered before the
        // base configuration runs.
        optionsBuilder.ReplaceService<IModelCacheKeyFactory, RenraTiaModelCacheKeyFactory>();
        base.OnConfiguring(optionsBuilder);
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        // The base call runs before any customisation so that ABP's own conventions are in place
        // first, and the index settings below can then override what the modules set up.
        base.OnModelCreating(builder);

        builder.ConfigurePermissionManagement();
        builder.Entity<PermissionGrant>(b =>
        {
            // PostgreSQL normally treats NULLs as distinct in a unique index. With that default,
            // two host-level grants with TenantId null, the same Name and ProviderName, and
            // ProviderKey "admin" could both be stored. AreNullsDistinct(false) makes the index
            // treat the NULLs as equal, so the second insert is rejected.
            b.HasIndex(x => new { x.TenantId, x.Name, x.ProviderName, x.ProviderKey })
                .IsUnique()
                .AreNullsDistinct(false)
                .HasDatabaseName("UX_AbpPermissionGrants_UniqueGrant");
        });
        builder.Entity<PermissionDefinitionRecord>(b =>
        {
            // Permission definitions are looked up by name, and this index lets the database
            // refuse a second record with a name that already exists.
            b.HasIndex(x => x.Name)
                .IsUnique()
                .HasDatabaseName("UX_AbpPermissions_Name");
        });

        builder.Entity<PermissionGroupDefinitionRecord>(b =>
        {
            b.HasIndex(x => x.Name)
                .IsUnique()
                .HasDatabaseName("UX_AbpPermissionGroups_Name");
        });

        // Each call adds one ABP module's entities and table mappings. They must run before the
        // application mappings so those mappings can adjust or refer to module entities.
        builder.ConfigureSettingManagement();
        builder.ConfigureBackgroundJobs();
        builder.ConfigureAuditLogging();
        builder.ConfigureFeatureManagement();
        builder.ConfigureIdentity();
        builder.ConfigureOpenIddict();
        builder.ConfigureTenantManagement();
        builder.ConfigureBlobStoring();
        // Removing the types explicitly is required. Without it, Entity Framework Core would still
        // discover each type through its DbSet property and keep it in the model. Any new
        // education entity with a DbSet therefore also needs an Ignore line here.
        if (!RenraTiaEducationFeature.Enabled)
        {
            builder.Ignore<Student>();
            builder.Ignore<Guardian>();
            builder.Ignore<Course>();
            builder.Ignore<CourseClass>();
            builder.Ignore<ClassEnrollment>();
            builder.Ignore<Term>();
            builder.Ignore<ScheduleRule>();
            builder.Ignore<Lesson>();
            builder.Ignore<EducationHoliday>();
            builder.Ignore<AttendanceRecord>();
            builder.Ignore<ConsumptionLog>();
            builder.Ignore<LessonReview>();
            builder.Ignore<StudentLeave>();
            builder.Ignore<ConsumptionAdjustRequest>();
            builder.Ignore<LeaveApprovalStep>();
            builder.Ignore<TeacherPayRate>();
            builder.Ignore<Instructor>();
            builder.Ignore<EnrollmentOrder>();
            builder.Ignore<EnrollmentOrderItem>();
            builder.Ignore<EnrollmentPayment>();
            builder.Ignore<EnrollmentRefund>();
            builder.Ignore<EnrollmentDailyClosing>();
        }
        // These helpers configure the application's own entities. Textbook, platform and review
        // mappings come before the education mappings.
        ConfigureTextbookMappings(builder);
        ConfigurePlatformMappings(builder);
        ConfigureReviewMappings(builder);
        // The education mappings run only when the types were not ignored above, so the two checks
        // of the same flag must stay opposite to each other.
        if (RenraTiaEducationFeature.Enabled)
        {
            ConfigureEducationMappings(builder);
        }
        ConfigureLocalizationMappings(builder);
        ConfigureOpenApiMappings(builder);
        ConfigureTenancyMappings(builder);
    }
}

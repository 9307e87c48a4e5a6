/*
 * A piece of RenraTiaDbContext: the builder.Entity blocks of ConfigureEducationMappings (Student …
 * ConsumptionAdjustRequest) and ConfigurePlatformMappings (AppLanguage … FileDescriptors).
 */
using RenraTia.AppFileDescriptors;
using RenraTia.BasicConfiguration;
using RenraTia.Education;
using RenraTia.Localization;
using RenraTia.MultiTenancy;
using RenraTia.Platform;
using RenraTia.Platform.Ai;
using RenraTia.Platform.Exporting;
using RenraTia.Platform.Importing;
using RenraTia.Platform.Logging;
using RenraTia.Platform.Messaging;
using RenraTia.Platform.Monitoring;
using RenraTia.Platform.Numbering;
using RenraTia.Platform.OpenApi;
using RenraTia.Platform.Reporting;
using RenraTia.Platform.Saas;
using RenraTia.Platform.SavedViews;
using RenraTia.Reviews;
using RenraTia.Security;
using RenraTia.Sessions;
using RenraTia.TextbookInfo;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Volo.Abp.AuditLogging.EntityFrameworkCore;
using Volo.Abp.BackgroundJobs.EntityFrameworkCore;
using Volo.Abp.BlobStoring.Database.EntityFrameworkCore;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore.Modeling;
using Volo.Abp.FeatureManagement.EntityFrameworkCore;
using Volo.Abp.Identity;
using Volo.Abp.Identity.EntityFrameworkCore;
using Volo.Abp.OpenIddict.EntityFrameworkCore;
using Volo.Abp.PermissionManagement;
using Volo.Abp.PermissionManagement.EntityFrameworkCore;
using Volo.Abp.SettingManagement.EntityFrameworkCore;
using Volo.Abp.TenantManagement;
using Volo.Abp.TenantManagement.EntityFrameworkCore;

namespace RenraTia.EntityFrameworkCore;

public partial class RenraTiaDbContext :
    AbpDbContext<RenraTiaDbContext>,
    IIdentityDbContext,
    ITenantManagementDbContext
{
    private void ConfigureEducationMappings(ModelBuilder builder)
    {
        /* Configure your own entities here */
        builder.ApplyConfigurationsFromAssembly(typeof(RenraTiaDbContext).Assembly);

        // 学员实体配置
        builder.Entity<Student>(b =>
        {
            // The education entities from here on get only a table name and schema in this method.
            // Keys, lengths and relations come from EF Core conventions or from configuration
            // classes picked up by ApplyConfigurationsFromAssembly.
            b.ToTable(RenraTiaConsts.DbTablePrefix + "Students", RenraTiaConsts.DbSchema);
            b.HasIndex(x => x.DepartmentId);
        });

        // 监护人实体配置
        builder.Entity<Guardian>(b =>
        {
            b.ToTable(RenraTiaConsts.DbTablePrefix + "Guardians", RenraTiaConsts.DbSchema);
            b.Property(x => x.BindCode).HasMaxLength(6);
            b.HasIndex(x => x.BindCode);
            b.HasIndex(x => x.UserId);
        });

        // 课程实体配置
        builder.Entity<Course>(b =>
        {
            b.ToTable(RenraTiaConsts.DbTablePrefix + "Courses", RenraTiaConsts.DbSchema);
        });

        // 班级实体配置
        builder.Entity<CourseClass>(b =>
        {
            b.ToTable(RenraTiaConsts.DbTablePrefix + "Classes", RenraTiaConsts.DbSchema);
            b.HasIndex(x => x.DepartmentId);
            b.HasIndex(x => x.TermId);
        });

        // 学期实体配置
        builder.Entity<Term>(b =>
        {
            b.ToTable(RenraTiaConsts.DbTablePrefix + "Terms", RenraTiaConsts.DbSchema);
        });
        // 报名实体配置
        builder.Entity<ClassEnrollment>(b =>
        {
            // No relationships between the enrolment, order, payment, refund and daily-closing
            // tables are declared in this method, so their foreign keys follow conventions or the
            // assembly configuration classes.
            b.ToTable(RenraTiaConsts.DbTablePrefix + "Enrollments", RenraTiaConsts.DbSchema);
        });

         // 订单/支付/退款/日结
         builder.Entity<EnrollmentOrder>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "EnrollmentOrders", RenraTiaConsts.DbSchema); });
         builder.Entity<EnrollmentOrderItem>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "EnrollmentOrderItems", RenraTiaConsts.DbSchema); });
         builder.Entity<EnrollmentPayment>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "EnrollmentPayments", RenraTiaConsts.DbSchema); });
         builder.Entity<EnrollmentRefund>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "EnrollmentRefunds", RenraTiaConsts.DbSchema); });
         builder.Entity<EnrollmentDailyClosing>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "EnrollmentDailyClosings", RenraTiaConsts.DbSchema); });

        // 薪资履约（教师档期 / 自动排课规则 / 真实上课 / 固定周课表 / 学员请假）
        builder.Entity<TeacherPayRate>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "TeacherPayRates", RenraTiaConsts.DbSchema); });
        builder.Entity<Instructor>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "Instructors", RenraTiaConsts.DbSchema); });
        builder.Entity<ScheduleRule>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "ScheduleRules", RenraTiaConsts.DbSchema); });
        // Changing a table string here renames the table in the next generated migration; the
        // entity class itself is untouched.
        builder.Entity<Lesson>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "Lessons", RenraTiaConsts.DbSchema); });

        // 教育日历：节假日
        builder.Entity<EducationHoliday>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "EducationHolidays", RenraTiaConsts.DbSchema); });
        builder.Entity<EducationHoliday>().HasIndex(x => new { x.TenantId, x.Date }).IsUnique().HasFilter("\"IsDeleted\" = false").AreNullsDistinct(false);
        // AttendanceRecord through ConsumptionAdjustRequest are lesson-delivery tables, not part
        // of the holiday calendar named in the comment above; each gets only a name and schema.
        builder.Entity<AttendanceRecord>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "AttendanceRecords", RenraTiaConsts.DbSchema); });
        builder.Entity<ConsumptionLog>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "ConsumptionLogs", RenraTiaConsts.DbSchema); });
        builder.Entity<LessonReview>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "LessonReviews", RenraTiaConsts.DbSchema); });
        builder.Entity<StudentLeave>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "StudentLeaves", RenraTiaConsts.DbSchema); });
        builder.Entity<LeaveApprovalStep>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "LeaveApprovalSteps", RenraTiaConsts.DbSchema); });
        builder.Entity<ConsumptionAdjustRequest>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "ConsumptionAdjustRequests", RenraTiaConsts.DbSchema); });
    }

    private void ConfigurePlatformMappings(ModelBuilder builder)
    {
        // 多语言基础：租户支持语言 + 翻译条目（共享库 + 租户过滤）
        builder.Entity<AppLanguage>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "Languages", RenraTiaConsts.DbSchema); });
        builder.Entity<AppLocalizationText>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "LocalizationTexts", RenraTiaConsts.DbSchema); });

        // 开放业务接口：集成调用方与调用日志
        builder.Entity<ApiClient>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "ApiClients", RenraTiaConsts.DbSchema); });
        builder.Entity<ApiCallLog>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "ApiCallLogs", RenraTiaConsts.DbSchema); });
        builder.Entity<Position>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "Positions", RenraTiaConsts.DbSchema); });

        // 公告（发布/已读，复用 PortalAudience 枚举受众）
        builder.Entity<SysNotice>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "Notices", RenraTiaConsts.DbSchema); });
        builder.Entity<SysNotice>(b => { b.Property(x => x.TargetKey).HasMaxLength(128); b.HasIndex(x => new { x.TargetType, x.TargetKey }); });
        builder.Entity<SysNoticeRead>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "NoticeReads", RenraTiaConsts.DbSchema); });

        // 运行日志 / 导入 / 数据范围 / 后台任务
        builder.Entity<AppLogEntry>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "AppLogEntries", RenraTiaConsts.DbSchema); });
        builder.Entity<ImportSession>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "ImportSessions", RenraTiaConsts.DbSchema); });
        builder.Entity<ImportSessionRow>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "ImportSessionRows", RenraTiaConsts.DbSchema); });
        builder.Entity<UserDataScope>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "UserDataScopes", RenraTiaConsts.DbSchema); });
        builder.Entity<ScheduledJob>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "ScheduledJobs", RenraTiaConsts.DbSchema); });
        builder.Entity<ScheduledJobRun>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "ScheduledJobRuns", RenraTiaConsts.DbSchema); });

        // AI 调用留痕
        builder.Entity<AiInvocation>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "AiInvocations", RenraTiaConsts.DbSchema); });

        // 保存视图 / 字段安全 / 报表订阅 / 监控
        builder.Entity<SavedView>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "SavedViews", RenraTiaConsts.DbSchema); });
        builder.Entity<FieldSecurityRule>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "FieldSecurityRules", RenraTiaConsts.DbSchema); });
        builder.Entity<ReportSubscription>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "ReportSubscriptions", RenraTiaConsts.DbSchema); });
        builder.Entity<ReportSubscription>().HasIndex(x => new { x.TenantId, x.IsEnabled, x.NextRunTime });
        builder.Entity<MetricSample>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "MetricSamples", RenraTiaConsts.DbSchema); });
        builder.Entity<MetricAlertRule>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "MetricAlertRules", RenraTiaConsts.DbSchema); });

        // 外发通知（短信/邮件 + 推送）
        builder.Entity<MessageTemplate>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "MessageTemplates", RenraTiaConsts.DbSchema); });
        builder.Entity<MessageLog>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "MessageLogs", RenraTiaConsts.DbSchema); });
        builder.Entity<MessageLog>().HasIndex(x => new { x.Status, x.NextRetryTime });

        // SaaS 订阅/套餐/计费/账单/开票与管理员助手
        builder.Entity<TenantEdition>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "TenantEditions", RenraTiaConsts.DbSchema); });
        builder.Entity<NumberSequence>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "NumberSequences", RenraTiaConsts.DbSchema); });
        builder.Entity<NumberSequence>().HasIndex(x => new { x.TenantId, x.BizCode, x.Period }).IsUnique().AreNullsDistinct(false);
        builder.Entity<TenantSubscription>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "TenantSubscriptions", RenraTiaConsts.DbSchema); });
        builder.Entity<TenantSubscription>().HasIndex(x => x.EndTime);
        builder.Entity<InvoiceOcrLog>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "InvoiceOcrLogs", RenraTiaConsts.DbSchema); });
        builder.Entity<ExportJob>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "ExportJobs", RenraTiaConsts.DbSchema); });
        builder.Entity<TenantSubscriptionOrder>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "TenantSubscriptionOrders", RenraTiaConsts.DbSchema); });
        builder.Entity<BillingStatement>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "BillingStatements", RenraTiaConsts.DbSchema); });
        builder.Entity<InvoiceRequest>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "InvoiceRequests", RenraTiaConsts.DbSchema); });

        // 业务审批（通用工单，直接审批 / 多级）
        builder.Entity<ReviewTicket>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "ReviewTickets", RenraTiaConsts.DbSchema); });
        builder.Entity<ReviewStep>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "ReviewSteps", RenraTiaConsts.DbSchema); });
        builder.Entity<ReviewAction>(b => { b.ToTable(RenraTiaConsts.DbTablePrefix + "ReviewActions", RenraTiaConsts.DbSchema); });

        // From this block on, ToTable is called without a schema argument, unlike the blocks
        // above, so these tables do not take RenraTiaConsts.DbSchema from this method.
        builder.Entity<TenantDomain>(b =>
        {
            b.ToTable(RenraTiaConsts.DbTablePrefix + "TenantDomains");
        });
        builder.Entity<TenantDatabase>(b =>
        {
            b.ToTable(RenraTiaConsts.DbTablePrefix + "TenantDatabases");
            // 租户注册库（共享库，无租户过滤）。敏感连接串不入审计快照。
            b.HideProperty(x => x.SerializedSettings);
        });
        builder.Entity<ContentPublishRecord>(b =>
        {
            b.ToTable(RenraTiaConsts.DbTablePrefix + "ContentPublishRecords");
            // ConfigureByConvention maps the ABP base-class columns an entity inherits, such as
            // audit, soft-delete, tenant or extra-property fields. The TenantDomain,
            // TenantDatabase, TenantProfile and TenantOperationAuditLog blocks do not call it
            // here.
            b.ConfigureByConvention();
            // BatchNo is required, at most 32 characters, and covered by the unique index below.
            // Saving a second record with an existing batch number fails with a unique-constraint
            // error from PostgreSQL.
            b.Property(x => x.BatchNo).IsRequired().HasMaxLength(32);
            b.Property(x => x.ScopeValue).HasMaxLength(2000);

            // 引用教材ID列表：int[] 以 jsonb 字符串存储，显式配置列类型、值转换器与值比较器
            var intArrayComparer = new ValueComparer<int[]>(
                (left, right) => left.SequenceEqual(right),
                array => array.Aggregate(0, (hash, id) => HashCode.Combine(hash, id)),
                array => array.ToArray()
            );
            // Both id lists are stored as jsonb through IntArrayToJsonConverter. The custom
            // comparer is needed because it compares arrays element by element and snapshots a
            // copy through ToArray, so an in-place edit such as ids[0] = 7 is detected as a
            // change. The hash folds ids in order; for [3,5] it is
            // HashCode.Combine(HashCode.Combine(0,3),5).
            b.Property(x => x.AffectedTextbookIds).HasColumnType("jsonb").HasConversion(new IntArrayToJsonConverter()).IsRequired();
            b.Property(x => x.AffectedTextbookIds).Metadata.SetValueComparer(intArrayComparer);
            b.Property(x => x.AffectedSubjectIds).HasColumnType("jsonb").HasConversion(new IntArrayToJsonConverter()).IsRequired();
            b.Property(x => x.AffectedSubjectIds).Metadata.SetValueComparer(intArrayComparer);

            b.HasIndex(x => x.BatchNo).IsUnique();
            // This composite index leads with Status, so it serves lookups filtered on Status
            // alone or on Status with a StartedAt range, but not on StartedAt alone.
            b.HasIndex(x => new { x.Status, x.StartedAt });
        });

        builder.Entity<TenantContentPublishResult>(b =>
        {
            b.ToTable(RenraTiaConsts.DbTablePrefix + "TenantContentPublishResults");
            b.ConfigureByConvention();
            b.HasIndex(x => new { x.PublishRecordId, x.Status });
        });

        builder.Entity<ContentSyncState>(b =>
        {
            b.ToTable(RenraTiaConsts.DbTablePrefix + "ContentSyncStates");
            b.ConfigureByConvention();
            // The unique index allows at most one sync-state row per source table and source id
            // pair; a second insert for the same pair fails on save.
            b.HasIndex(x => new { x.SourceTable, x.SourceId }).IsUnique();
        });

        builder.Entity<PortalLoginSession>(b =>
        {
            b.ToTable(RenraTiaConsts.DbTablePrefix + "PortalLoginSessions");
            b.ConfigureByConvention();
        });

        builder.Entity<TenantProfile>(b =>
        {
            b.ToTable(RenraTiaConsts.DbTablePrefix + "TenantProfiles");
            // CustomerCode and DatabaseSchema are each unique across all profiles, so two profiles
            // can never point at the same schema name. LegalName, IsCodeEnabled and Code get plain
            // indexes.
            b.HasIndex(x => x.CustomerCode).IsUnique();
            b.HasIndex(x => x.LegalName);
            b.HasIndex(x => x.DatabaseSchema).IsUnique();
            // 客户代码启用状态
            b.HasIndex(x => x.IsCodeEnabled);
            // 客户代码
            b.HasIndex(x => x.Code);
            // 工商查询限流聚合（按操作人 + 本地日期 + 查询类型）
            b.HasIndex(x => new { x.QueryOperatorId, x.QueryDateLocal, x.QueryKind });
            // 跨租户工商查重的查询加速（非唯一性约束）
            b.HasIndex(x => new { x.LegalName, x.RegistrationNumber, x.TaxId, x.Country });
            // With the same four columns, this second HasIndex call resolves to the index declared
            // just above and only gives it an explicit database name, so a single index is
            // created.
            b.HasIndex(x => new { x.LegalName, x.RegistrationNumber, x.TaxId, x.Country })
             .HasDatabaseName("IX_AppTenantProfiles_LegalName_RegistrationNumber_TaxId_Country");
        });

        builder.Entity<TenantTextbookGrant>(b =>
        {
            b.ToTable(RenraTiaConsts.DbTablePrefix + "TenantTextbookGrants");
            b.ConfigureByConvention();
            // A tenant can hold a given adoption textbook only once; granting the same
            // AdoptionTextbookId to the same TenantId twice fails on save.
            b.HasIndex(x => new { x.TenantId, x.AdoptionTextbookId }).IsUnique();
        });

        // 租户操作审计日志（企业侧：查询 + 目标企业新增/修改）
        builder.Entity<TenantOperationAuditLog>(b =>
        {
            b.ToTable(RenraTiaConsts.DbTablePrefix + "TenantOperationAuditLogs");
            // 审计查询：按创建时间倒序 + 目标企业/操作标识过滤
            b.HasIndex(x => x.CreationTime);
            // Both composite indexes put CreationTime second, so they serve a filter on target
            // tenant or operation key followed by ordering or range on creation time.
            b.HasIndex(x => new { x.TargetTenantId, x.CreationTime });
            b.HasIndex(x => new { x.OperationKey, x.CreationTime });
        });

        builder.Entity<Subject>(b =>
        {
            b.ToTable(RenraTiaConsts.DbTablePrefix + "Subjects");
            b.ConfigureByConvention();
            // Subject, PublishingHouse and Textbook follow one rule: Code is unique together with
            // TenantId, while Name has a plain index. Two rows in one tenant may therefore share a
            // name but never a code.
            b.Property(x => x.Code).IsRequired().HasMaxLength(32).HasDefaultValue("");
            b.Property(x => x.EmbeddingText).HasMaxLength(8192);
            b.Property(x => x.EmbeddingModel).HasMaxLength(64);
            b.HasIndex(x => new { x.TenantId, x.Code }).IsUnique();
            b.HasIndex(x => new { x.TenantId, x.Name });
        });

        builder.Entity<PublishingHouse>(b =>
        {
            b.ToTable(RenraTiaConsts.DbTablePrefix + "PublishingHouses");
            b.ConfigureByConvention();
            b.Property(x => x.Code).IsRequired().HasMaxLength(32).HasDefaultValue("");
            b.HasIndex(x => new { x.TenantId, x.Code }).IsUnique();
            b.HasIndex(x => new { x.TenantId, x.Name });
            b.HasIndex(x => new { x.TenantId, x.SupplierCode });
        });

        builder.Entity<Textbook>(b =>
        {
            b.ToTable(RenraTiaConsts.DbTablePrefix + "Textbooks");
            b.ConfigureByConvention();
            b.Property(x => x.Code).IsRequired().HasMaxLength(32).HasDefaultValue("");
            b.Property(x => x.Isbn).HasMaxLength(32);
            // AI 向量化快照与输出文本边界
            b.Property(x => x.EmbeddingText).HasMaxLength(8192);
            b.Property(x => x.EmbeddingModel).HasMaxLength(64);
            // AI 摘要与生成来源边界
            b.Property(x => x.Summary).HasMaxLength(4000);
            b.Property(x => x.SummaryModel).HasMaxLength(64);
            // Isbn, SubjectId and PublishingHouseId are indexed without uniqueness, so two
            // textbooks in one tenant may share an ISBN as long as their codes differ.
            b.HasIndex(x => new { x.TenantId, x.Code }).IsUnique();
            b.HasIndex(x => new { x.TenantId, x.Name });
            b.HasIndex(x => new { x.TenantId, x.Isbn });
            b.HasIndex(x => new { x.TenantId, x.SubjectId });
            b.HasIndex(x => new { x.TenantId, x.PublishingHouseId });
        });

        builder.Entity<Volume>(b =>
        {
            b.ToTable(RenraTiaConsts.DbTablePrefix + "Volumes");
            b.ConfigureByConvention();
            b.Property(x => x.Code).IsRequired().HasMaxLength(32).HasDefaultValue("");
            // AI 向量化快照与输出文本边界
            b.Property(x => x.EmbeddingText).HasMaxLength(8192);
            b.Property(x => x.EmbeddingModel).HasMaxLength(64);
            // Volume numbers are unique per textbook within a tenant. For example, VolumeNo 2 may
            // exist once for TextbookId 10 and again for TextbookId 11, but not twice for 10.
            // Units below use UnitNo the same way.
            b.HasIndex(x => new { x.TenantId, x.TextbookId, x.VolumeNo }).IsUnique();
            b.HasIndex(x => new { x.TenantId, x.Name });
        });

        builder.Entity<Unit>(b =>
        {
            b.ToTable(RenraTiaConsts.DbTablePrefix + "Units");
            b.ConfigureByConvention();
            b.Property(x => x.Code).IsRequired().HasMaxLength(32).HasDefaultValue("");
            // AI 向量化快照与输出文本边界
            b.Property(x => x.EmbeddingText).HasMaxLength(8192);
            b.Property(x => x.EmbeddingModel).HasMaxLength(64);
            b.HasIndex(x => new { x.TenantId, x.TextbookId, x.UnitNo }).IsUnique();
            b.HasIndex(x => new { x.TenantId, x.Name });
        });

        // ============================================== 字典模块实体配置
        builder.Entity<SysDictType>(b =>
        {
            b.ToTable(RenraTiaConsts.DbTablePrefix + "SysDictTypes");
            b.ConfigureByConvention();        // ✅ 自动配置审计字段 / 租户 Id / 软删除
            b.Property(x => x.Code).IsRequired().HasMaxLength(SysDictType.CodeMaxLength);
            b.HasIndex(x => new { x.TenantId, x.Code }).IsUnique();
            b.HasIndex(x => new { x.TenantId, x.Type });
            // No principal key is configured, so DictTypeCode on each SysDictData row refers to
            // SysDictType's primary key. The cascade removes a type's data rows when the type row
            // is deleted.
            b.HasMany(x => x.Children)
                .WithOne()
                .HasForeignKey(x => x.DictTypeCode)
                .OnDelete(DeleteBehavior.Cascade);
        });
        builder.Entity<SysDictData>(b =>
        {
            b.ToTable(RenraTiaConsts.DbTablePrefix + "SysDictData");
            b.ConfigureByConvention();        // ✅ 自动配置审计字段 / 租户 Id / 软删除
            b.Property(x => x.Info).HasMaxLength(SysDictData.InfoMaxLength);
            // Within one tenant and dictionary type no two entries may share a Sort value.
            // Inserting a second entry with Sort 1 into the same type fails on save. The explicit
            // name keeps the index name fixed in migrations.
            b.HasIndex(x => new { x.TenantId, x.DictTypeCode, x.Sort })
                .IsUnique()
                .HasDatabaseName("IX_AppSysDictData_TenantId_DictTypeCode_Sort");
        });

        builder.Entity<AppFileDescriptor>(b =>
        {
            b.ToTable(RenraTiaConsts.DbTablePrefix + "FileDescriptors");
            b.ConfigureByConvention();        // ✅ 自动配置审计字段 / 租户 Id / 软删除
            b.Property(x => x.Name).HasMaxLength(AppFileDescriptorConsts.MaxNameLength);
            b.Property(x => x.MimeType).HasMaxLength(AppFileDescriptorConsts.MaxMimeTypeLength);
            b.Property(x => x.ContainerName).HasMaxLength(AppFileDescriptorConsts.MaxContainerNameLength).IsRequired();
            b.Property(x => x.FileName).HasMaxLength(AppFileDescriptorConsts.MaxFileNameLength).IsRequired();
            b.Property(x => x.Blake3Hash).HasMaxLength(AppFileDescriptorConsts.MaxBlake3HashLength);
            b.Property(x => x.Source).HasMaxLength(AppFileDescriptorConsts.MaxSourceLength);
            b.Property(x => x.EntityType).HasMaxLength(AppFileDescriptorConsts.MaxEntityTypeLength);

            // ContainerName and FileName are required, and their pair is unique per tenant, so
            // storing the same file name twice in one container is rejected by the database.
            b.HasIndex(x => new { x.TenantId, x.ContainerName, x.FileName }).IsUnique();
            b.HasIndex(x => new { x.TenantId, x.EntityType, x.EntityId });
            // The hash index is not unique, so identical content may be stored more than once; the
            // index only speeds up finding rows with a given Blake3Hash.
            b.HasIndex(x => new { x.TenantId, x.Blake3Hash });
        });
    }
}

/*
 * Plugs the data layer into the ABP module system. It depends on the domain module and each ABP
 * module's EF Core package, then registers RenraTiaDbContext with repositories.
 * PreConfigureServices registers the extension mappings before any model is built.
 * ConfigureServices adds the context and, outside ABP Studio's analyze mode, binds the TenantDb
 * settings and selects PostgreSQL.
 */
using Volo.Abp.AuditLogging.EntityFrameworkCore;
using Volo.Abp.BackgroundJobs.EntityFrameworkCore;
using Volo.Abp.BlobStoring.Database.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore.PostgreSql;
using Volo.Abp.FeatureManagement.EntityFrameworkCore;
using Volo.Abp.Identity.EntityFrameworkCore;
using Volo.Abp.Modularity;
using Volo.Abp.OpenIddict.EntityFrameworkCore;
using Volo.Abp.PermissionManagement.EntityFrameworkCore;
using Volo.Abp.SettingManagement.EntityFrameworkCore;
using Volo.Abp.Studio;
using Volo.Abp.TenantManagement;
using Volo.Abp.TenantManagement.EntityFrameworkCore;
using RenraTia.BasicConfiguration;
using RenraTia.TextbookInfo;
using RenraTia.MultiTenancy;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;

namespace RenraTia.EntityFrameworkCore;

/// <summary>
/// Listing these modules makes ABP load and configure them before this one, so their services and
/// entity mappings exist when this context is registered.
/// </summary>
[DependsOn(
    typeof(RenraTiaDomainModule),
    typeof(AbpPermissionManagementEntityFrameworkCoreModule),
    typeof(AbpSettingManagementEntityFrameworkCoreModule),
    typeof(AbpEntityFrameworkCorePostgreSqlModule),
    typeof(AbpBackgroundJobsEntityFrameworkCoreModule),
    typeof(AbpAuditLoggingEntityFrameworkCoreModule),
    typeof(AbpFeatureManagementEntityFrameworkCoreModule),
    typeof(AbpIdentityEntityFrameworkCoreModule),
    typeof(AbpOpenIddictEntityFrameworkCoreModule),
    typeof(AbpTenantManagementEntityFrameworkCoreModule),
    typeof(BlobStoringDatabaseEntityFrameworkCoreModule)
    )]
public class RenraTiaEntityFrameworkCoreModule : AbpModule
{
    public override void PreConfigureServices(ServiceConfigurationContext context)
    {
        // This runs in the pre-configure phase so the extra-property mapping is in place before
        // the context's model can be built.
        RenraTiaEfCoreEntityExtensionMappings.Configure();
    }

    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddAbpDbContext<RenraTiaDbContext>(options =>
        {
            /* Remove "includeAllEntities: true" to create
             * default repositories only for aggregate roots */
            options.AddDefaultRepositories(includeAllEntities: true);
            options.AddRepository<Subject, EfCoreSubjectRepository>();
            options.AddRepository<PublishingHouse, EfCorePublishingHouseRepository>();
            options.AddRepository<Textbook, EfCoreTextbookRepository>();
            options.AddRepository<Volume, EfCoreVolumeRepository>();
            options.AddRepository<Unit, EfCoreUnitRepository>();
            options.AddRepository<SysDictType, EfCoreSysDictTypeRepository>();
            options.AddRepository<SysDictData, EfCoreSysDictDataRepository>();
        });

        // In analyze mode the method returns after the context registration, so neither the
        // TenantDb options nor the PostgreSQL provider are configured.
        if (AbpStudioAnalyzeHelper.IsInAnalyzeMode)
        {
            return;
        }

        // 绑定租户注册库配置
        context.Services.Configure<TenantDatabaseOptions>(context.Services.GetConfiguration().GetSection("TenantDb"));

        // UseNpgsql on AbpDbContextOptions sets PostgreSQL for every ABP DbContext without its own
        // provider setting, matching the provider the design-time factory uses.
        Configure<AbpDbContextOptions>(options =>
        {
            /* The main point to change your DBMS.
             * See also RenraTiaDbContextFactory for EF Core tooling. */
            options.UseNpgsql();
        });
    }
}

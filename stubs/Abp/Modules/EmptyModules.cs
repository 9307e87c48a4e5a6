// Stand-in for Volo.Abp.EntityFrameworkCore.PostgreSql and the EF Core packages of SettingManagement,
// BackgroundJobs, AuditLogging, FeatureManagement, OpenIddict and BlobStoring.Database: module classes
// and Configure* calls that map nothing.
using Microsoft.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Modularity;

namespace Volo.Abp.EntityFrameworkCore.PostgreSql
{
    [DependsOn(typeof(AbpEntityFrameworkCoreModule))]
    public class AbpEntityFrameworkCorePostgreSqlModule : AbpModule
    {
    }
}

namespace Volo.Abp.SettingManagement.EntityFrameworkCore
{
    /// <summary>
    /// ABP's version, like those of the five packages below, also depends on its domain module;
    /// each here depends on the EF Core module alone.
    /// </summary>
    [DependsOn(typeof(AbpEntityFrameworkCoreModule))]
    public class AbpSettingManagementEntityFrameworkCoreModule : AbpModule
    {
    }

    public static class SettingManagementDbContextModelCreatingExtensions
    {
        /// <summary>
        /// ABP's Configure methods add each package's tables, so a model built here has none of
        /// them.
        /// </summary>
        public static void ConfigureSettingManagement(this ModelBuilder builder)
        {
        }
    }
}

namespace Volo.Abp.BackgroundJobs.EntityFrameworkCore
{
    [DependsOn(typeof(AbpEntityFrameworkCoreModule))]
    public class AbpBackgroundJobsEntityFrameworkCoreModule : AbpModule
    {
    }

    public static class BackgroundJobsDbContextModelCreatingExtensions
    {
        public static void ConfigureBackgroundJobs(this ModelBuilder builder)
        {
        }
    }
}

namespace Volo.Abp.AuditLogging.EntityFrameworkCore
{
    [DependsOn(typeof(AbpEntityFrameworkCoreModule))]
    public class AbpAuditLoggingEntityFrameworkCoreModule : AbpModule
    {
    }

    public static class AuditLoggingDbContextModelCreatingExtensions
    {
        public static void ConfigureAuditLogging(this ModelBuilder builder)
        {
        }
    }
}

namespace Volo.Abp.FeatureManagement.EntityFrameworkCore
{
    [DependsOn(typeof(AbpEntityFrameworkCoreModule))]
    public class AbpFeatureManagementEntityFrameworkCoreModule : AbpModule
    {
    }

    public static class FeatureManagementDbContextModelCreatingExtensions
    {
        public static void ConfigureFeatureManagement(this ModelBuilder builder)
        {
        }
    }
}

namespace Volo.Abp.OpenIddict.EntityFrameworkCore
{
    [DependsOn(typeof(AbpEntityFrameworkCoreModule))]
    public class AbpOpenIddictEntityFrameworkCoreModule : AbpModule
    {
    }

    public static class OpenIddictDbContextModelCreatingExtensions
    {
        public static void ConfigureOpenIddict(this ModelBuilder builder)
        {
        }
    }
}

namespace Volo.Abp.BlobStoring.Database.EntityFrameworkCore
{
    [DependsOn(typeof(AbpEntityFrameworkCoreModule))]
    public class BlobStoringDatabaseEntityFrameworkCoreModule : AbpModule
    {
    }

    public static class BlobStoringDbContextModelCreatingExtensions
    {
        public static void ConfigureBlobStoring(this ModelBuilder builder)
        {
        }
    }
}

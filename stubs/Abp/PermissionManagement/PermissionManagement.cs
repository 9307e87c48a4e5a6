// Stand-in for Volo.Abp.PermissionManagement.Domain and Volo.Abp.PermissionManagement.EntityFrameworkCore:
// permission grants and definition records with only the columns used, and their table mappings.
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Entities;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore.Modeling;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.PermissionManagement
{
    public class PermissionGrant : Entity<Guid>, IMultiTenant
    {
        public Guid? TenantId { get; set; }
        public string Name { get; set; }
        public string ProviderName { get; set; }
        public string ProviderKey { get; set; }
    }

    public class PermissionDefinitionRecord : Entity<Guid>
    {
        public string GroupName { get; set; }
        public string Name { get; set; }
    }

    public class PermissionGroupDefinitionRecord : Entity<Guid>
    {
        public string Name { get; set; }
    }
}

namespace Volo.Abp.PermissionManagement.EntityFrameworkCore
{
    [DependsOn(typeof(AbpEntityFrameworkCoreModule))]
    public class AbpPermissionManagementEntityFrameworkCoreModule : AbpModule
    {
    }

    public static class PermissionManagementDbContextModelBuilderExtensions
    {
        public static void ConfigurePermissionManagement(this ModelBuilder builder)
        {
            builder.Entity<PermissionGrant>(b =>
            {
                b.ToTable("AbpPermissionGrants");
                b.ConfigureByConvention();
                b.Property(x => x.Name).HasMaxLength(128);
                b.Property(x => x.ProviderName).HasMaxLength(64);
                // ABP also adds a unique index over TenantId, Name, ProviderName and ProviderKey;
                // here duplicate grants are stored.
                b.Property(x => x.ProviderKey).HasMaxLength(64);
            });
            builder.Entity<PermissionDefinitionRecord>(b =>
            {
                b.ToTable("AbpPermissions");
                b.Property(x => x.GroupName).HasMaxLength(128);
                // ABP's mapping also makes Name unique for permission records.
                b.Property(x => x.Name).HasMaxLength(128);
            });
            builder.Entity<PermissionGroupDefinitionRecord>(b =>
            {
                b.ToTable("AbpPermissionGroups");
                b.Property(x => x.Name).HasMaxLength(128);
                b.HasIndex(x => x.Name).IsUnique();
            });
        }
    }
}

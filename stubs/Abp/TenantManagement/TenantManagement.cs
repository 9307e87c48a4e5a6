// Stand-in for Volo.Abp.TenantManagement.Domain and Volo.Abp.TenantManagement.EntityFrameworkCore:
// tenants, their connection strings and the table mappings.
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore.Modeling;
using Volo.Abp.Modularity;

namespace Volo.Abp.TenantManagement
{
    public class Tenant : FullAuditedAggregateRoot<Guid>
    {
        /// <summary>
        /// ABP's Tenant also has a normalized name and a ConnectionStrings collection; here
        /// connection strings are reached only through the foreign key.
        /// </summary>
        public string Name { get; set; }
    }

    public class TenantConnectionString
    {
        public Guid TenantId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}

namespace Volo.Abp.TenantManagement.EntityFrameworkCore
{
    [DependsOn(typeof(AbpEntityFrameworkCoreModule))]
    public class AbpTenantManagementEntityFrameworkCoreModule : AbpModule
    {
    }

    public interface ITenantManagementDbContext : IEfCoreDbContext
    {
        DbSet<Tenant> Tenants { get; }
        DbSet<TenantConnectionString> TenantConnectionStrings { get; }
    }

    public static class TenantManagementDbContextModelCreatingExtensions
    {
        public static void ConfigureTenantManagement(this ModelBuilder builder)
        {
            builder.Entity<Tenant>(b =>
            {
                b.ToTable("AbpTenants");
                b.ConfigureByConvention();
                // ABP's mapping also indexes the name.
                b.Property(x => x.Name).HasMaxLength(64);
                b.HasMany<TenantConnectionString>().WithOne().HasForeignKey(x => x.TenantId);
            });
            builder.Entity<TenantConnectionString>(b =>
            {
                b.ToTable("AbpTenantConnectionStrings");
                b.HasKey(x => new { x.TenantId, x.Name });
                b.Property(x => x.Name).HasMaxLength(64);
                b.Property(x => x.Value).HasMaxLength(1024);
            });
        }
    }
}

// Stand-in for Volo.Abp.Identity.Domain and Volo.Abp.Identity.EntityFrameworkCore: the identity entities
// with only the columns used, their table mappings, and the seeding of a tenant's admin user.
using System.Security.Cryptography;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore.Modeling;
using Volo.Abp.Guids;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.Identity
{
    public class IdentityUser : Entity<Guid>, IMultiTenant
    {
        public Guid? TenantId { get; set; }
        public string UserName { get; set; }
        public string NormalizedUserName { get; set; }
        public string Email { get; set; }
        public string NormalizedEmail { get; set; }
        public string? PasswordHash { get; set; }
    }

    public class IdentityRole : Entity<Guid>
    {
    }

    public class IdentityClaimType : Entity<Guid>
    {
    }

    public class OrganizationUnit : Entity<Guid>
    {
    }

    public class IdentitySecurityLog : Entity<Guid>
    {
    }

    public class IdentityLinkUser : Entity<Guid>
    {
    }

    public class IdentityUserDelegation : Entity<Guid>
    {
    }

    public class IdentitySession : Entity<Guid>
    {
    }

    public class OrganizationUnitRole
    {
        public Guid OrganizationUnitId { get; set; }
        public Guid RoleId { get; set; }
    }

    public class IdentityUserLogin
    {
        public Guid UserId { get; set; }
        public string LoginProvider { get; set; }
    }

    /// <summary>
    /// Inserts the admin row straight through the repository and adds no role; ABP's contributor
    /// goes through IIdentityDataSeeder and UserManager, which also creates an admin role.
    /// </summary>
    public class IdentityDataSeedContributor(IRepository<IdentityUser, Guid> userRepository, IGuidGenerator guidGenerator)
        : IDataSeedContributor, ITransientDependency
    {
        /// <summary>
        /// These defaults differ from the ones ABP's seeder uses.
        /// </summary>
        public const string AdminEmailDefaultValue = "admin@example.com";
        public const string AdminPasswordDefaultValue = "Admin_123456";

        public async Task SeedAsync(DataSeedContext context)
        {
            if (await userRepository.FindAsync(u => u.TenantId == context.TenantId && u.NormalizedUserName == "ADMIN") != null)
            {
                return;
            }

            var email = context["AdminEmail"] as string ?? AdminEmailDefaultValue;
            var password = context["AdminPassword"] as string ?? AdminPasswordDefaultValue;
            // Stores Base64 of the salt followed by the PBKDF2-SHA256 key, 48 bytes with no format
            // header, unlike the ASP.NET Core Identity hasher used by UserManager.
            var salt = RandomNumberGenerator.GetBytes(16);
            var hash = Rfc2898DeriveBytes.Pbkdf2(password, salt, 100_000, HashAlgorithmName.SHA256, 32);
            await userRepository.InsertAsync(new IdentityUser
            {
                Id = guidGenerator.Create(),
                TenantId = context.TenantId,
                UserName = "admin",
                NormalizedUserName = "ADMIN",
                Email = email,
                NormalizedEmail = email.ToUpperInvariant(),
                PasswordHash = Convert.ToBase64String([.. salt, .. hash])
            });
        }
    }
}

namespace Volo.Abp.Identity.EntityFrameworkCore
{
    [DependsOn(typeof(AbpEntityFrameworkCoreModule))]
    public class AbpIdentityEntityFrameworkCoreModule : AbpModule
    {
    }

    public interface IIdentityDbContext : IEfCoreDbContext
    {
        DbSet<IdentityUser> Users { get; }
        DbSet<IdentityRole> Roles { get; }
        DbSet<IdentityClaimType> ClaimTypes { get; }
        DbSet<OrganizationUnit> OrganizationUnits { get; }
        DbSet<IdentitySecurityLog> SecurityLogs { get; }
        DbSet<IdentityLinkUser> LinkUsers { get; }
        DbSet<IdentityUserDelegation> UserDelegations { get; }
        DbSet<IdentitySession> Sessions { get; }
    }

    public static class IdentityDbContextModelBuilderExtensions
    {
        public static void ConfigureIdentity(this ModelBuilder builder)
        {
            builder.Entity<IdentityUser>(b =>
            {
                b.ToTable("AbpUsers");
                b.ConfigureByConvention();
                b.Property(x => x.UserName).HasMaxLength(256);
                b.Property(x => x.NormalizedUserName).HasMaxLength(256);
                b.Property(x => x.Email).HasMaxLength(256);
                b.Property(x => x.NormalizedEmail).HasMaxLength(256);
                b.Property(x => x.PasswordHash).HasMaxLength(256);
            });
            builder.Entity<IdentityRole>().ToTable("AbpRoles");
            builder.Entity<IdentityClaimType>().ToTable("AbpClaimTypes");
            builder.Entity<OrganizationUnit>().ToTable("AbpOrganizationUnits");
            builder.Entity<IdentitySecurityLog>().ToTable("AbpSecurityLogs");
            builder.Entity<IdentityLinkUser>().ToTable("AbpLinkUsers");
            builder.Entity<IdentityUserDelegation>().ToTable("AbpUserDelegations");
            builder.Entity<IdentitySession>().ToTable("AbpSessions");
            builder.Entity<OrganizationUnitRole>(b =>
            {
                b.ToTable("AbpOrganizationUnitRoles");
                b.HasKey(x => new { x.OrganizationUnitId, x.RoleId });
                b.HasOne<OrganizationUnit>().WithMany().HasForeignKey(x => x.OrganizationUnitId);
                b.HasOne<IdentityRole>().WithMany().HasForeignKey(x => x.RoleId);
            });
            builder.Entity<IdentityUserLogin>(b =>
            {
                b.ToTable("AbpUserLogins");
                b.HasKey(x => new { x.UserId, x.LoginProvider });
                b.Property(x => x.LoginProvider).HasMaxLength(64);
                b.HasOne<IdentityUser>().WithMany().HasForeignKey(x => x.UserId);
            });
        }
    }
}

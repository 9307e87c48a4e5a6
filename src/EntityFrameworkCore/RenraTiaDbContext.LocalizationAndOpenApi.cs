/*
 * Maps two groups of entities onto the database inside the partial RenraTiaDbContext: interface
 * languages with their translated texts, and API clients with their per-call logs. Each private
 * method registers tables, column lengths and indexes on the ModelBuilder it is given, so both
 * must run while the model is being built. ConfigureByConvention applies ABP's standard mapping
 * for inherited base properties before the custom rules.
 */
using RenraTia.Localization;
using RenraTia.Platform.OpenApi;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore.Modeling;
using Volo.Abp.Identity.EntityFrameworkCore;
using Volo.Abp.TenantManagement.EntityFrameworkCore;

namespace RenraTia.EntityFrameworkCore;

public partial class RenraTiaDbContext : AbpDbContext<RenraTiaDbContext>, ITenantManagementDbContext, IIdentityDbContext
{
    private void ConfigureLocalizationMappings(ModelBuilder builder)
    {
        builder.Entity<AppLanguage>(b =>
        {
            b.ToTable("AppLanguages");
            b.ConfigureByConvention();

            b.Property(x => x.CultureName).IsRequired().HasMaxLength(32);
            b.Property(x => x.DisplayName).IsRequired().HasMaxLength(128);

            // Unique, so each culture name maps to exactly one language row.
            b.HasIndex(x => x.CultureName).IsUnique();
            b.HasIndex(x => x.IsEnabled);
        });

        builder.Entity<AppLocalizationText>(b =>
        {
            b.ToTable("AppLocalizationTexts");
            b.ConfigureByConvention();

            b.Property(x => x.ResourceName).IsRequired().HasMaxLength(64);
            b.Property(x => x.CultureName).IsRequired().HasMaxLength(32);
            b.Property(x => x.Name).IsRequired().HasMaxLength(256);
            // No max length is set, so the translated value is stored as unbounded text.
            b.Property(x => x.Value).IsRequired();

            // Allows one row per resource, culture and name; for example, a second ("Default",
            // "en", "Welcome") row fails on this named index.
            b.HasIndex(x => new { x.ResourceName, x.CultureName, x.Name })
                .IsUnique()
                .AreNullsDistinct(false)
                .HasDatabaseName("UX_AppLocalizationTexts_Key");
            b.HasIndex(x => new { x.ResourceName, x.CultureName });
        });
    }

    private void ConfigureOpenApiMappings(ModelBuilder builder)
    {
        builder.Entity<ApiClient>(b =>
        {
            b.ToTable("AppApiClients");
            b.ConfigureByConvention();
            b.Property(x => x.Name).IsRequired().HasMaxLength(128);
            b.Property(x => x.KeyId).IsRequired().HasMaxLength(32);
            b.Property(x => x.SecretHash).IsRequired().HasMaxLength(128);
            b.Property(x => x.Description).HasMaxLength(512);
            b.Property(x => x.AllowedIps).HasMaxLength(512);
            b.Property(x => x.Scopes).HasMaxLength(1024);
            // Unique key id means a lookup by KeyId yields at most one client; its 32-character
            // limit matches ApiCallLog.KeyId.
            b.HasIndex(x => x.KeyId).IsUnique();
        });

        builder.Entity<ApiCallLog>(b =>
        {
            b.ToTable("AppApiCallLogs");
            b.ConfigureByConvention();
            b.Property(x => x.KeyId).HasMaxLength(32);
            b.Property(x => x.ClientName).HasMaxLength(128);
            b.Property(x => x.Method).HasMaxLength(16);
            b.Property(x => x.Path).HasMaxLength(512);
            b.Property(x => x.IpAddress).HasMaxLength(64);
            b.Property(x => x.FailReason).HasMaxLength(256);
            b.HasIndex(x => x.CreationTime);
            // Serves queries filtered by key and bounded or ordered by time, while the
            // CreationTime index alone covers time queries across all keys.
            b.HasIndex(x => new { x.KeyId, x.CreationTime });
        });
    }
}

// Stand-in for Volo.Abp.EntityFrameworkCore (Modeling): maps the columns of the ABP entity bases and
// the extra properties registered with ObjectExtensionManager, for one entity.
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using Volo.Abp.ObjectExtending;

namespace Volo.Abp.EntityFrameworkCore.Modeling;

public static class AbpEntityTypeBuilderExtensions
{
    private static readonly (Type Interface, string Name)[] AuditColumns =
    [
        (typeof(IHasCreationTime), "CreationTime"),
        (typeof(ICreationAudited), "CreatorId"),
        (typeof(IAudited), "LastModificationTime"),
        (typeof(IAudited), "LastModifierId"),
        (typeof(IFullAudited), "DeleterId"),
        (typeof(IFullAudited), "DeletionTime"),
        (typeof(IMultiTenant), "TenantId"),
    ];

    public static void ConfigureByConvention(this EntityTypeBuilder b)
    {
        var type = b.Metadata.ClrType;
        if (typeof(IHasExtraProperties).IsAssignableFrom(type))
        {
            // Extra properties mapped to columns of their own stay out of the JSON.
            var mapped = ObjectExtensionManager.Instance.EfCoreMappings.Where(m => m.EntityType == type).Select(m => m.PropertyName).ToArray();
            // This stub fixes the column type to text and marks the column required; ABP sets
            // neither and leaves the type to the database provider.
            b.Property<ExtraPropertyDictionary>("ExtraProperties").HasColumnName("ExtraProperties")
                .HasColumnType("text").IsRequired().HasConversion(
                    new ValueConverter<ExtraPropertyDictionary, string>(d => ToJson(d, mapped), s => FromJson(s)),
                    new ValueComparer<ExtraPropertyDictionary>((x, y) => ToJson(x, mapped) == ToJson(y, mapped), d => ToJson(d, mapped).GetHashCode(), d => FromJson(ToJson(d, mapped))));
        }

        if (typeof(IHasConcurrencyStamp).IsAssignableFrom(type))
        {
            b.Property<string>("ConcurrencyStamp").HasColumnName("ConcurrencyStamp").HasMaxLength(40).IsConcurrencyToken();
        }

        if (typeof(ISoftDelete).IsAssignableFrom(type))
        {
            b.Property<bool>("IsDeleted").HasColumnName("IsDeleted").HasDefaultValue(false);
        }

        // Columns here are keyed on the broad IAudited and IFullAudited interfaces, while ABP keys
        // each column on its own narrower interface, such as IHasModificationTime.
        foreach (var (_, name) in AuditColumns.Where(c => c.Interface.IsAssignableFrom(type)))
        {
            b.Property(name).HasColumnName(name);
        }

        foreach (var mapping in ObjectExtensionManager.Instance.EfCoreMappings.Where(m => m.EntityType == type))
        {
            mapping.BuildAction?.Invoke(b, b.Property(mapping.PropertyType, mapping.PropertyName));
        }
    }

    private static string ToJson(ExtraPropertyDictionary value, string[] mapped) =>
        JsonSerializer.Serialize(value.Where(p => !mapped.Contains(p.Key)).ToDictionary());

    private static ExtraPropertyDictionary FromJson(string value) =>
        string.IsNullOrEmpty(value) ? new() : JsonSerializer.Deserialize<ExtraPropertyDictionary>(value) ?? new();
}

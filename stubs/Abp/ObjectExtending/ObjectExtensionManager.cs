// Stand-in for Volo.Abp.ObjectExtending (ObjectExtensionManager) and for MapEfCoreProperty of
// Volo.Abp.EntityFrameworkCore: extra properties mapped as real columns by ConfigureByConvention.
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;

namespace Volo.Abp.ObjectExtending;

internal record EfCorePropertyMapping(
    Type EntityType,
    Type PropertyType,
    string PropertyName,
    Action<EntityTypeBuilder, PropertyBuilder>? BuildAction);

public class ObjectExtensionManager
{
    public static ObjectExtensionManager Instance { get; } = new();

    internal List<EfCorePropertyMapping> EfCoreMappings { get; } = new();
}

public static class EfCoreObjectExtensionManagerExtensions
{
    public static ObjectExtensionManager MapEfCoreProperty<TEntity, TProperty>(
        this ObjectExtensionManager objectExtensionManager,
        string propertyName,
        Action<EntityTypeBuilder, PropertyBuilder>? entityTypeAndPropertyBuildAction)
        where TEntity : IHasExtraProperties, IEntity
    {
        // ABP adds or updates an extension property here; this only appends, so a name mapped
        // twice is listed twice.
        objectExtensionManager.EfCoreMappings.Add(
            new(typeof(TEntity), typeof(TProperty), propertyName, entityTypeAndPropertyBuildAction));
        return objectExtensionManager;
    }
}

// HideProperty: the column stays mapped; the property is marked so entity-change auditing leaves it out.
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace RenraTia.EntityFrameworkCore;

public static class EntityTypeBuilderExtensions
{
    public static void HideProperty<TEntity, TProperty>(this EntityTypeBuilder<TEntity> builder, Expression<Func<TEntity, TProperty>> property)
        where TEntity : class
        => builder.Property(property).HasAnnotation("RenraTia:Hidden", true);
}

// Stand-in for Volo.Abp.EntityFrameworkCore: the base context that maps the ABP base properties,
// filters rows by tenant and soft delete, and stamps audit values on save.
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.EntityFrameworkCore.Modeling;
using Volo.Abp.MultiTenancy;
using Volo.Abp.ObjectExtending;

namespace Volo.Abp.EntityFrameworkCore;

public interface IEfCoreDbContext
{
    DbSet<TEntity> Set<TEntity>() where TEntity : class;

    Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}

public abstract class AbpDbContext<TDbContext> : DbContext, IEfCoreDbContext
    where TDbContext : DbContext
{
    private static readonly MethodInfo ConfigureFiltersMethod =
        typeof(AbpDbContext<TDbContext>).GetMethod(nameof(ConfigureFilters), BindingFlags.Instance | BindingFlags.NonPublic)!;

    // Set by AddAbpDbContext; without it (design time) the context acts for the host.
    public ICurrentTenant? CurrentTenant { get; set; }

    // Read by the query filters at query time, so one cached model serves every tenant.
    protected Guid? CurrentTenantId => CurrentTenant?.Id;

    protected AbpDbContext(DbContextOptions<TDbContext> options)
        : base(options)
    {
        ChangeTracker.Tracked += (_, e) =>
        {
            if (e.FromQuery)
            {
                CopyExtraProperties(e.Entry, toColumns: false);
            }
        };
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);
        var entityTypes = modelBuilder.Model.GetEntityTypes()
            .Where(t => t.BaseType == null && !t.IsOwned() && typeof(IEntity).IsAssignableFrom(t.ClrType))
            .ToList();
        foreach (var entityType in entityTypes)
        {
            modelBuilder.Entity(entityType.ClrType).ConfigureByConvention();
        }
    }

    // The filters go on when the model is finished, so entity types that a module's Configure* call
    // adds after this OnModelCreating get them too.
    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        base.ConfigureConventions(configurationBuilder);
        configurationBuilder.Conventions.Add(_ => new QueryFilterConvention(this));
    }

    private sealed class QueryFilterConvention(AbpDbContext<TDbContext> context) : IModelFinalizingConvention
    {
        public void ProcessModelFinalizing(IConventionModelBuilder modelBuilder, IConventionContext<IConventionModelBuilder> _)
        {
            foreach (var entityType in modelBuilder.Metadata.GetEntityTypes().Where(t => t.BaseType == null && !t.IsOwned()).ToList())
            {
                ConfigureFiltersMethod.MakeGenericMethod(entityType.ClrType).Invoke(context, [entityType.Builder]);
            }
        }
    }

    /// <summary>
    /// These filters cannot be switched off, unlike ABP's, which IDataFilter can disable, for
    /// example to read soft-deleted rows.
    /// </summary>
    private void ConfigureFilters<TEntity>(IConventionEntityTypeBuilder builder) where TEntity : class
    {
        var softDelete = typeof(ISoftDelete).IsAssignableFrom(typeof(TEntity));
        var multiTenant = typeof(IMultiTenant).IsAssignableFrom(typeof(TEntity));
        if (!softDelete && !multiTenant)
        {
            return;
        }

        Expression<Func<TEntity, bool>> filter = softDelete && multiTenant
            ? e => !EF.Property<bool>(e, "IsDeleted") && EF.Property<Guid?>(e, "TenantId") == CurrentTenantId
            : softDelete
                ? e => !EF.Property<bool>(e, "IsDeleted")
                : e => EF.Property<Guid?>(e, "TenantId") == CurrentTenantId;
        builder.HasQueryFilter(filter);
    }

    public override int SaveChanges(bool acceptAllChangesOnSuccess)
    {
        ApplyAbpConcepts();
        return base.SaveChanges(acceptAllChangesOnSuccess);
    }

    public override Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
    {
        ApplyAbpConcepts();
        return base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
    }

    // Extra properties mapped to columns (ObjectExtensionManager) are saved to and loaded from them.
    private static void CopyExtraProperties(EntityEntry entry, bool toColumns)
    {
        if (entry.Entity is not IHasExtraProperties entity)
        {
            return;
        }

        foreach (var mapping in ObjectExtensionManager.Instance.EfCoreMappings.Where(m => m.EntityType == entry.Metadata.ClrType))
        {
            var property = entry.Property(mapping.PropertyName);
            if (!toColumns)
            {
                entity.ExtraProperties[mapping.PropertyName] = property.CurrentValue;
            }
            else if (entity.ExtraProperties.TryGetValue(mapping.PropertyName, out var value))
            {
                property.CurrentValue = value;
            }
        }
    }

    /// <summary>
    /// Stamps only times, TenantId, IsDeleted and ConcurrencyStamp; ABP's context also fills
    /// CreatorId, LastModifierId and DeleterId from the current user and publishes entity events,
    /// so those ids stay null here.
    /// </summary>
    private void ApplyAbpConcepts()
    {
        var now = DateTime.UtcNow;
        foreach (var entry in ChangeTracker.Entries().ToList())
        {
            if (entry.State != EntityState.Deleted)
            {
                CopyExtraProperties(entry, toColumns: true);
            }

            if (entry.State == EntityState.Added)
            {
                if (entry.Entity is IHasCreationTime created && created.CreationTime == default)
                {
                    created.CreationTime = now;
                }

                if (entry.Entity is IMultiTenant { TenantId: null })
                {
                    entry.Property("TenantId").CurrentValue = CurrentTenantId;
                }
            }
            else if (entry.State == EntityState.Deleted && entry.Entity is ISoftDelete)
            {
                entry.State = EntityState.Modified;
                entry.Property("IsDeleted").CurrentValue = true;
                if (entry.Entity is IFullAudited deleted)
                {
                    deleted.DeletionTime = now;
                }
            }

            if (entry.State == EntityState.Modified)
            {
                if (entry.Entity is IAudited modified)
                {
                    modified.LastModificationTime = now;
                }

                if (entry.Entity is IHasConcurrencyStamp stamped)
                {
                    stamped.ConcurrencyStamp = Guid.NewGuid().ToString("N");
                }
            }
        }
    }
}

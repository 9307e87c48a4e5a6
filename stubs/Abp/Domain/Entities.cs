// Stand-in for Volo.Abp.Ddd.Domain (Volo.Abp.Domain.Entities, .Auditing), Volo.Abp.Data and
// Volo.Abp.MultiTenancy.Abstractions: the entity base classes and the interfaces whose columns
// AbpDbContext maps and stamps.
using System.Collections.Generic;
using Volo.Abp.Data;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.Data
{
    public class ExtraPropertyDictionary : Dictionary<string, object?>
    {
    }

    public interface IHasExtraProperties
    {
        ExtraPropertyDictionary ExtraProperties { get; }
    }

    public interface IHasConcurrencyStamp
    {
        string ConcurrencyStamp { get; set; }
    }
}

namespace Volo.Abp.MultiTenancy
{
    public interface IMultiTenant
    {
        Guid? TenantId { get; }
    }
}

namespace Volo.Abp.Domain.Entities
{
    /// <summary>
    /// Declares no members, unlike ABP's IEntity, which declares GetKeys.
    /// </summary>
    public interface IEntity
    {
    }

    public interface IEntity<TKey> : IEntity
    {
        TKey Id { get; }
    }

    public abstract class Entity : IEntity
    {
    }

    public abstract class Entity<TKey> : Entity, IEntity<TKey>
    {
        /// <summary>
        /// Public setter here; ABP's Entity&lt;TKey&gt; keeps the setter of Id protected.
        /// </summary>
        public virtual TKey Id { get; set; } = default!;
    }

    public interface IAggregateRoot : IEntity
    {
    }

    /// <summary>
    /// No domain event lists here, unlike ABP's AggregateRoot, which can queue local and
    /// distributed events.
    /// </summary>
    public abstract class AggregateRoot<TKey> : Entity<TKey>, IAggregateRoot, IHasExtraProperties, IHasConcurrencyStamp
    {
        public virtual ExtraPropertyDictionary ExtraProperties { get; protected set; } = new();

        public virtual string ConcurrencyStamp { get; set; } = Guid.NewGuid().ToString("N");
    }
}

namespace Volo.Abp.Domain.Entities.Auditing
{
    public interface IHasCreationTime
    {
        DateTime CreationTime { get; set; }
    }

    public interface ICreationAudited : IHasCreationTime
    {
        Guid? CreatorId { get; set; }
    }

    public interface IAudited : ICreationAudited
    {
        DateTime? LastModificationTime { get; set; }
        Guid? LastModifierId { get; set; }
    }

    public interface IFullAudited : IAudited, ISoftDelete
    {
        Guid? DeleterId { get; set; }
        DateTime? DeletionTime { get; set; }
    }

    public abstract class CreationAuditedEntity<TKey> : Entity<TKey>, ICreationAudited
    {
        public virtual DateTime CreationTime { get; set; }
        public virtual Guid? CreatorId { get; set; }
    }

    public abstract class AuditedEntity<TKey> : CreationAuditedEntity<TKey>, IAudited
    {
        public virtual DateTime? LastModificationTime { get; set; }
        public virtual Guid? LastModifierId { get; set; }
    }

    public abstract class FullAuditedEntity<TKey> : AuditedEntity<TKey>, IFullAudited
    {
        public virtual bool IsDeleted { get; set; }
        public virtual Guid? DeleterId { get; set; }
        public virtual DateTime? DeletionTime { get; set; }
    }

    public abstract class CreationAuditedAggregateRoot<TKey> : AggregateRoot<TKey>, ICreationAudited
    {
        public virtual DateTime CreationTime { get; set; }
        public virtual Guid? CreatorId { get; set; }
    }

    public abstract class AuditedAggregateRoot<TKey> : CreationAuditedAggregateRoot<TKey>, IAudited
    {
        public virtual DateTime? LastModificationTime { get; set; }
        public virtual Guid? LastModifierId { get; set; }
    }

    public abstract class FullAuditedAggregateRoot<TKey> : AuditedAggregateRoot<TKey>, IFullAudited
    {
        public virtual bool IsDeleted { get; set; }
        public virtual Guid? DeleterId { get; set; }
        public virtual DateTime? DeletionTime { get; set; }
    }
}

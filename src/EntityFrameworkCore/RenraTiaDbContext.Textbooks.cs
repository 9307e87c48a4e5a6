/*
 * Maps the textbook catalogue, system dictionaries and stored file records onto database tables
 * for EF Core. Publishers and subjects feed textbooks, textbooks feed volumes, and volumes feed
 * units, with each unit also pointing straight at its textbook and subject. Most links use
 * NoAction, so the database refuses a hard delete of a parent row that other rows still point at
 * instead of cascading it. Each entity first gets ABP's conventional setup, then its own lengths,
 * required columns and indexes.
 */
using RenraTia.TextbookInfo;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using System;
using Volo.Abp.BackgroundJobs.EntityFrameworkCore;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using System.Linq.Expressions;
using Volo.Abp.EntityFrameworkCore.Modeling;
using RenraTia.AppFileDescriptors;
using RenraTia.BasicConfiguration;
using Volo.Abp.AuditLogging.EntityFrameworkCore;
using Volo.Abp.BlobStoring.Database.EntityFrameworkCore;
using Volo.Abp.FeatureManagement.EntityFrameworkCore;
using Volo.Abp.Identity.EntityFrameworkCore;
using Volo.Abp.OpenIddict.EntityFrameworkCore;
using Volo.Abp.PermissionManagement.EntityFrameworkCore;
using Volo.Abp.SettingManagement.EntityFrameworkCore;
using Volo.Abp.TenantManagement.EntityFrameworkCore;
namespace RenraTia.EntityFrameworkCore;

public partial class RenraTiaDbContext : AbpDbContext<RenraTiaDbContext>, ITenantManagementDbContext, IIdentityDbContext
{
    /// <summary>
    /// Every relationship is declared from the child side with no navigation properties, so only
    /// the foreign key columns link the tables.
    /// </summary>
    private void ConfigureTextbookMappings(ModelBuilder builder)
    {
        // 出版社表配置
        builder.Entity<PublishingHouse>(b =>
        {
            b.ToTable("AppPublishingHouses");
            // Runs before the custom rules so ABP's standard columns, such as tenant, audit and
            // soft-delete fields, are mapped for whatever base types the entity uses.
            b.ConfigureByConvention();
            b.Property(x => x.Name).IsRequired().HasMaxLength(255);
            b.Property(x => x.Description).HasMaxLength(500);
            // Supports ordering and filtering publishers by Sort without a full scan.
            b.HasIndex(x => x.Sort);
        });
        // 学科表配置
        builder.Entity<Subject>(b =>
        {
            b.ToTable("AppSubjects");
            b.ConfigureByConvention();
            b.Property(x => x.Title).IsRequired().HasMaxLength(255);
            b.Property(x => x.Description).HasMaxLength(500);
        });
        // 教材表配置
        builder.Entity<Textbook>(b =>
        {
            b.ToTable("AppTextbooks");
            b.ConfigureByConvention();
            b.Property(x => x.Name).IsRequired().HasMaxLength(255);
            b.Property(x => x.ShortName).IsRequired().HasMaxLength(255);
            b.Property(x => x.Description).HasMaxLength(500);
            b.Property(x => x.StageId);
            // Both parents are required, and NoAction means a subject or publisher that still has
            // textbooks cannot be hard-deleted.
            b.HasOne<Subject>().WithMany().IsRequired().HasForeignKey(x => x.SubjectId).OnDelete(DeleteBehavior.NoAction);
            b.HasOne<PublishingHouse>().WithMany().IsRequired().HasForeignKey(x => x.PublishingHouseId).OnDelete(DeleteBehavior.NoAction);
            b.HasIndex(x => x.SubjectId);
            b.HasIndex(x => x.PublishingHouseId);
        });
        // 分册表配置（教材册次）
        builder.Entity<Volume>(b =>
        {
            b.ToTable("AppVolumes");
            b.ConfigureByConvention();
            b.Property(x => x.Name).IsRequired().HasMaxLength(255);
            b.Property(x => x.ShortName).IsRequired().HasMaxLength(255);
            b.Property(x => x.Description).HasMaxLength(500);
            b.HasOne<Textbook>().WithMany().IsRequired().HasForeignKey(x => x.TextbookId).OnDelete(DeleteBehavior.NoAction);
            // The subject is optional here and uses SetNull, so deleting a subject clears
            // SubjectId on its volumes rather than blocking the delete as it does for textbooks
            // and units.
            b.HasOne<Subject>().WithMany().HasForeignKey(x => x.SubjectId).OnDelete(DeleteBehavior.SetNull);
            b.HasIndex(x => x.TextbookId);
        });
        // 单元表配置
        builder.Entity<Unit>(b =>
        {
            b.ToTable("AppUnits");
            b.ConfigureByConvention();
            b.Property(x => x.Name).IsRequired().HasMaxLength(255);
            b.Property(x => x.ShortName).IsRequired().HasMaxLength(255);
            b.Property(x => x.Title).HasMaxLength(255);
            b.Property(x => x.Description).HasMaxLength(500);
            b.HasOne<Volume>().WithMany().IsRequired().HasForeignKey(x => x.VolumeId).OnDelete(DeleteBehavior.NoAction);
            // A unit stores its volume, textbook and subject separately, and this mapping does not
            // check that they match the volume's own textbook and subject.
            b.HasOne<Textbook>().WithMany().IsRequired().HasForeignKey(x => x.TextbookId).OnDelete(DeleteBehavior.NoAction);
            b.HasOne<Subject>().WithMany().IsRequired().HasForeignKey(x => x.SubjectId).OnDelete(DeleteBehavior.NoAction);
            b.HasIndex(x => x.VolumeId);
            b.HasIndex(x => x.TextbookId);
        });
        // 租户-教材授权表配置
        builder.Entity<TenantTextbookGrant>(b =>
        {
            b.ToTable("AppTenantTextbookGrants");
            b.ConfigureByConvention();
            // For example, tenant A may hold only one live grant for textbook T, but once that
            // grant is soft-deleted a new grant for A and T can be inserted.
            b.HasIndex(x => new { x.TenantId, x.TextbookId })
             .IsUnique()
             .HasFilter("\"IsDeleted\" = false");
        });

        builder.Entity<SysDictType>(b =>
        {
            b.ToTable("AppSysDictType");
            b.ConfigureByConvention();
            b.Property(q => q.dictName).IsRequired().HasMaxLength(100);
            b.Property(q => q.dictType).IsRequired().HasMaxLength(100);
            b.Property(q => q.status).IsRequired().HasMaxLength(1);
            b.Property(q => q.type).IsRequired().HasMaxLength(20);
            b.Property(q => q.remark).IsRequired().HasMaxLength(500);
            // IsRequired on a string makes the column NOT NULL, so an empty remark or SQL must be
            // saved as an empty string, not null.
            b.Property(q => q.customSql).IsRequired().HasMaxLength(500);
            b.HasIndex(x => x.dictType);
        });

        builder.Entity<SysDictData>(b =>
        {
            b.ToTable("AppSysDictData");
            b.ConfigureByConvention();
            b.Property(q => q.dictLabel).IsRequired().HasMaxLength(100);
            b.Property(q => q.dictValue).IsRequired().HasMaxLength(100);
            b.Property(q => q.dictType).IsRequired().HasMaxLength(100);
            b.Property(q => q.cssClass).IsRequired().HasMaxLength(100);
            b.Property(q => q.listClass).IsRequired().HasMaxLength(100);
            b.Property(q => q.isDefault).IsRequired().HasMaxLength(1);
            b.Property(q => q.status).IsRequired().HasMaxLength(1);
            b.Property(q => q.remark).IsRequired().HasMaxLength(500);
            b.Property(q => q.langKey).IsRequired().HasMaxLength(50);
            // Each data row links to its type by id and also keeps the type code as text in
            // dictType.
            b.HasOne<SysDictType>().WithMany().IsRequired().HasForeignKey(x => x.SysDictTypeId).OnDelete(DeleteBehavior.NoAction);
            // Serves loading one dictionary type's entries in dictSort order.
            b.HasIndex(x => new { x.dictType, x.dictSort });
        });

        builder.Entity<AppFileDescriptor>(b =>
        {
            b.ToTable("AppFileDescriptors");
            b.ConfigureByConvention();
            b.Property(x => x.Name).IsRequired().HasMaxLength(AppFileDescriptorConsts.MaxNameLength);
            b.Property(x => x.MimeType).IsRequired().HasMaxLength(AppFileDescriptorConsts.MaxMimeTypeLength);
            // BlobName, ContentHash and StorageProvider are not required, so a record can exist
            // before its content is stored.
            b.Property(x => x.BlobName).HasMaxLength(64);
            b.Property(x => x.ContentHash).HasMaxLength(64);
            b.Property(x => x.StorageProvider).HasMaxLength(32);
            // Lets code look up a tenant's file with the same hash and size, but the index is not
            // unique, so duplicates remain allowed.
            b.HasIndex(x => new { x.TenantId, x.ContentHash, x.Size });
        });
    }
}

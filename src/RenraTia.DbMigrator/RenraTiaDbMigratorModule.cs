/*
 * Empty ABP module; its DependsOn brings RenraTiaEntityFrameworkCoreModule and its registrations
 * into the migrator.
 */
using RenraTia.EntityFrameworkCore;
using Volo.Abp.Modularity;

namespace RenraTia.DbMigrator;

[DependsOn(typeof(RenraTiaEntityFrameworkCoreModule))]
public class RenraTiaDbMigratorModule : AbpModule
{
}

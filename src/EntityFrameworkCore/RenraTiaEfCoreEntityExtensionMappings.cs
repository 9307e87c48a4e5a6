/*
 * Registers, once per process, the EF Core mapping for an extra string property Code on the
 * tenant-management Tenant entity, limiting its column to 16 characters. Configure may be called
 * several times, from the module's PreConfigureServices and from the design-time factory. The
 * global-feature and module-extension configurators run on every call, while OneTimeRunner lets
 * the property mapping be added only on the first. It has to run before the model is first built,
 * or the column is missing from the model and its migrations.
 */
using RenraTia.MultiTenancy;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Volo.Abp.Identity;
using Volo.Abp.MultiTenancy;
using Volo.Abp.ObjectExtending;
using Volo.Abp.TenantManagement;
using Volo.Abp.Threading;

namespace RenraTia.EntityFrameworkCore;

public static class RenraTiaEfCoreEntityExtensionMappings
{
    private static readonly OneTimeRunner OneTimeRunner = new OneTimeRunner();

    public static void Configure()
    {
        RenraTiaGlobalFeatureConfigurator.Configure();
        RenraTiaModuleExtensionConfigurator.Configure();

        OneTimeRunner.Run(() =>
        {
            /* You can configure extra properties for the
             * entities defined in the modules used by your application.
             *
             * This class can be used to map these extra properties to table fields in the database.
             *
             * USE THIS CLASS ONLY TO CONFIGURE EF CORE RELATED MAPPING.
             * USE RenraTiaModuleExtensionConfigurator CLASS (in the Domain.Shared project)
             * FOR A HIGH LEVEL API TO DEFINE EXTRA PROPERTIES TO ENTITIES OF THE USED MODULES
             *
             * See the documentation for more:
             * https://docs.abp.io/en/abp/latest/Customizing-Application-Modules-Extending-Entities
             */

            ObjectExtensionManager.Instance
                .MapEfCoreProperty<Tenant, string>(
                    "Code",
                    (entityBuilder, propertyBuilder) =>
                    {
                        // Only the maximum length is configured here; other column rules for Code
                        // come from elsewhere.
                        propertyBuilder.HasMaxLength(16);
                    }
                );
        });
    }
}

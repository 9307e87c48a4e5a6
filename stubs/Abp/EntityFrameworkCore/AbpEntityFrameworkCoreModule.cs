// Stand-in for Volo.Abp.EntityFrameworkCore: loading this module makes ABP register the stand-in's
// services (current tenant, unit of work, data seeder …) by convention.
using Volo.Abp.Modularity;

namespace Volo.Abp.EntityFrameworkCore;

public class AbpEntityFrameworkCoreModule : AbpModule
{
}

// Stand-in for Volo.Abp.Data: the data seeder, which runs every seed contributor for one tenant.
using Volo.Abp.DependencyInjection;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.Data;

public class DataSeedContext(Guid? tenantId = null)
{
    public Guid? TenantId { get; set; } = tenantId;

    public Dictionary<string, object?> Properties { get; } = new();

    public object? this[string name] => Properties.GetValueOrDefault(name);

    public virtual DataSeedContext WithProperty(string key, object value)
    {
        Properties[key] = value;
        return this;
    }
}

public interface IDataSeedContributor
{
    Task SeedAsync(DataSeedContext context);
}

public interface IDataSeeder
{
    Task SeedAsync(DataSeedContext context);
}

public class DataSeeder(IEnumerable<IDataSeedContributor> contributors, ICurrentTenant currentTenant) : IDataSeeder, ITransientDependency
{
    /// <summary>
    /// Runs in the caller's scope, unlike ABP's DataSeeder, which creates a new scope and unit of
    /// work.
    /// </summary>
    public async Task SeedAsync(DataSeedContext context)
    {
        using (currentTenant.Change(context.TenantId))
        {
            foreach (var contributor in contributors)
            {
                await contributor.SeedAsync(context);
            }
        }
    }
}

// Stand-in for Volo.Abp.TenantManagement.Domain (ITenantRepository) and its EF Core repository.
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Volo.Abp.TenantManagement
{
    public interface ITenantRepository
    {
        Task<Tenant?> FindAsync(Guid id, bool includeDetails = true, CancellationToken cancellationToken = default);
    }
}

namespace Volo.Abp.TenantManagement.EntityFrameworkCore
{
    public class EfCoreTenantRepository<TDbContext>(IDbContextProvider<TDbContext> dbContextProvider)
        : EfCoreRepository<TDbContext, Tenant, Guid>(dbContextProvider), ITenantRepository
        where TDbContext : IEfCoreDbContext
    {
        /// <summary>
        /// includeDetails is ignored; ABP's repository loads the tenant's connection strings when
        /// it is true.
        /// </summary>
        public async Task<Tenant?> FindAsync(Guid id, bool includeDetails = true, CancellationToken cancellationToken = default) =>
            await (await GetDbSetAsync()).FirstOrDefaultAsync(t => t.Id == id, cancellationToken);
    }
}

// Stand-in for Volo.Abp.EntityFrameworkCore and Volo.Abp.EntityFrameworkCore.PostgreSql: the DI
// registration of an ABP context (scoped, on the current tenant's connection string), its provider
// options and default repositories.
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Npgsql;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore.DependencyInjection;
using Volo.Abp.MultiTenancy;
using Volo.Abp.TenantManagement;
using Volo.Abp.TenantManagement.EntityFrameworkCore;

namespace Volo.Abp.EntityFrameworkCore
{
    public class AbpDbContextOptions
    {
        internal Action<DbContextOptionsBuilder, string?>? ConfigureProvider { get; set; }
    }

    public static class AbpDbContextOptionsPostgreSqlExtensions
    {
        public static void UseNpgsql(this AbpDbContextOptions options)
        {
            options.ConfigureProvider = (builder, connectionString) => builder.UseNpgsql(connectionString);
        }
    }

    public interface IDbContextProvider<TDbContext> where TDbContext : IEfCoreDbContext
    {
        Task<TDbContext> GetDbContextAsync();
    }

    public class DbContextProvider<TDbContext>(IServiceProvider serviceProvider) : IDbContextProvider<TDbContext>
        where TDbContext : IEfCoreDbContext
    {
        /// <summary>
        /// Hands out the scope's context; ABP's provider takes it from the current unit of work.
        /// </summary>
        public Task<TDbContext> GetDbContextAsync() => Task.FromResult(serviceProvider.GetRequiredService<TDbContext>());
    }
}

namespace Volo.Abp.EntityFrameworkCore.DependencyInjection
{
    public interface IAbpDbContextRegistrationOptionsBuilder
    {
        void AddDefaultRepositories(bool includeAllEntities = false);

        void AddRepository<TEntity, TRepository>();
    }

    internal class AbpDbContextRegistrationOptionsBuilder<TDbContext>(IServiceCollection services) : IAbpDbContextRegistrationOptionsBuilder
        where TDbContext : AbpDbContext<TDbContext>
    {
        public void AddDefaultRepositories(bool includeAllEntities = false)
        {
            foreach (var property in typeof(TDbContext).GetProperties())
            {
                if (!property.PropertyType.IsGenericType || property.PropertyType.GetGenericTypeDefinition() != typeof(DbSet<>))
                {
                    continue;
                }

                var entityType = property.PropertyType.GetGenericArguments()[0];
                var keyType = entityType.GetInterfaces()
                    .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEntity<>))
                    ?.GetGenericArguments()[0];
                if (keyType != null && (includeAllEntities || typeof(IAggregateRoot).IsAssignableFrom(entityType)))
                {
                    // Only IRepository<TEntity, TKey> is registered; ABP also registers the
                    // read-only and basic repository interfaces.
                    services.TryAddTransient(
                        typeof(IRepository<,>).MakeGenericType(entityType, keyType),
                        typeof(EfCoreRepository<,,>).MakeGenericType(typeof(TDbContext), entityType, keyType));
                }
            }
        }

        /// <summary>
        /// Ignores TEntity and adds TRepository for itself and each interface it implements; ABP
        /// instead records it as the custom repository for TEntity.
        /// </summary>
        public void AddRepository<TEntity, TRepository>()
        {
            services.AddTransient(typeof(TRepository));
            foreach (var serviceType in typeof(TRepository).GetInterfaces())
            {
                services.AddTransient(serviceType, typeof(TRepository));
            }
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class AbpEfCoreServiceCollectionExtensions
    {
        public static IServiceCollection AddAbpDbContext<TDbContext>(
            this IServiceCollection services,
            Action<IAbpDbContextRegistrationOptionsBuilder>? optionsBuilder = null)
            where TDbContext : AbpDbContext<TDbContext>
        {
            services.AddScoped(serviceProvider =>
            {
                var builder = new DbContextOptionsBuilder<TDbContext>();
                serviceProvider.GetRequiredService<IOptions<AbpDbContextOptions>>().Value
                    .ConfigureProvider?.Invoke(builder, GetConnectionString(serviceProvider));
                var dbContext = ActivatorUtilities.CreateInstance<TDbContext>(serviceProvider, builder.Options);
                dbContext.CurrentTenant = serviceProvider.GetRequiredService<ICurrentTenant>();
                return dbContext;
            });
            services.AddScoped<IEfCoreDbContext>(serviceProvider => serviceProvider.GetRequiredService<TDbContext>());
            services.TryAddTransient(typeof(IDbContextProvider<>), typeof(DbContextProvider<>));
            if (typeof(TDbContext).GetProperties().Any(p => p.PropertyType == typeof(DbSet<Tenant>)))
            {
                services.AddTransient<ITenantRepository, EfCoreTenantRepository<TDbContext>>();
            }

            optionsBuilder?.Invoke(new AbpDbContextRegistrationOptionsBuilder<TDbContext>(services));
            return services;
        }

        // The tenant's "Default" connection string from the host database, else the host's own.
        private static string? GetConnectionString(IServiceProvider serviceProvider)
        {
            // Always asks for "Default", ignoring any ConnectionStringName on the context, and
            // queries the tenant table on each call; ABP resolves through
            // IConnectionStringResolver and the tenant store.
            var connectionString = serviceProvider.GetRequiredService<IConfiguration>().GetConnectionString("Default");
            var tenantId = serviceProvider.GetRequiredService<ICurrentTenant>().Id;
            if (tenantId == null)
            {
                return connectionString;
            }

            using var connection = new NpgsqlConnection(connectionString);
            connection.Open();
            using var command = new NpgsqlCommand(
                "SELECT \"Value\" FROM \"AbpTenantConnectionStrings\" WHERE \"TenantId\" = @id AND \"Name\" = 'Default'",
                connection);
            command.Parameters.AddWithValue("id", tenantId.Value);
            return command.ExecuteScalar() as string ?? connectionString;
        }
    }
}

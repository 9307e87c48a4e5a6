// Migrates and seeds the host database, then provisions every configured tenant database.
using Microsoft.Extensions.DependencyInjection;
using RenraTia.DbMigrator;
using Volo.Abp;

using var application = await AbpApplicationFactory.CreateAsync<RenraTiaDbMigratorModule>(options =>
{
    options.Configuration.BasePath = AppContext.BaseDirectory;
    options.Configuration.CommandLineArgs = args;
});
await application.InitializeAsync();
Environment.ExitCode = await application.ServiceProvider.GetRequiredService<DbMigrationService>().MigrateAsync(Console.Out) ? 0 : 1;
await application.ShutdownAsync();

/*
 * Creates RenraTiaDbContext for EF Core command-line tools, using Npgsql and the Default
 * connection string from the DbMigrator project's appsettings.json and environment variables,
 * after the extension mappings are registered.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.Configuration;
using System.IO;

namespace RenraTia.EntityFrameworkCore;

/* This class is needed for EF Core console commands
 * (like Add-Migration and Update-Database commands) */
public class RenraTiaDbContextFactory : IDesignTimeDbContextFactory<RenraTiaDbContext>
{
    public RenraTiaDbContext CreateDbContext(string[] args)
    {
        var configuration = BuildConfiguration();

        // Ensure extension mappings are configured before the model is built
        RenraTiaEfCoreEntityExtensionMappings.Configure();

        var builder = new DbContextOptionsBuilder<RenraTiaDbContext>()
            .UseNpgsql(configuration.GetConnectionString("Default"));

        return new RenraTiaDbContext(builder.Options);
    }

    private static IConfigurationRoot BuildConfiguration()
    {
        // The base path is relative to the current directory, so the tools must run from a sibling
        // project folder. A missing appsettings.json throws because it is not optional, and
        // environment variables override JSON values.
        var builder = new ConfigurationBuilder()
            .SetBasePath(Path.Combine(Directory.GetCurrentDirectory(), "../RenraTia.DbMigrator/"))
            .AddJsonFile("appsettings.json", optional: false)
            .AddEnvironmentVariables();
        return builder.Build();
    }
}

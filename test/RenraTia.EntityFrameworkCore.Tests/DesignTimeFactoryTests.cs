/*
 * Builds the context through the design-time factory the way dotnet ef does, with the
 * EntityFrameworkCore source folder as working directory and the connection string supplied by an
 * environment variable. It then checks that migrating applies every migration. Both settings are
 * process-wide, so they are restored afterwards.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace RenraTia.EntityFrameworkCore.Tests;

public class DesignTimeFactoryTests(EmptyTestDatabase db) : IClassFixture<EmptyTestDatabase>
{
    [Fact]
    public async Task The_factory_reads_the_DbMigrator_settings_from_the_EntityFrameworkCore_folder_as_dotnet_ef_runs_it()
    {
        var previousDirectory = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(Path.Combine(SourceFolder(), "..", "..", "src", "EntityFrameworkCore"));
        Environment.SetEnvironmentVariable("ConnectionStrings__Default", db.ConnectionString);
        try
        {
            await using var context = new RenraTiaDbContextFactory().CreateDbContext([]);
            await context.Database.MigrateAsync();
            Assert.Equal(context.Database.GetMigrations(), await context.Database.GetAppliedMigrationsAsync());
        }
        finally
        {
            Environment.SetEnvironmentVariable("ConnectionStrings__Default", null);
            Directory.SetCurrentDirectory(previousDirectory);
        }
    }

    /// <summary>
    /// CallerFilePath supplies this source file's compile-time path, so the source folder is found
    /// independently of the build output location.
    /// </summary>
    private static string SourceFolder([CallerFilePath] string path = "") => Path.GetDirectoryName(path)!;
}

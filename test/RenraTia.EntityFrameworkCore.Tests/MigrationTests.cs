/*
 * Migrates an empty database up to the latest migration and confirms that the schema comparer
 * finds no difference from the model. It then migrates down to zero and checks that only the
 * history table is left. EmptyTestDatabase is the fixture for tests that run migrations
 * themselves.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.Extensions.DependencyInjection;
using RenraTia.Platform.Db;
using Xunit;

namespace RenraTia.EntityFrameworkCore.Tests;

public class EmptyTestDatabase : TestDatabase
{
    protected override bool Migrated => false;
}

public class MigrationTests(EmptyTestDatabase db) : IClassFixture<EmptyTestDatabase>
{
    [Fact]
    public async Task Migrating_up_builds_the_model_schema_and_down_to_zero_empties_the_database()
    {
        var all = await db.WithContextAsync(async context =>
        {
            await context.Database.MigrateAsync();
            Assert.Empty(await context.Database.GetPendingMigrationsAsync());
            // No pending model changes means the latest migration's snapshot matches the current
            // model.
            Assert.False(context.Database.HasPendingModelChanges());
            return context.Database.GetMigrations().ToList();
        });
        Assert.Equal(all.Count, (await db.WithContextAsync(c => c.Database.GetAppliedMigrationsAsync())).Count());

        var diff = await db.Services.GetRequiredService<IDatabaseSchemaComparer>().CompareAsync();
        // Every difference category must be empty, and the serialized diff becomes the failure
        // message.
        Assert.True(diff.MissingTables.Count + diff.ExtraTables.Count + diff.TableDiffs.Count(t => t.HasDifferences) + diff.MigrationDiffs.Count == 0,
            JsonSerializer.Serialize(diff));

        // Target "0" reverts every applied migration.
        await db.WithContextAsync(context => context.GetService<IMigrator>().MigrateAsync("0"));
        var tables = await db.WithContextAsync(context => context.Database
            .SqlQueryRaw<string>("SELECT table_name AS \"Value\" FROM information_schema.tables WHERE table_schema = 'public'")
            .ToListAsync());
        Assert.Equal(["__EFMigrationsHistory"], tables);
    }
}

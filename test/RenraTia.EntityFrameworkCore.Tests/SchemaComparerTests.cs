// The schema comparer on a hand-altered migrated database, with an orphan history row,
// and on an empty database.
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RenraTia.Platform.Db;
using Xunit;

namespace RenraTia.EntityFrameworkCore.Tests;

public class SchemaComparerTests(TestDatabase db) : IClassFixture<TestDatabase>
{
    [Fact]
    public async Task Reports_hand_made_changes_and_orphan_migrations()
    {
        // Each statement creates one kind of drift: a dropped column, an extra column, a changed
        // type, a dropped model index, an extra index, an unknown table, and a history row for a
        // migration that has no code.
        await TestDatabase.ExecuteAsync(db.ConnectionString, """
            ALTER TABLE "AppSysDictTypes" DROP COLUMN "remark";
            ALTER TABLE "AppSysDictTypes" ADD COLUMN "Extra" integer;
            ALTER TABLE "AppSysDictTypes" ALTER COLUMN "customSql" TYPE text;
            DROP INDEX "IX_AppSysDictTypes_dictType";
            CREATE INDEX "IX_Extra" ON "AppSysDictTypes" ("Extra");
            CREATE TABLE "HandMade" ("Id" integer);
            INSERT INTO "__EFMigrationsHistory" VALUES ('20000101000000_Ghost', '10.0.0');
            """);

        var diff = await db.Services.GetRequiredService<IDatabaseSchemaComparer>().CompareAsync();

        Assert.Empty(diff.MissingTables);
        // HandMade is not in the model, so it appears only as an extra table and never in
        // TableDiffs.
        Assert.Equal(["HandMade"], diff.ExtraTables);
        // Only AppSysDictTypes was altered, so it is the single table with differences.
        var table = Assert.Single(diff.TableDiffs);
        Assert.Equal("AppSysDictTypes", table.TableName);
        // The five lists are serialized to JSON so they can be compared in one assertion. A type
        // mismatch reads as name, model type, database type: customSql was modeled as varchar(500)
        // and is now text. Indexes are identified by their columns.
        Assert.Equal(
            """{"Missing":["remark"],"Extra":["Extra"],"Types":["customSql character varying(500) text"],"MissingIx":["dictType"],"ExtraIx":["Extra"]}""",
            JsonSerializer.Serialize(new
            {
                Missing = table.MissingColumns.Select(c => c.Name),
                Extra = table.ExtraColumns.Select(c => c.Name),
                Types = table.TypeMismatches.Select(t => $"{t.Name} {t.ModelType} {t.DatabaseType}"),
                MissingIx = table.MissingIndexes.Select(i => i.Columns),
                ExtraIx = table.ExtraIndexes.Select(i => i.Columns),
            }));
        // The ghost id has a history row but no matching migration, so it is reported as Orphan.
        var orphan = Assert.Single(diff.MigrationDiffs);
        Assert.Equal(("20000101000000_Ghost", "Orphan"), (orphan.MigrationId, orphan.Status));
    }
}

public class SchemaComparerEmptyDatabaseTests(EmptyTestDatabase db) : IClassFixture<EmptyTestDatabase>
{
    [Fact]
    public async Task Reports_every_model_table_missing_and_every_migration_pending()
    {
        var diff = await db.Services.GetRequiredService<IDatabaseSchemaComparer>().CompareAsync();

        // The expected tables come from the EF relational model without the history table, sorted
        // case-insensitively as the comparer's list is. The migrations are sorted by id.
        var (tables, migrations) = await db.WithContextAsync(c => Task.FromResult((
            c.Model.GetRelationalModel().Tables.Select(t => t.Name).Where(n => n != "__EFMigrationsHistory").Order(StringComparer.OrdinalIgnoreCase).ToList(),
            c.Database.GetMigrations().Order().ToList())));
        Assert.Equal(tables, diff.MissingTables);
        // ModelTableCount equals the number of model tables counted here.
        Assert.Equal(tables.Count, diff.ModelTableCount);
        Assert.Empty(diff.ExtraTables);
        Assert.Empty(diff.TableDiffs);
        Assert.Equal(migrations, diff.MigrationDiffs.Select(m => m.MigrationId));
        // On a database with no history, every migration is reported as Pending.
        Assert.All(diff.MigrationDiffs, m => Assert.Equal("Pending", m.Status));
    }
}

/*
 * Rolls back the migration in one Down step, dropping the job-run table before removing both retry
 * columns from the jobs table.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations;

[Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(RenraTia.EntityFrameworkCore.RenraTiaDbContext))]
[Migration("20261109100000_AddScheduledJobRuns")]
public partial class AddScheduledJobRuns : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.AddColumn<int>(
            name: "MaxRetryCount",
            table: "AppScheduledJobs",
            type: "integer",
            nullable: false,
            defaultValue: 0);

        migrationBuilder.AddColumn<int>(
            name: "RetryCount",
            table: "AppScheduledJobs",
            type: "integer",
            nullable: false,
            defaultValue: 0);

        migrationBuilder.CreateTable(
            name: "AppScheduledJobRuns",
            columns: table => new
            {
                Id = table.Column<Guid>(type: "uuid", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_AppScheduledJobRuns", x => x.Id);
            });
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropTable(
            name: "AppScheduledJobRuns");

        // Any retry values stored on existing jobs are lost here.
        migrationBuilder.DropColumn(
            name: "MaxRetryCount",
            table: "AppScheduledJobs");

        migrationBuilder.DropColumn(
            name: "RetryCount",
            table: "AppScheduledJobs");
    }
}

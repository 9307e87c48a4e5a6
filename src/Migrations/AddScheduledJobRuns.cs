/*
 * Rolls back the migration in one Down step, dropping the job-run table before removing both retry
 * columns from the jobs table.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations;

public partial class AddScheduledJobRuns : Migration
{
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

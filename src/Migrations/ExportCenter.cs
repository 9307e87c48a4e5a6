/*
 * Down reverses this migration's schema change when the database is rolled back past it.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

namespace RenraTia.Migrations;

/// <inheritdoc />
public partial class ExportCenter : Migration
{
    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping the table deletes every stored row, so a rollback cannot keep existing data.
        migrationBuilder.DropTable(
            name: "AppExportJobs");
    }
}

/*
 * Down reverses this migration's schema change when the database is rolled back past it.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

namespace RenraTia.Migrations;

/// <inheritdoc />
[Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(RenraTia.EntityFrameworkCore.RenraTiaDbContext))]
[Migration("20261103130000_ExportCenter")]
public partial class ExportCenter : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.CreateTable(
            name: "AppExportJobs",
            columns: table => new
            {
                Id = table.Column<Guid>(type: "uuid", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_AppExportJobs", x => x.Id);
            });
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping the table deletes every stored row, so a rollback cannot keep existing data.
        migrationBuilder.DropTable(
            name: "AppExportJobs");
    }
}

/*
 * Reverts the EducationSchedules schema change: Down drops three tables one after another through
 * the migration builder.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    public partial class EducationSchedules : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table also discards its rows, so rolling back loses every record stored
            // in these tables.
            migrationBuilder.DropTable(
                name: "AppEducationHolidays");

            migrationBuilder.DropTable(
                name: "AppLessons");

            migrationBuilder.DropTable(
                name: "AppScheduleRules");
        }
    }
}

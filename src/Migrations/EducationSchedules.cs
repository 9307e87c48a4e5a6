/*
 * Reverts the EducationSchedules schema change: Down drops three tables one after another through
 * the migration builder.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(RenraTia.EntityFrameworkCore.RenraTiaDbContext))]
    [Migration("20261104010000_EducationSchedules")]
    public partial class EducationSchedules : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // TODO(M2): CreateTable AppScheduleRules, AppLessons (without IsMakeup),
            // AppEducationHolidays (TenantId, Date, IsDeleted).

            migrationBuilder.CreateIndex(
                name: "IX_AppEducationHolidays_TenantId_Date",
                table: "AppEducationHolidays",
                columns: new[] { "TenantId", "Date" },
                unique: true)
                .Annotation("Npgsql:NullsDistinct", false);
        }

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

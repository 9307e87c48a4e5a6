/*
 * Swaps the unique (TenantId, Date) index on AppEducationHolidays for one covering only rows whose
 * IsDeleted is false, and Down swaps it back to cover every row.
 */
using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261104122712_P12_2HolidayUniqueFilter")]
    public partial class HolidayUniqueFilter : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The old index must go first because its replacement reuses the same name.
            migrationBuilder.DropIndex(
                name: "IX_AppEducationHolidays_TenantId_Date",
                table: "AppEducationHolidays");

            // With this filter, a deleted holiday for tenant 1 on a date no longer blocks a new
            // active one for that date. NullsDistinct false makes two active rows with a null
            // TenantId on one date still conflict.
            migrationBuilder.CreateIndex(
                name: "IX_AppEducationHolidays_TenantId_Date",
                table: "AppEducationHolidays",
                columns: new[] { "TenantId", "Date" },
                unique: true,
                filter: "\"IsDeleted\" = false")
                .Annotation("Npgsql:NullsDistinct", false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_AppEducationHolidays_TenantId_Date",
                table: "AppEducationHolidays");

            // Creating this unfiltered index fails if a deleted and an active row already share a
            // tenant and date.
            migrationBuilder.CreateIndex(
                name: "IX_AppEducationHolidays_TenantId_Date",
                table: "AppEducationHolidays",
                columns: new[] { "TenantId", "Date" },
                unique: true)
                .Annotation("Npgsql:NullsDistinct", false);
        }
    }
}

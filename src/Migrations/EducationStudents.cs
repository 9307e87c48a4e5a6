/*
 * Rollback drops both tables outright, so their rows are deleted rather than kept.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    public partial class EducationStudents : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "AppGuardians");

            // No schema argument is passed, so the database's default schema is used.
            migrationBuilder.DropTable(
                name: "AppStudents");
        }
    }
}

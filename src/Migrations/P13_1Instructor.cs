/*
 * Reverts the schema when EF Core rolls this migration back, deleting instructor data with it.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    public partial class P13_1Instructor : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // All instructor rows are lost here.
            migrationBuilder.DropTable(
                name: "AppInstructors");

            // Stored title values are discarded too.
            migrationBuilder.DropColumn(
                name: "InstructorTitle",
                table: "AppTeacherPayRates");
        }
    }
}

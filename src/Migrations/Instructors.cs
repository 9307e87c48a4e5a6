/*
 * Reverts the schema when EF Core rolls this migration back, deleting instructor data with it.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(RenraTia.EntityFrameworkCore.RenraTiaDbContext))]
    [Migration("20261105020000_P13_1Instructor")]
    public partial class Instructors : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "InstructorTitle",
                table: "AppTeacherPayRates",
                type: "text",
                nullable: true);

            migrationBuilder.CreateTable(
                name: "AppInstructors",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppInstructors", x => x.Id);
                });
        }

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

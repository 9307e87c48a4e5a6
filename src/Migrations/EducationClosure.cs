/*
 * Down reverses this migration by dropping three whole tables, which discards all their rows, and
 * then removing one column from the existing AppLessons table.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    public partial class EducationClosure : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<bool>(
                name: "IsMakeup",
                table: "AppLessons",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            migrationBuilder.CreateTable(
                name: "AppStudentLeaves",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppStudentLeaves", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppLessonReviews",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppLessonReviews", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppConsumptionAdjustRequests",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppConsumptionAdjustRequests", x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "AppConsumptionAdjustRequests");

            migrationBuilder.DropTable(
                name: "AppLessonReviews");

            migrationBuilder.DropTable(
                name: "AppStudentLeaves");

            // Only the column goes; AppLessons and its other data stay, but every stored makeup
            // flag is lost.
            migrationBuilder.DropColumn(
                name: "IsMakeup",
                table: "AppLessons");
        }
    }
}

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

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

            // TODO(M2): CreateTable AppStudentLeaves (without CurrentStepIndex, TotalSteps),
            // AppLessonReviews, AppConsumptionAdjustRequests.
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

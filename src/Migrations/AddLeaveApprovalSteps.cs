/*
 * EF Core runs Down when this migration is rolled back, applying the drops in the order written.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations;

/// <inheritdoc />
public partial class AddLeaveApprovalSteps : Migration
{
    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropTable(
            name: "AppLeaveApprovalSteps");

        // Dropping these columns discards the stored step values for every existing leave record.
        migrationBuilder.DropColumn(
            name: "CurrentStepIndex",
            table: "AppStudentLeaves");

        migrationBuilder.DropColumn(
            name: "TotalSteps",
            table: "AppStudentLeaves");
    }
}

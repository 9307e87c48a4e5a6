/*
 * EF Core runs Down when this migration is rolled back, applying the drops in the order written.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations;

/// <inheritdoc />
[Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(RenraTia.EntityFrameworkCore.RenraTiaDbContext))]
[Migration("20261106120000_AddLeaveApprovalSteps")]
public partial class AddLeaveApprovalSteps : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.AddColumn<int>(
            name: "CurrentStepIndex",
            table: "AppStudentLeaves",
            type: "integer",
            nullable: false,
            defaultValue: 0);

        migrationBuilder.AddColumn<int>(
            name: "TotalSteps",
            table: "AppStudentLeaves",
            type: "integer",
            nullable: false,
            defaultValue: 0);

        migrationBuilder.CreateTable(
            name: "AppLeaveApprovalSteps",
            columns: table => new
            {
                Id = table.Column<Guid>(type: "uuid", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_AppLeaveApprovalSteps", x => x.Id);
            });
    }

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

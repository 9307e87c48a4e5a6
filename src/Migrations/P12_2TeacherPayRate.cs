/*
 * Rolls back the teacher pay-rate schema change by dropping its table.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    public partial class P12_2TeacherPayRate : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also deletes every stored pay-rate row, so this rollback loses
            // that data.
            migrationBuilder.DropTable(
                name: "AppTeacherPayRates");
        }
    }
}

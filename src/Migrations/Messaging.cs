/*
 * Reverses the messaging schema change by dropping the sent-message log table and then the message
 * template table, deleting all rows in both.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    public partial class Messaging : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "AppMessageLogs");

            migrationBuilder.DropTable(
                name: "AppMessageTemplates");
        }
    }
}

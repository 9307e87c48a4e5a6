/*
 * Reverses the messaging schema change by dropping the sent-message log table and then the message
 * template table, deleting all rows in both.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(RenraTia.EntityFrameworkCore.RenraTiaDbContext))]
    [Migration("20261103012000_Messaging")]
    public partial class Messaging : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // TODO(M2): CreateTable AppMessageTemplates, AppMessageLogs (with Status).
        }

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

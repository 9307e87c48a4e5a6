/*
 * Reverts the BillingStatements migration by dropping the AppBillingStatements table from the
 * RenraTia database schema.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(RenraTia.EntityFrameworkCore.RenraTiaDbContext))]
    [Migration("20261102125041_BillingStatements")]
    public partial class BillingStatements : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // TODO(M2): CreateTable AppBillingStatements.
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also deletes every row it holds.
            migrationBuilder.DropTable(
                name: "AppBillingStatements");
        }
    }
}

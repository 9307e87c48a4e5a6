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
            migrationBuilder.CreateTable(
                name: "AppBillingStatements",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppBillingStatements", x => x.Id);
                });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also deletes every row it holds.
            migrationBuilder.DropTable(
                name: "AppBillingStatements");
        }
    }
}

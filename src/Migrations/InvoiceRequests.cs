/*
 * Adds the AppInvoiceRequests table for RenraTiaDbContext, whose only column is a non-null uuid Id
 * serving as primary key; Down removes the table.
 */
using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Volo.Abp.EntityFrameworkCore;

#nullable disable

namespace RenraTia.Migrations
{
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261102132038_InvoiceRequests")]
    public partial class InvoiceRequests : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "AppInvoiceRequests",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    // The key constraint is named PK_AppInvoiceRequests, and any later migration
                    // that alters this key must use that name.
                    table.PrimaryKey("PK_AppInvoiceRequests", x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Every stored invoice request is lost when this runs.
            migrationBuilder.DropTable(
                name: "AppInvoiceRequests");
        }
    }
}

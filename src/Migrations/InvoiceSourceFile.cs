/*
 * Schema step that Up applies and Down reverts, each changing only the SourceFileId column on
 * AppInvoiceRequests.
 */
#nullable disable
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(RenraTia.EntityFrameworkCore.RenraTiaDbContext))]
    [Migration("20261103074858_InvoiceSourceFile")]
    public partial class InvoiceSourceFile : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows get null and need no backfill; uuid is the PostgreSQL
            // type for Guid.
            migrationBuilder.AddColumn<Guid>(
                name: "SourceFileId",
                table: "AppInvoiceRequests",
                type: "uuid",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any stored links, and applying Up again brings it back
            // with every value null.
            migrationBuilder.DropColumn(
                name: "SourceFileId",
                table: "AppInvoiceRequests");
        }
    }
}

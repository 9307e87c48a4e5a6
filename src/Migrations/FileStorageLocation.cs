/*
 * Changes the AppFileDescriptors table. Up adds two nullable text columns and then a three-column
 * index. Down removes them in reverse order, so each step only touches objects that still exist.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using RenraTia.EntityFrameworkCore;

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261103082635_FileStorageLocation")]
    public partial class FileStorageLocation : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing rows stay valid without a value. The column type
            // enforces the 64-character limit at the database level.
            migrationBuilder.AddColumn<string>(
                name: "ContentHash",
                table: "AppFileDescriptors",
                type: "character varying(64)",
                maxLength: 64,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "StorageProvider",
                table: "AppFileDescriptors",
                type: "character varying(32)",
                maxLength: 32,
                nullable: true);

            // This must run after ContentHash is added because the index covers that column. The
            // column order TenantId, ContentHash, Size lets lookups filter by tenant first.
            migrationBuilder.CreateIndex(
                name: "IX_AppFileDescriptors_TenantId_ContentHash_Size",
                table: "AppFileDescriptors",
                columns: new[] { "TenantId", "ContentHash", "Size" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The index is dropped first because it depends on ContentHash, which is removed next.
            migrationBuilder.DropIndex(
                name: "IX_AppFileDescriptors_TenantId_ContentHash_Size",
                table: "AppFileDescriptors");

            migrationBuilder.DropColumn(
                name: "ContentHash",
                table: "AppFileDescriptors");

            // StorageProvider is not part of the index, so dropping it has no ordering constraint.
            migrationBuilder.DropColumn(
                name: "StorageProvider",
                table: "AppFileDescriptors");
        }
    }
}

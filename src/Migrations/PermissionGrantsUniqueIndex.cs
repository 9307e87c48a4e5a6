/*
 * Adds a unique index on AbpPermissionGrants over TenantId, Name, ProviderName and ProviderKey, so
 * the database rejects a repeated grant; Down drops the index.
 */
using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace RenraTia.Migrations
{
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261103004610_PermissionGrantsUniqueIndex")]
    public partial class PermissionGrantsUniqueIndex : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // With NullsDistinct false, null TenantId values compare as equal, so two identical
            // host-level grants also conflict. Creating the index fails if such duplicates already
            // exist.
            migrationBuilder.CreateIndex(
                name: "UX_AbpPermissionGrants_UniqueGrant",
                table: "AbpPermissionGrants",
                columns: new[] { "TenantId", "Name", "ProviderName", "ProviderKey" },
                unique: true)
                .Annotation("Npgsql:NullsDistinct", false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "UX_AbpPermissionGrants_UniqueGrant",
                table: "AbpPermissionGrants");
        }
    }
}

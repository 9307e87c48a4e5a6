/*
 * Rolls back the tenant isolation schema by dropping five tables one after another, which also
 * deletes every row they hold.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using RenraTia.EntityFrameworkCore;

#nullable disable

namespace RenraTia.Migrations
{
    public partial class AddTenantIsolation : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // TODO(M2): CreateTable AppTenantDomains, AppTenantDatabases, AppTenantContentPublishResults,
            // AppContentSyncStates, AppContentPublishRecords (without AffectedSubjectIds).
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The drops run in the listed order, so the content publishing and sync tables are
            // removed before the tenant database and domain tables.
            migrationBuilder.DropTable(
                name: "AppContentPublishRecords");

            migrationBuilder.DropTable(
                name: "AppContentSyncStates");

            migrationBuilder.DropTable(
                name: "AppTenantContentPublishResults");

            migrationBuilder.DropTable(
                name: "AppTenantDatabases");

            migrationBuilder.DropTable(
                name: "AppTenantDomains");
        }
    }
}

/*
 * Rolling back this migration drops four whole tables, along with their data, and then removes one
 * column from a table that stays.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    public partial class SaasAndOpenApi : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<Guid>(
                name: "TenantId",
                table: "AppFileDescriptors",
                type: "uuid",
                nullable: true);

            // TODO(M2): CreateTable AppApiCallLogs, AppApiClients, AppTenantEditions,
            // AppTenantSubscriptions (with EndTime).
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each DropTable discards every stored row.
            migrationBuilder.DropTable(
                name: "AppApiCallLogs");

            migrationBuilder.DropTable(
                name: "AppApiClients");

            migrationBuilder.DropTable(
                name: "AppTenantEditions");

            migrationBuilder.DropTable(
                name: "AppTenantSubscriptions");

            // Rows in AppFileDescriptors are kept, but their TenantId values are lost.
            migrationBuilder.DropColumn(
                name: "TenantId",
                table: "AppFileDescriptors");
        }
    }
}

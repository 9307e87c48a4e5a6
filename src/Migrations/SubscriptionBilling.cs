/*
 * Reverts the subscription billing schema in one rollback, running the drops in order: the order
 * table first, then the end-time index, then three columns on AppTenantSubscriptions.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    public partial class SubscriptionBilling : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "AppTenantSubscriptionOrders");

            // Only the index goes; the EndTime column it covers stays on the table.
            migrationBuilder.DropIndex(
                name: "IX_AppTenantSubscriptions_EndTime",
                table: "AppTenantSubscriptions");

            // Dropping these columns permanently discards any downgrade and reminder values
            // already stored.
            migrationBuilder.DropColumn(
                name: "DowngradedAt",
                table: "AppTenantSubscriptions");

            migrationBuilder.DropColumn(
                name: "LastReminderAt",
                table: "AppTenantSubscriptions");

            migrationBuilder.DropColumn(
                name: "LastReminderDays",
                table: "AppTenantSubscriptions");
        }
    }
}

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
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<DateTime>(
                name: "DowngradedAt",
                table: "AppTenantSubscriptions",
                type: "timestamp with time zone",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "LastReminderAt",
                table: "AppTenantSubscriptions",
                type: "timestamp with time zone",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "LastReminderDays",
                table: "AppTenantSubscriptions",
                type: "integer",
                nullable: true);

            migrationBuilder.CreateTable(
                name: "AppTenantSubscriptionOrders",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppTenantSubscriptionOrders", x => x.Id);
                });

            migrationBuilder.CreateIndex(
                name: "IX_AppTenantSubscriptions_EndTime",
                table: "AppTenantSubscriptions",
                column: "EndTime");
        }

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

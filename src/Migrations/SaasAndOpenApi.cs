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

            migrationBuilder.CreateTable(
                name: "AppTenantSubscriptions",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    EndTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppTenantSubscriptions", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppTenantEditions",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppTenantEditions", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppApiClients",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    Name = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: false),
                    KeyId = table.Column<string>(type: "character varying(32)", maxLength: 32, nullable: false),
                    SecretHash = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: false),
                    Description = table.Column<string>(type: "character varying(512)", maxLength: 512, nullable: true),
                    AllowedIps = table.Column<string>(type: "character varying(512)", maxLength: 512, nullable: true),
                    Scopes = table.Column<string>(type: "character varying(1024)", maxLength: 1024, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppApiClients", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppApiCallLogs",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    KeyId = table.Column<string>(type: "character varying(32)", maxLength: 32, nullable: true),
                    ClientName = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: true),
                    Method = table.Column<string>(type: "character varying(16)", maxLength: 16, nullable: true),
                    Path = table.Column<string>(type: "character varying(512)", maxLength: 512, nullable: true),
                    IpAddress = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: true),
                    FailReason = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                    CreationTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    CreatorId = table.Column<Guid>(type: "uuid", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppApiCallLogs", x => x.Id);
                });

            migrationBuilder.CreateIndex(
                name: "IX_AppApiClients_KeyId",
                table: "AppApiClients",
                column: "KeyId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppApiCallLogs_CreationTime",
                table: "AppApiCallLogs",
                column: "CreationTime");

            migrationBuilder.CreateIndex(
                name: "IX_AppApiCallLogs_KeyId_CreationTime",
                table: "AppApiCallLogs",
                columns: new[] { "KeyId", "CreationTime" });

            migrationBuilder.CreateIndex(
                name: "IX_AppFileDescriptors_TenantId_Blake3Hash",
                table: "AppFileDescriptors",
                columns: new[] { "TenantId", "Blake3Hash" });

            migrationBuilder.CreateIndex(
                name: "IX_AppFileDescriptors_TenantId_ContainerName_FileName",
                table: "AppFileDescriptors",
                columns: new[] { "TenantId", "ContainerName", "FileName" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppFileDescriptors_TenantId_EntityType_EntityId",
                table: "AppFileDescriptors",
                columns: new[] { "TenantId", "EntityType", "EntityId" });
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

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
            migrationBuilder.CreateTable(
                name: "AppTenantDomains",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    TenantId = table.Column<Guid>(type: "uuid", nullable: true),
                    Host = table.Column<string>(type: "character varying(253)", maxLength: 253, nullable: false),
                    RedirectToHost = table.Column<string>(type: "character varying(253)", maxLength: 253, nullable: true),
                    Entry = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppTenantDomains", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppTenantDatabases",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    TenantId = table.Column<Guid>(type: "uuid", nullable: false),
                    Server = table.Column<string>(type: "character varying(253)", maxLength: 253, nullable: false),
                    Port = table.Column<int>(type: "integer", nullable: false),
                    DatabaseName = table.Column<string>(type: "character varying(63)", maxLength: 63, nullable: false),
                    UserName = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: false),
                    EncryptedPassword = table.Column<string>(type: "character varying(512)", maxLength: 512, nullable: true),
                    ServerGroup = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: true),
                    LastError = table.Column<string>(type: "character varying(1024)", maxLength: 1024, nullable: true),
                    LastContentVersion = table.Column<string>(type: "character varying(32)", maxLength: 32, nullable: true),
                    SerializedSettings = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppTenantDatabases", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppTenantContentPublishResults",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    TenantId = table.Column<Guid>(type: "uuid", nullable: true),
                    RecordId = table.Column<Guid>(type: "uuid", nullable: false),
                    PublishRecordId = table.Column<Guid>(type: "uuid", nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    TenantNameSnapshot = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: false),
                    ErrorStep = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: true),
                    ErrorMessage = table.Column<string>(type: "character varying(1024)", maxLength: 1024, nullable: true),
                    ContentVersion = table.Column<string>(type: "character varying(32)", maxLength: 32, nullable: true),
                    CreationTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    CreatorId = table.Column<Guid>(type: "uuid", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppTenantContentPublishResults", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppContentSyncStates",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    DatabaseName = table.Column<string>(type: "character varying(79)", maxLength: 79, nullable: false),
                    TextbookId = table.Column<int>(type: "integer", nullable: false),
                    ContentVersion = table.Column<string>(type: "character varying(32)", maxLength: 32, nullable: false),
                    SyncedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    SourceTable = table.Column<string>(type: "text", nullable: true),
                    SourceId = table.Column<string>(type: "text", nullable: true),
                    ExtraProperties = table.Column<string>(type: "text", nullable: false),
                    ConcurrencyStamp = table.Column<string>(type: "character varying(40)", maxLength: 40, nullable: false),
                    CreationTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    CreatorId = table.Column<Guid>(type: "uuid", nullable: true),
                    LastModificationTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    LastModifierId = table.Column<Guid>(type: "uuid", nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false, defaultValue: false),
                    DeleterId = table.Column<Guid>(type: "uuid", nullable: true),
                    DeletionTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppContentSyncStates", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppContentPublishRecords",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    ContentVersion = table.Column<string>(type: "character varying(32)", maxLength: 32, nullable: false),
                    Description = table.Column<string>(type: "character varying(512)", maxLength: 512, nullable: true),
                    Operator = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: true),
                    PublishedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    BatchNo = table.Column<string>(type: "character varying(32)", maxLength: 32, nullable: false),
                    ScopeValue = table.Column<string>(type: "character varying(2000)", maxLength: 2000, nullable: true),
                    AffectedTextbookIds = table.Column<string>(type: "jsonb", nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    StartedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppContentPublishRecords", x => x.Id);
                });

            migrationBuilder.CreateIndex(
                name: "IX_AppTenantDomains_Host",
                table: "AppTenantDomains",
                column: "Host",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppTenantDomains_TenantId_Entry",
                table: "AppTenantDomains",
                columns: new[] { "TenantId", "Entry" });

            migrationBuilder.CreateIndex(
                name: "IX_AppTenantDatabases_Server_DatabaseName",
                table: "AppTenantDatabases",
                columns: new[] { "Server", "DatabaseName" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppTenantDatabases_TenantId",
                table: "AppTenantDatabases",
                column: "TenantId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppTenantContentPublishResults_PublishRecordId_Status",
                table: "AppTenantContentPublishResults",
                columns: new[] { "PublishRecordId", "Status" });

            migrationBuilder.CreateIndex(
                name: "IX_AppTenantContentPublishResults_RecordId_Status",
                table: "AppTenantContentPublishResults",
                columns: new[] { "RecordId", "Status" });

            migrationBuilder.CreateIndex(
                name: "IX_AppTenantContentPublishResults_TenantId_CreationTime",
                table: "AppTenantContentPublishResults",
                columns: new[] { "TenantId", "CreationTime" });

            migrationBuilder.CreateIndex(
                name: "IX_AppContentSyncStates_DatabaseName_TextbookId",
                table: "AppContentSyncStates",
                columns: new[] { "DatabaseName", "TextbookId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppContentSyncStates_SourceTable_SourceId",
                table: "AppContentSyncStates",
                columns: new[] { "SourceTable", "SourceId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppContentPublishRecords_BatchNo",
                table: "AppContentPublishRecords",
                column: "BatchNo",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppContentPublishRecords_ContentVersion",
                table: "AppContentPublishRecords",
                column: "ContentVersion",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppContentPublishRecords_PublishedAt",
                table: "AppContentPublishRecords",
                column: "PublishedAt");

            migrationBuilder.CreateIndex(
                name: "IX_AppContentPublishRecords_Status_StartedAt",
                table: "AppContentPublishRecords",
                columns: new[] { "Status", "StartedAt" });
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

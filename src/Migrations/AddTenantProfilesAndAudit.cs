/*
 * EF Core migration whose Down step reverses the schema change by dropping two tables in turn.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace RenraTia.Migrations;

public partial class AddTenantProfilesAndAudit : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.CreateTable(
            name: "AppTenantProfiles",
            columns: table => new
            {
                Id = table.Column<Guid>(type: "uuid", nullable: false),
                TenantId = table.Column<Guid>(type: "uuid", nullable: true),
                BrandName = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: true),
                SalesOwner = table.Column<string>(type: "character varying(512)", maxLength: 512, nullable: true),
                ThemeTokens = table.Column<string>(type: "character varying(4096)", maxLength: 4096, nullable: true),
                MaintenanceMessage = table.Column<string>(type: "character varying(512)", maxLength: 512, nullable: true),
                Source = table.Column<string>(type: "character varying(32)", maxLength: 32, nullable: true),
                IsolationMode = table.Column<int>(type: "integer", nullable: false),
                DomainMode = table.Column<int>(type: "integer", nullable: false),
                CustomerCode = table.Column<string>(type: "text", nullable: true),
                LegalName = table.Column<string>(type: "text", nullable: true),
                DatabaseSchema = table.Column<string>(type: "text", nullable: true),
                IsCodeEnabled = table.Column<bool>(type: "boolean", nullable: false),
                Code = table.Column<string>(type: "text", nullable: true),
                QueryOperatorId = table.Column<Guid>(type: "uuid", nullable: true),
                QueryDateLocal = table.Column<DateOnly>(type: "date", nullable: true),
                QueryKind = table.Column<string>(type: "text", nullable: true),
                RegistrationNumber = table.Column<string>(type: "text", nullable: true),
                TaxId = table.Column<string>(type: "text", nullable: true),
                Country = table.Column<string>(type: "text", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_AppTenantProfiles", x => x.Id);
            });

        migrationBuilder.CreateTable(
            name: "AppTenantOperationAuditLogs",
            columns: table => new
            {
                Id = table.Column<Guid>(type: "uuid", nullable: false),
                TenantId = table.Column<Guid>(type: "uuid", nullable: true),
                TargetTenantId = table.Column<Guid>(type: "uuid", nullable: true),
                OperationKey = table.Column<string>(type: "text", nullable: true),
                Action = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: false),
                TargetKey = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: false),
                OldValue = table.Column<string>(type: "character varying(512)", maxLength: 512, nullable: true),
                NewValue = table.Column<string>(type: "character varying(512)", maxLength: 512, nullable: true),
                OperatorName = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: true),
                IpAddress = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: true),
                Result = table.Column<string>(type: "character varying(32)", maxLength: 32, nullable: false),
                ErrorMessage = table.Column<string>(type: "character varying(1024)", maxLength: 1024, nullable: true),
                CreationTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                CreatorId = table.Column<Guid>(type: "uuid", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_AppTenantOperationAuditLogs", x => x.Id);
            });

        migrationBuilder.CreateIndex(
            name: "IX_AppTenantProfiles_Code",
            table: "AppTenantProfiles",
            column: "Code");

        migrationBuilder.CreateIndex(
            name: "IX_AppTenantProfiles_CustomerCode",
            table: "AppTenantProfiles",
            column: "CustomerCode",
            unique: true);

        migrationBuilder.CreateIndex(
            name: "IX_AppTenantProfiles_DatabaseSchema",
            table: "AppTenantProfiles",
            column: "DatabaseSchema",
            unique: true);

        migrationBuilder.CreateIndex(
            name: "IX_AppTenantProfiles_IsCodeEnabled",
            table: "AppTenantProfiles",
            column: "IsCodeEnabled");

        migrationBuilder.CreateIndex(
            name: "IX_AppTenantProfiles_IsolationMode_DomainMode",
            table: "AppTenantProfiles",
            columns: new[] { "IsolationMode", "DomainMode" });

        migrationBuilder.CreateIndex(
            name: "IX_AppTenantProfiles_LegalName",
            table: "AppTenantProfiles",
            column: "LegalName");

        migrationBuilder.CreateIndex(
            name: "IX_AppTenantProfiles_LegalName_RegistrationNumber_TaxId_Country",
            table: "AppTenantProfiles",
            columns: new[] { "LegalName", "RegistrationNumber", "TaxId", "Country" });

        migrationBuilder.CreateIndex(
            name: "IX_AppTenantProfiles_QueryOperatorId_QueryDateLocal_QueryKind",
            table: "AppTenantProfiles",
            columns: new[] { "QueryOperatorId", "QueryDateLocal", "QueryKind" });

        migrationBuilder.CreateIndex(
            name: "IX_AppTenantProfiles_TenantId",
            table: "AppTenantProfiles",
            column: "TenantId",
            unique: true);

        migrationBuilder.CreateIndex(
            name: "IX_AppTenantOperationAuditLogs_Action",
            table: "AppTenantOperationAuditLogs",
            column: "Action");

        migrationBuilder.CreateIndex(
            name: "IX_AppTenantOperationAuditLogs_CreationTime",
            table: "AppTenantOperationAuditLogs",
            column: "CreationTime");

        migrationBuilder.CreateIndex(
            name: "IX_AppTenantOperationAuditLogs_OperationKey_CreationTime",
            table: "AppTenantOperationAuditLogs",
            columns: new[] { "OperationKey", "CreationTime" });

        migrationBuilder.CreateIndex(
            name: "IX_AppTenantOperationAuditLogs_TargetTenantId_CreationTime",
            table: "AppTenantOperationAuditLogs",
            columns: new[] { "TargetTenantId", "CreationTime" });

        migrationBuilder.CreateIndex(
            name: "IX_AppTenantOperationAuditLogs_TenantId_CreationTime",
            table: "AppTenantOperationAuditLogs",
            columns: new[] { "TenantId", "CreationTime" });
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // The audit-log table is dropped before the profile table.
        migrationBuilder.DropTable("AppTenantOperationAuditLogs");
        migrationBuilder.DropTable("AppTenantProfiles");
    }
}

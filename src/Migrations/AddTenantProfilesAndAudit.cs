/*
 * EF Core migration whose Down step reverses the schema change by dropping two tables in turn.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace RenraTia.Migrations;

public partial class AddTenantProfilesAndAudit : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // TODO(M2): CreateTable AppTenantProfiles (without BrandDisplayName),
        // AppTenantOperationAuditLogs.
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // The audit-log table is dropped before the profile table.
        migrationBuilder.DropTable("AppTenantOperationAuditLogs");
        migrationBuilder.DropTable("AppTenantProfiles");
    }
}

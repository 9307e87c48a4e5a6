/*
 * Rollback step of an Entity Framework Core migration bound to RenraTiaDbContext and recorded in
 * the migrations history under the id in its attribute.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using RenraTia.EntityFrameworkCore;

#nullable disable

namespace RenraTia.Migrations;

[DbContext(typeof(RenraTiaDbContext))]
[Migration("20261108163000_AddPortalLoginSessions")]
public partial class AddPortalLoginSessions : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.CreateTable(
            name: "AppPortalLoginSessions",
            columns: table => new
            {
                Id = table.Column<Guid>(type: "uuid", nullable: false),
                TenantId = table.Column<Guid>(type: "uuid", nullable: true),
                UserId = table.Column<Guid>(type: "uuid", nullable: true),
                Portal = table.Column<string>(type: "character varying(16)", maxLength: 16, nullable: false),
                Result = table.Column<string>(type: "character varying(16)", maxLength: 16, nullable: false),
                UserName = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                CloseReason = table.Column<string>(type: "character varying(16)", maxLength: 16, nullable: true),
                ClientIpAddress = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: true),
                BrowserInfo = table.Column<string>(type: "character varying(512)", maxLength: 512, nullable: true),
                FailReason = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: true),
                LoginTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                LogoutTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_AppPortalLoginSessions", x => x.Id);
            });

        migrationBuilder.CreateIndex(
            name: "IX_AppPortalLoginSessions_LoginTime",
            table: "AppPortalLoginSessions",
            column: "LoginTime");

        migrationBuilder.CreateIndex(
            name: "IX_AppPortalLoginSessions_LogoutTime",
            table: "AppPortalLoginSessions",
            column: "LogoutTime");

        migrationBuilder.CreateIndex(
            name: "IX_AppPortalLoginSessions_TenantId_UserId",
            table: "AppPortalLoginSessions",
            columns: new[] { "TenantId", "UserId" });
    }

    /// <summary>
    /// Runs when the database is migrated back past this migration; dropping the table also
    /// discards every row stored in it.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropTable(
            name: "AppPortalLoginSessions");
    }
}

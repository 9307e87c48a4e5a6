/*
 * Adds two nullable columns to AppGuardians, a six-character binding code and a uuid user id, and
 * puts a plain index on each. Down undoes Up step by step, dropping the indexes before the columns
 * they cover.
 */
#nullable disable

using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace RenraTia.Migrations
{
    /// <summary>
    /// 家长绑定校园平台账号：新增绑定码 + 绑定后回写 UserId。
    /// </summary>
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261104042301_PortalGuardianBind")]
    public partial class PortalGuardianBind : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing guardian rows stay valid without a code, and PostgreSQL
            // rejects any value longer than 6 characters.
            migrationBuilder.AddColumn<string>(
                name: "BindCode",
                table: "AppGuardians",
                type: "character varying(6)",
                maxLength: 6,
                nullable: true);

            // Nullable uuid, and no foreign key is declared here, so the value is not checked
            // against any user table.
            migrationBuilder.AddColumn<Guid>(
                name: "UserId",
                table: "AppGuardians",
                type: "uuid",
                nullable: true);

            // The index is not unique, so two guardians may hold the same code at the database
            // level.
            migrationBuilder.CreateIndex(
                name: "IX_AppGuardians_BindCode",
                table: "AppGuardians",
                column: "BindCode");

            migrationBuilder.CreateIndex(
                name: "IX_AppGuardians_UserId",
                table: "AppGuardians",
                column: "UserId");
        }

        /// <summary>
        /// Rolling back deletes every stored binding code and linked user id.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_AppGuardians_BindCode",
                table: "AppGuardians");

            migrationBuilder.DropIndex(
                name: "IX_AppGuardians_UserId",
                table: "AppGuardians");

            migrationBuilder.DropColumn(
                name: "BindCode",
                table: "AppGuardians");

            migrationBuilder.DropColumn(
                name: "UserId",
                table: "AppGuardians");
        }
    }
}

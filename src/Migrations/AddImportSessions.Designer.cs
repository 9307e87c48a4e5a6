using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Volo.Abp.Identity;
using Volo.Abp.MultiTenancy;

#nullable disable

namespace RenraTia.Migrations
{
    public partial class AddImportSessions : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // TODO(M2): CreateTable AppImportSessions, AppImportSessionRows.
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "AppImportSessionRows");

            migrationBuilder.DropTable(
                name: "AppImportSessions");
        }
    }
}

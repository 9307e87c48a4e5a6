using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Volo.Abp.EntityFrameworkCore;

namespace RenraTia.Migrations;

public partial class AddSavedViews : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // TODO(M2): CreateTable AppSavedViews.
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropTable(name: "AppSavedViews");
    }
}

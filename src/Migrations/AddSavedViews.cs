/*
 * Creates the AppSavedViews table with a single non-null uuid Id column as its primary key, and
 * Down drops that table again.
 */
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
        migrationBuilder.CreateTable(
            name: "AppSavedViews",
            columns: table => new
            {
                Id = table.Column<Guid>(type: "uuid", nullable: false)
            },
            constraints: table =>
            {
                table.PrimaryKey("PK_AppSavedViews", x => x.Id);
            });
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping the table deletes every saved view row, so rolling back loses that data.
        migrationBuilder.DropTable(name: "AppSavedViews");
    }
}

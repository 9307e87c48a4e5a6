/*
 * EF Core migration bound to RenraTiaDbContext by its DbContext attribute; the Migration
 * identifier fixes its order among migrations.
 */
using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace RenraTia.Migrations
{
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261108180000_AddTenantBrandDisplayName")]
    public partial class AddTenantBrandDisplayName : Migration
    {
        /// <summary>
        /// Empty constructor; lets EF Core create the migration by reflection.
        /// </summary>
        public AddTenantBrandDisplayName()
        {
        }

        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "BrandDisplayName",
                table: "AppTenantProfiles",
                type: "character varying(128)",
                maxLength: 128,
                nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "BrandDisplayName",
                table: "AppTenantProfiles");
        }
    }
}

/*
 * Registers a migration for RenraTiaDbContext under its ID string, so EF Core can discover it and
 * order it among migrations by that ID.
 */
using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261103115605_LocalizationManagement")]
    public partial class LocalizationManagement : Migration
    {
        /// <summary>
        /// Adds nothing to base construction; EF Core instantiates migration classes through a
        /// parameterless constructor.
        /// </summary>
        public LocalizationManagement()
        {
        }

        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "AppLanguages",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    CultureName = table.Column<string>(type: "character varying(32)", maxLength: 32, nullable: false),
                    DisplayName = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: false),
                    IsEnabled = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppLanguages", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppLocalizationTexts",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    ResourceName = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: false),
                    CultureName = table.Column<string>(type: "character varying(32)", maxLength: 32, nullable: false),
                    Name = table.Column<string>(type: "character varying(256)", maxLength: 256, nullable: false),
                    Value = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppLocalizationTexts", x => x.Id);
                });

            migrationBuilder.CreateIndex(
                name: "IX_AppLanguages_CultureName",
                table: "AppLanguages",
                column: "CultureName",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppLanguages_IsEnabled",
                table: "AppLanguages",
                column: "IsEnabled");

            migrationBuilder.CreateIndex(
                name: "IX_AppLocalizationTexts_ResourceName_CultureName",
                table: "AppLocalizationTexts",
                columns: new[] { "ResourceName", "CultureName" });

            migrationBuilder.CreateIndex(
                name: "UX_AppLocalizationTexts_Key",
                table: "AppLocalizationTexts",
                columns: new[] { "ResourceName", "CultureName", "Name" },
                unique: true)
                .Annotation("Npgsql:NullsDistinct", false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "AppLocalizationTexts");

            migrationBuilder.DropTable(
                name: "AppLanguages");
        }
    }
}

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
            // TODO(M2): CreateTable AppLanguages, AppLocalizationTexts.
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // TODO(M2): inverse of Up.
        }
    }
}

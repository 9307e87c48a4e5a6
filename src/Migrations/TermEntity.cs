/*
 * Undoes the term migration by dropping the terms table, then the index on the classes' term
 * column, then that column.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(RenraTia.EntityFrameworkCore.RenraTiaDbContext))]
    [Migration("20261106040000_P18_1TermEntity")]
    public partial class TermEntity : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<Guid>(
                name: "TermId",
                table: "AppClasses",
                type: "uuid",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppClasses_TermId",
                table: "AppClasses",
                column: "TermId");

            migrationBuilder.CreateTable(
                name: "AppTerms",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppTerms", x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "AppTerms");

            // The index is dropped before its column, because PostgreSQL removes an index along
            // with its column and a later DropIndex would then fail.
            migrationBuilder.DropIndex(
                name: "IX_AppClasses_TermId",
                table: "AppClasses");

            migrationBuilder.DropColumn(
                name: "TermId",
                table: "AppClasses");
        }
    }
}

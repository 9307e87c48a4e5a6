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
    public partial class P18_1TermEntity : Migration
    {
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

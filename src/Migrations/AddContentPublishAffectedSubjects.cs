/*
 * Adds a required jsonb column to the content publish records table in three ordered steps: add it
 * as nullable, backfill existing rows, then make it non-null; rollback removes it entirely.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using RenraTia.EntityFrameworkCore;

#nullable disable

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261106105118_AddContentPublishAffectedSubjects")]
    public partial class AddContentPublishAffectedSubjects : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Created nullable first so rows that already exist can be added without a value.
            migrationBuilder.AddColumn<string>(
                name: "AffectedSubjectIds",
                table: "AppContentPublishRecords",
                type: "jsonb",
                nullable: true);

            // Every row needs a value before the next step, or setting NOT NULL fails on existing
            // rows.
            migrationBuilder.Sql(@"UPDATE ""AppContentPublishRecords"" SET ""AffectedSubjectIds"" = '[]' WHERE ""AffectedSubjectIds"" IS NULL;");

            migrationBuilder.AlterColumn<string>(
                name: "AffectedSubjectIds",
                table: "AppContentPublishRecords",
                type: "jsonb",
                nullable: false,
                oldClrType: typeof(string),
                oldType: "jsonb",
                oldNullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rollback discards any stored subject lists.
            migrationBuilder.DropColumn(
                name: "AffectedSubjectIds",
                table: "AppContentPublishRecords");
        }
    }
}

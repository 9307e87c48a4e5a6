/*
 * Up adds a non-null boolean LastRunFailed column to AppScheduledJobs, and Down drops it, so the
 * schema can move either way for the RenraTia context.
 */
#nullable disable

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(RenraTia.EntityFrameworkCore.RenraTiaDbContext))]
    [Migration("20261109114047_AddScheduledJobLastRunFailed")]
    public partial class AddScheduledJobLastRunFailed : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The false default fills every existing row, which lets a non-null column be added to
            // a table that already holds data.
            migrationBuilder.AddColumn<bool>(
                name: "LastRunFailed",
                table: "AppScheduledJobs",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any stored failure flags, and running Up again sets
            // every row back to false.
            migrationBuilder.DropColumn(
                name: "LastRunFailed",
                table: "AppScheduledJobs");
        }
    }
}

/*
 * Up adds two columns to AppMessageLogs and then an index over one of them, while Down removes the
 * index before the columns, so any retry data stored in between is lost.
 */
using System;
using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261103020249_MessageOutbox")]
    public partial class MessageOutbox : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so rows already in the table get null rather than a made-up retry time.
            migrationBuilder.AddColumn<DateTime>(
                name: "NextRetryTime",
                table: "AppMessageLogs",
                type: "timestamp with time zone",
                nullable: true);

            // A non-null column needs defaultValue 0 to fill existing rows; PostgreSQL rejects
            // adding it to a non-empty table otherwise.
            migrationBuilder.AddColumn<int>(
                name: "RetryCount",
                table: "AppMessageLogs",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // Status leads the key, so lookups by status alone, or by status plus a NextRetryTime
            // range, can use this index.
            migrationBuilder.CreateIndex(
                name: "IX_AppMessageLogs_Status_NextRetryTime",
                table: "AppMessageLogs",
                columns: new[] { "Status", "NextRetryTime" });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropped first, before NextRetryTime, the column it covers.
            migrationBuilder.DropIndex(
                name: "IX_AppMessageLogs_Status_NextRetryTime",
                table: "AppMessageLogs");

            migrationBuilder.DropColumn(
                name: "NextRetryTime",
                table: "AppMessageLogs");

            migrationBuilder.DropColumn(
                name: "RetryCount",
                table: "AppMessageLogs");
        }
    }
}

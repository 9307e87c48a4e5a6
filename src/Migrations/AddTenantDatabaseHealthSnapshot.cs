/*
 * Up adds three nullable columns to AppTenantDatabases and Down drops exactly those three, so
 * reverting restores the earlier table shape but discards any recorded check results.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using RenraTia.EntityFrameworkCore;

#nullable disable

namespace RenraTia.Migrations
{
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261108101500_AddTenantDatabaseHealthSnapshot")]
    public partial class AddTenantDatabaseHealthSnapshot : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows get NULL here, leaving "never checked" distinct from
            // false without needing a default value.
            migrationBuilder.AddColumn<bool>(
                name: "IsHealthy",
                table: "AppTenantDatabases",
                type: "boolean",
                nullable: true);

            // PostgreSQL stores timestamp with time zone as an absolute instant rather than a
            // local wall-clock time.
            migrationBuilder.AddColumn<DateTime>(
                name: "LastHealthCheckAt",
                table: "AppTenantDatabases",
                type: "timestamp with time zone",
                nullable: true);

            // The maxLength matches the varchar(256) type, so PostgreSQL rejects longer messages
            // rather than truncating them.
            migrationBuilder.AddColumn<string>(
                name: "LastHealthMessage",
                table: "AppTenantDatabases",
                type: "character varying(256)",
                maxLength: 256,
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a column deletes its stored values, so rolling back loses all health data.
            migrationBuilder.DropColumn(
                name: "IsHealthy",
                table: "AppTenantDatabases");

            migrationBuilder.DropColumn(
                name: "LastHealthCheckAt",
                table: "AppTenantDatabases");

            migrationBuilder.DropColumn(
                name: "LastHealthMessage",
                table: "AppTenantDatabases");
        }
    }
}

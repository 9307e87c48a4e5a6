/*
 * Rollback step of an Entity Framework Core migration bound to RenraTiaDbContext and recorded in
 * the migrations history under the id in its attribute.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using RenraTia.EntityFrameworkCore;

#nullable disable

namespace RenraTia.Migrations;

[DbContext(typeof(RenraTiaDbContext))]
[Migration("20261108163000_AddPortalLoginSessions")]
public partial class AddPortalLoginSessions : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // TODO(M2): CreateTable AppPortalLoginSessions.
    }

    /// <summary>
    /// Runs when the database is migrated back past this migration; dropping the table also
    /// discards every row stored in it.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropTable(
            name: "AppPortalLoginSessions");
    }
}

/*
 * Runs when EF Core migrates the database back past this migration.
 */
#pragma warning disable CS8981, CA1707, SA1649, SA1314

using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(RenraTia.EntityFrameworkCore.RenraTiaDbContext))]
    [Migration("20261109150000_AddAiInvocation")]
    public partial class AddAiInvocation : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "AppAiInvocations",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppAiInvocations", x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also deletes every row stored in it, so a rollback loses that
            // data.
            migrationBuilder.DropTable(
                name: "AppAiInvocations");
        }
    }
}

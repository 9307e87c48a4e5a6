/*
 * Creates the AppEnrollmentDailyClosings table for RenraTiaDbContext, keyed by a non-null uuid Id,
 * and Down drops it again. The timestamp prefix of the Migration attribute id sets where this
 * migration runs among the context's other migrations.
 */
using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using NpgsqlTypes;
using Volo.Abp.Data;
using Volo.Abp.EntityFrameworkCore;

#nullable disable

namespace RenraTia.Migrations
{
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261104100000_P11_4EnrollmentDailyClosing")]
    public partial class EnrollmentDailyClosings : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "AppEnrollmentDailyClosings",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    // Id is non-null and the primary key, so each row needs its own distinct uuid.
                    table.PrimaryKey("PK_AppEnrollmentDailyClosings", x => x.Id);
                });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every daily closing row stored in the table.
            migrationBuilder.DropTable(
                name: "AppEnrollmentDailyClosings");
        }
    }
}

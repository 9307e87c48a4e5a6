#nullable disable

using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

namespace RenraTia.Migrations
{
    public partial class EducationAttendance : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // TODO(M2): CreateTable AppConsumptionLogs, AppAttendanceRecords.
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "AppAttendanceRecords");

            migrationBuilder.DropTable(
                name: "AppConsumptionLogs");
        }
    }
}

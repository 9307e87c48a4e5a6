#nullable disable

using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using Volo.Abp.EntityFrameworkCore.Migrations;

namespace RenraTia.Migrations
{
    public partial class EducationAttendance : Migration
    {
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

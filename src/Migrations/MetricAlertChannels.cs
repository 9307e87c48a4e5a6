/*
 * Creates the AppMetricAlertRules table for RenraTiaDbContext, keyed by a non-null uuid Id, and
 * Down drops that same table.
 */
using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Volo.Abp.EntityFrameworkCore;

#nullable disable

namespace RenraTia.Migrations
{
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261106024538_P17_3MetricAlertChannels")]
    public partial class MetricAlertChannels : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The table created here is AppMetricAlertRules, so Down must drop that same name for
            // a rollback to succeed.
            migrationBuilder.CreateTable(
                name: "AppMetricAlertRules",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppMetricAlertRules", x => x.Id);
                });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back deletes all stored alert rule rows.
            migrationBuilder.DropTable(
                name: "AppMetricAlertRules");
        }
    }
}

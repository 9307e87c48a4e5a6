/*
 * Creates the AppMetricSamples table for RenraTiaDbContext with a non-null uuid Id as its primary
 * key, and Down drops it.
 */
using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Volo.Abp.EntityFrameworkCore;

#nullable disable

namespace RenraTia.Migrations
{
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261105150513_P16_4MetricSample")]
    public partial class MetricSamples : Migration
    {
        /// <summary>
        /// EF Core creates migrations through a public parameterless constructor, and this one does
        /// no setup.
        /// </summary>
        public MetricSamples()
        {
        }

        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "AppMetricSamples",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    // Id is the only column and the primary key, so each sample row needs its own
                    // uuid.
                    table.PrimaryKey("PK_AppMetricSamples", x => x.Id);
                });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back loses every stored sample.
            migrationBuilder.DropTable(
                name: "AppMetricSamples");
        }
    }
}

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
    public partial class P17_3MetricAlertChannels : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // TODO(M2): CreateTable AppMetricAlertRules (with its channel columns).
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // TODO(M2): inverse of Up.
        }
    }
}

/*
 * Adds a nullable TenantId column to AppReportSubscriptions and swaps the enabled/next-run index
 * for one led by TenantId; Down reverses the steps in the opposite order.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Volo.Abp;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore.Modeling;
using RenraTia.EntityFrameworkCore;

#nullable disable

namespace RenraTia.Migrations
{
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261105115030_P16_2b_ReportSubscriptionTenant")]
    public partial class ReportSubscriptionTenant : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_AppReportSubscriptions_IsEnabled_NextRunTime",
                table: "AppReportSubscriptions");

            // The column is nullable, so existing rows stay valid without a backfill and read as
            // having no tenant.
            migrationBuilder.AddColumn<Guid>(
                name: "TenantId",
                table: "AppReportSubscriptions",
                type: "uuid",
                nullable: true);

            // The index is created only after the column is added, because it lists TenantId. With
            // TenantId first, queries filtered by tenant, then IsEnabled and NextRunTime, can use
            // it.
            migrationBuilder.CreateIndex(
                name: "IX_AppReportSubscriptions_TenantId_IsEnabled_NextRunTime",
                table: "AppReportSubscriptions",
                columns: new[] { "TenantId", "IsEnabled", "NextRunTime" });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_AppReportSubscriptions_TenantId_IsEnabled_NextRunTime",
                table: "AppReportSubscriptions");

            // Dropping the column discards every tenant value stored since Up ran.
            migrationBuilder.DropColumn(
                name: "TenantId",
                table: "AppReportSubscriptions");

            // Restores the original two-column index.
            migrationBuilder.CreateIndex(
                name: "IX_AppReportSubscriptions_IsEnabled_NextRunTime",
                table: "AppReportSubscriptions",
                columns: new[] { "IsEnabled", "NextRunTime" });
        }
    }
}

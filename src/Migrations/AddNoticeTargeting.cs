/*
 * Extends the AppNotices table with a notice target type and an optional target key, and backfills
 * the type for existing rows that have a TargetUserId. Up adds both columns before running that
 * UPDATE and then indexes the pair, while Down undoes the steps in reverse order.
 */
using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace RenraTia.Migrations;

[DbContext(typeof(RenraTiaDbContext))]
[Migration("20261109070728_AddNoticeTargeting")]
public partial class AddNoticeTargeting : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.AddColumn<string>(
            "TargetKey",
            "AppNotices",
            "character varying(128)",
            maxLength: 128,
            nullable: true);

        // The default of 0 gives existing rows a value, so the NOT NULL column can be added. The
        // UPDATE below needs this column to exist first.
        migrationBuilder.AddColumn<int>(
            "TargetType",
            "AppNotices",
            "integer",
            nullable: false,
            defaultValue: 0);

        // 既存数据兼容：针对指定用户的老通知 → TargetType=User(1)
        migrationBuilder.Sql(
            "UPDATE \"AppNotices\" SET \"TargetType\" = 1 WHERE \"TargetUserId\" IS NOT NULL;");

        // The index is built after the backfill. TargetType leads the index, so it serves filters
        // on TargetType alone or on both columns.
        migrationBuilder.CreateIndex(
            "IX_AppNotices_TargetType_TargetKey",
            "AppNotices",
            new[] { "TargetType", "TargetKey" });
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // The index covers both columns, so it is dropped before either column is.
        migrationBuilder.DropIndex(
            "IX_AppNotices_TargetType_TargetKey",
            "AppNotices");

        migrationBuilder.DropColumn(
            "TargetKey",
            "AppNotices");

        migrationBuilder.DropColumn(
            "TargetType",
            "AppNotices");
    }
}

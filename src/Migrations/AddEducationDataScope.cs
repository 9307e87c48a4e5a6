/*
 * Adds a nullable department column to the student and class tables and indexes each one; Down
 * undoes this in reverse order. EF Core runs Up when the migration is applied and Down when it is
 * rolled back.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using RenraTia.EntityFrameworkCore;

#nullable disable

namespace RenraTia.Migrations
{
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261106111520_AddEducationDataScope")]
    public partial class AddEducationDataScope : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing student rows stay valid and read as null until a
            // department is set.
            migrationBuilder.AddColumn<Guid>(
                name: "DepartmentId",
                table: "AppStudents",
                type: "uuid",
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "DepartmentId",
                table: "AppClasses",
                type: "uuid",
                nullable: true);

            // These index names must match the ones Down drops.
            migrationBuilder.CreateIndex(
                name: "IX_AppStudents_DepartmentId",
                table: "AppStudents",
                column: "DepartmentId");

            migrationBuilder.CreateIndex(
                name: "IX_AppClasses_DepartmentId",
                table: "AppClasses",
                column: "DepartmentId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Indexes are dropped before the columns they cover.
            migrationBuilder.DropIndex(
                name: "IX_AppStudents_DepartmentId",
                table: "AppStudents");

            migrationBuilder.DropIndex(
                name: "IX_AppClasses_DepartmentId",
                table: "AppClasses");

            // Dropping the columns discards any department values stored in them.
            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "AppStudents");

            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "AppClasses");
        }
    }
}

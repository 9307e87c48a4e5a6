/*
 * When this migration is reverted, EF Core runs Down, which drops three tables.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    public partial class EducationCourses : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // TODO(M2): CreateTable AppEnrollments (without OrderId), AppCourses, AppClasses
            // (without DepartmentId, TermId).
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table also deletes its rows, so rolling back loses all class, course and
            // enrollment data.
            migrationBuilder.DropTable(
                name: "AppClasses");

            migrationBuilder.DropTable(
                name: "AppCourses");

            migrationBuilder.DropTable(
                name: "AppEnrollments");
        }
    }
}

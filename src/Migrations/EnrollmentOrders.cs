/*
 * Undoes the enrollment-orders schema in one Down step: the order column leaves enrollments first,
 * then the dependent tables, then the orders table.
 */
using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations
{
    public partial class EnrollmentOrders : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "AppEnrollmentOrders",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppEnrollmentOrders", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppEnrollmentRefunds",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppEnrollmentRefunds", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppEnrollmentPayments",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppEnrollmentPayments", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppEnrollmentOrderItems",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppEnrollmentOrderItems", x => x.Id);
                });

            migrationBuilder.AddColumn<Guid>(
                name: "OrderId",
                table: "AppEnrollments",
                type: "uuid",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping this column deletes every enrollment's order id for good.
            migrationBuilder.DropColumn(
                name: "OrderId",
                table: "AppEnrollments");

            migrationBuilder.DropTable(
                name: "AppEnrollmentOrderItems");

            migrationBuilder.DropTable(
                name: "AppEnrollmentPayments");

            migrationBuilder.DropTable(
                name: "AppEnrollmentRefunds");

            // AppEnrollmentOrders is dropped last, after every column and table that could
            // reference it.
            migrationBuilder.DropTable(
                name: "AppEnrollmentOrders");
        }
    }
}

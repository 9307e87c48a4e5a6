/*
 * Reverts the ReviewTickets migration: EF Core calls Down when this migration is rolled back, and
 * it drops each of the three review tables with a separate DropTable call.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    public partial class ReviewTickets : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // TODO(M2): CreateTable AppReviewTickets, AppReviewSteps, AppReviewActions.
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "AppReviewActions");

            migrationBuilder.DropTable(
                name: "AppReviewSteps");

            migrationBuilder.DropTable(
                name: "AppReviewTickets");
        }
    }
}

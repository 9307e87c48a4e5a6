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
            migrationBuilder.CreateTable(
                name: "AppReviewTickets",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    TenantId = table.Column<Guid>(type: "uuid", nullable: true),
                    TicketNo = table.Column<string>(type: "character varying(32)", maxLength: 32, nullable: false),
                    BizType = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: false),
                    BizKey = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: false),
                    Title = table.Column<string>(type: "character varying(128)", maxLength: 128, nullable: false),
                    Summary = table.Column<string>(type: "character varying(1024)", maxLength: 1024, nullable: true),
                    SubmitterName = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    CurrentStep = table.Column<int>(type: "integer", nullable: false),
                    CreationTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    CreatorId = table.Column<Guid>(type: "uuid", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppReviewTickets", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppReviewSteps",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    TicketId = table.Column<Guid>(type: "uuid", nullable: false),
                    Step = table.Column<int>(type: "integer", nullable: false),
                    ApproverUserId = table.Column<Guid>(type: "uuid", nullable: true),
                    ApproverName = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppReviewSteps", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AppReviewSteps_AppReviewTickets_TicketId",
                        column: x => x.TicketId,
                        principalTable: "AppReviewTickets",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "AppReviewActions",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uuid", nullable: false),
                    TicketId = table.Column<Guid>(type: "uuid", nullable: false),
                    OperatorName = table.Column<string>(type: "character varying(64)", maxLength: 64, nullable: false),
                    Remark = table.Column<string>(type: "character varying(512)", maxLength: 512, nullable: true),
                    CreationTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    CreatorId = table.Column<Guid>(type: "uuid", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppReviewActions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AppReviewActions_AppReviewTickets_TicketId",
                        column: x => x.TicketId,
                        principalTable: "AppReviewTickets",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_AppReviewTickets_BizType_BizKey_Status",
                table: "AppReviewTickets",
                columns: new[] { "BizType", "BizKey", "Status" });

            migrationBuilder.CreateIndex(
                name: "IX_AppReviewTickets_Status_CurrentStep",
                table: "AppReviewTickets",
                columns: new[] { "Status", "CurrentStep" });

            migrationBuilder.CreateIndex(
                name: "IX_AppReviewTickets_TenantId_Status_CreationTime",
                table: "AppReviewTickets",
                columns: new[] { "TenantId", "Status", "CreationTime" });

            migrationBuilder.CreateIndex(
                name: "IX_AppReviewTickets_TicketNo",
                table: "AppReviewTickets",
                column: "TicketNo",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppReviewSteps_ApproverUserId_Step",
                table: "AppReviewSteps",
                columns: new[] { "ApproverUserId", "Step" });

            migrationBuilder.CreateIndex(
                name: "IX_AppReviewSteps_TicketId_Step",
                table: "AppReviewSteps",
                columns: new[] { "TicketId", "Step" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppReviewActions_TicketId_CreationTime",
                table: "AppReviewActions",
                columns: new[] { "TicketId", "CreationTime" });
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

/*
 * Declares a migration tied to RenraTiaDbContext; EF Core finds it by its Migration attribute id,
 * whose timestamp prefix orders it among that context's migrations.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using RenraTia.EntityFrameworkCore;

#nullable disable

namespace RenraTia.Migrations
{
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261104141751_P12_3MessageSecondaryChannels")]
    public partial class MessageSecondaryChannels : Migration
    {
        /// <summary>
        /// EF Core creates migrations through a public parameterless constructor, and this one does
        /// no setup.
        /// </summary>
        public MessageSecondaryChannels()
        {
        }

        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The model has no secondary-channel columns on the message tables: nothing to add.
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Up adds nothing, so there is nothing to drop.
        }
    }
}

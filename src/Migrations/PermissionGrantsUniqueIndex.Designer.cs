using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace RenraTia.Migrations
{
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261103004610_PermissionGrantsUniqueIndex")]
    public partial class PermissionGrantsUniqueIndex : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // TODO(M2): the unique permission-grant index of the model.
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // TODO(M2): inverse of Up.
        }
    }
}

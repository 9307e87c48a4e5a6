using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261103050558_NumberingAndTenantCode")]
    public partial class NumberingAndTenantCode : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // TODO(M2): CreateTable AppNumberSequences with its unique (TenantId, BizCode, Period)
            // index; AbpTenants gets Code.
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // TODO(M2): inverse of Up.
        }
    }
}

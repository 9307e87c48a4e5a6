using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Volo.Abp.EntityFrameworkCore;

#nullable disable

namespace RenraTia.Migrations
{
    /// <summary>
    /// EF Core Migration：租户画像数据层。
    /// </summary>
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261108170000_AddTenantProfilesAndAudit")]
    public partial class AddTenantProfilesAndAudit : Migration
    {
    }
}

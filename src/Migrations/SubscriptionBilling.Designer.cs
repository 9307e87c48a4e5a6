using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations
{
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261102123529_SubscriptionBilling")]
    public partial class SubscriptionBilling : Migration
    {
    }
}

using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Volo.Abp.EntityFrameworkCore;

#nullable disable

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    public partial class P16_2b_ReportSubscriptionTenant : Migration
    {
    }
}

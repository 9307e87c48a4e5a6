using RenraTia.EntityFrameworkCore;
using RenraTia.Enums;
using RenraTia.Metadata;
using RenraTia.ReviewTickets;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using Volo.Abp.EntityFrameworkCore.Metadata;

#nullable disable

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261103105357_ReviewTickets")]
    public partial class ReviewTickets : Migration
    {
    }
}

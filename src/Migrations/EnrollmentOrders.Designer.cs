using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;
using RenraTia.EntityFrameworkCore;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261104072848_EnrollmentOrders")]
    public partial class EnrollmentOrders : Migration
    {
    }
}

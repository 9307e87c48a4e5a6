using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations;

/// <inheritdoc />
[DbContext(typeof(RenraTiaDbContext))]
[Migration("20261104122712_P12_2HolidayUniqueFilter")]
public partial class P12_2HolidayUniqueFilter : Migration
{
}

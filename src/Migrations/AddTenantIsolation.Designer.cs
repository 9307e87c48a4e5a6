using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations;

/// <inheritdoc />
[DbContext(typeof(RenraTiaDbContext))]
[Migration("20261106052218_AddTenantIsolation")]
public partial class AddTenantIsolation : Migration
{
}

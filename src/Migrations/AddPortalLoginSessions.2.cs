using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;

#nullable disable

namespace RenraTia.Migrations;

[DbContext(typeof(RenraTiaDbContext))]
[Migration("20261108163000_AddPortalLoginSessions")]
public partial class AddPortalLoginSessions : Migration
{
}

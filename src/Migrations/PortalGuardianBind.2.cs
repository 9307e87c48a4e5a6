#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

using Microsoft.EntityFrameworkCore.Migrations;

namespace RenraTia.Migrations;

/// <inheritdoc />
public partial class PortalGuardianBind : Migration
{
}

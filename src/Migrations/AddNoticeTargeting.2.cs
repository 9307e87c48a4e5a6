using Microsoft.EntityFrameworkCore.Migrations;

namespace RenraTia.Migrations;

public partial class AddNoticeTargeting : Migration
{
}

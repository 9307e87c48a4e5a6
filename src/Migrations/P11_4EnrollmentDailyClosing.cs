using Microsoft.EntityFrameworkCore.Migrations;

namespace RenraTia.Migrations
{
    public partial class P11_4EnrollmentDailyClosing : Migration
    {
    }
}

using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations
{
    public partial class P12_2TeacherPayRate : Migration
    {
    }
}

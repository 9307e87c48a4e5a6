using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(RenraTiaDbContext))]
    [Migration("20261104025114_EducationAttendance")]
    public partial class EducationAttendance : Migration
    {
    }
}

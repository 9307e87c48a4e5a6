#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(RenraTia.EntityFrameworkCore.RenraTiaDbContext))]
    [Migration("20261104033521_EducationClosure")]
    public partial class EducationClosure : Migration
    {
    }
}

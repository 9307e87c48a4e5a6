using RenraTia.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;


// ReSharper disable once CheckNamespace

namespace RenraTia.Migrations;

/// <inheritdoc />
[DbContext(typeof(RenraTiaDbContext))]
[Migration("20261103235953_EducationCourses")]
public partial class EducationCourses : Migration
{
}

/*
 * Declares an EF Core migration class whose constructor adds nothing to the base constructor's
 * work.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations;

public partial class EducationStudents : Migration
{
    public EducationStudents()
    {

    }
}

using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace RenraTia.Migrations
{
    public partial class Platform : Migration
    {
    }
}

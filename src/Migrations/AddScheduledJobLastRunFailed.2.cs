using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RenraTia.Migrations
{
    /// <inheritdoc />
    public partial class AddScheduledJobLastRunFailed : Migration
    {
    }
}

#nullable disable

namespace RenraTia.Migrations
{
    [global::Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(global::RenraTia.EntityFrameworkCore.RenraTiaDbContext))]
    [global::Microsoft.EntityFrameworkCore.Migrations.Migration("20261102104311_Initial")]
    public partial class Initial : global::Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}

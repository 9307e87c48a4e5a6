#nullable disable

namespace RenraTia.Migrations
{
    public partial class Initial : global::Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}

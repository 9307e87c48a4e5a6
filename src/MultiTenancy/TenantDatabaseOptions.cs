/*
 * Holds tenant database settings: the maintenance database name, whether dedicated users are
 * created with a name prefix, and the platform tenant slug.
 */
namespace RenraTia.MultiTenancy;

public class TenantDatabaseOptions
{
    public string MaintenanceDatabase { get; set; } = "postgres";

    public bool CreateDedicatedUser { get; set; } = false;

    public string PlatformTenantSlug { get; set; } = "platform";

    public string DedicatedUserPrefix { get; set; } = "ln_";

    /// <summary>
    /// A blank or whitespace setting falls back to "postgres"; any other value is trimmed, so "
    /// maint " becomes "maint".
    /// </summary>
    public string GetMaintenanceDatabase()
    {
        return string.IsNullOrWhiteSpace(MaintenanceDatabase)
            ? "postgres"
            : MaintenanceDatabase.Trim();
    }
}

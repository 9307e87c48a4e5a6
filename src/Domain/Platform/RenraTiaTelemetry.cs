// The application's metrics.
using System.Diagnostics.Metrics;

namespace RenraTia.Platform.Telemetry;

public static class RenraTiaTelemetry
{
    /// <summary>
    /// Static, so one Meter named "RenraTia" exists per process; listeners subscribe by that name.
    /// </summary>
    private static readonly Meter Meter = new("RenraTia");

    public static readonly Counter<long> NumberingIssued = Meter.CreateCounter<long>("renratia.numbering.issued");
}

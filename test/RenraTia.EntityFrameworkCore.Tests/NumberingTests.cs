// Numbering: snowflake ids and per tenant, code and period counters, on a clock the test sets.
using System.Diagnostics.Metrics;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RenraTia.Platform.Numbering;
using RenraTia.Platform.Telemetry;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Timing;
using Volo.Abp.Uow;
using Xunit;

namespace RenraTia.EntityFrameworkCore.Tests;

/// <summary>
/// The fixture is both the test database and the application's IClock, so a test moves time for
/// every service just by assigning Now.
/// </summary>
public class NumberingTestDatabase : TestDatabase, IClock
{
    /// <summary>
    /// Now starts at 2025-03-07 10:00 UTC. One fixture instance is shared by the whole class, so a
    /// test that moves the clock changes it for later tests; each test that depends on the date
    /// sets Now itself before numbering.
    /// </summary>
    public DateTime Now { get; set; } = new(2025, 3, 7, 10, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// This object is registered as a singleton instance, so an assignment to Now is seen at once,
    /// with no rebuild of the container.
    /// </summary>
    protected override void ConfigureServices(IServiceCollection services) => services.AddSingleton<IClock>(this);

    /// <summary>
    /// These rules win over what the caller passes, and they replace all three values together. RUL
    /// gives "R-", six digits and a yearly period. PRE sets only the prefix "P", yet the test gets
    /// a daily date and four digits rather than the caller's 2 and None.
    /// </summary>
    protected override IEnumerable<KeyValuePair<string, string?>> Settings() =>
    [
        new("Numbering:Rules:RUL:Prefix", "R-"),
        new("Numbering:Rules:RUL:SequenceLength", "6"),
        new("Numbering:Rules:RUL:Period", "Yearly"),
        new("Numbering:Rules:PRE:Prefix", "P"),
    ];
}

public class NumberingTests(NumberingTestDatabase db) : IClassFixture<NumberingTestDatabase>
{
    /// <summary>
    /// Each call switches the ambient tenant, opens a fresh scope and a new transactional unit of
    /// work, and completes it. Each number is therefore committed before the next call. The
    /// defaults give prefix SO, four digits and a daily period.
    /// </summary>
    private async Task<string> NextAsync(string code, string prefix = "SO", int length = 4, NumberingPeriod period = NumberingPeriod.Daily, Guid? tenantId = null)
    {
        // Change returns a disposable that restores the previous tenant, and null selects the
        // host. Disposal runs in reverse order: the unit of work, then the scope, then the tenant.
        using var tenant = db.Services.GetRequiredService<ICurrentTenant>().Change(tenantId);
        await using var scope = db.Services.CreateAsyncScope();
        // requiresNew keeps it out of any outer unit of work. When NextAsync throws, CompleteAsync
        // never runs, so nothing is committed. The refused-code test depends on this to see the
        // row count unchanged.
        using var uow = scope.ServiceProvider.GetRequiredService<IUnitOfWorkManager>().Begin(requiresNew: true, isTransactional: true);
        var number = await scope.ServiceProvider.GetRequiredService<INumberingService>().NextAsync(code, prefix, length, period);
        await uow.CompleteAsync();
        return number;
    }

    /// <summary>
    /// The listener enables only the NumberingIssued instrument and sums its measurements by the
    /// first tag's value. The caller disposes the returned listener to stop counting.
    /// </summary>
    private static MeterListener Count(Dictionary<string, long> issued)
    {
        var listener = new MeterListener();
        listener.InstrumentPublished = (instrument, l) =>
        {
            if (instrument == RenraTiaTelemetry.NumberingIssued)
            {
                l.EnableMeasurementEvents(instrument);
            }
        };
        listener.SetMeasurementEventCallback<long>((_, value, tags, _) =>
        {
            var code = (string)tags[0].Value!;
            // The measured value is added, not the number of events, so a single measurement of 2
            // would count as two numbers.
            issued[code] = issued.GetValueOrDefault(code) + value;
        });
        listener.Start();
        return listener;
    }

    [Fact]
    public async Task Ids_rise_and_numbers_count_up_formatted_and_counted()
    {
        var service = db.Services.GetRequiredService<INumberingService>();
        var ids = new List<long>();
        for (var i = 0; i < 5; i++)
        {
            ids.Add(await service.NextIdAsync());
        }
        // Sorting and then removing duplicates gives back the same list only if the ids strictly
        // increase. For example, [5,3] fails the order check and [3,3] fails the duplicate check.
        Assert.Equal(ids.Order().Distinct(), ids);

        db.Now = new DateTime(2025, 3, 7, 10, 0, 0, DateTimeKind.Utc);
        var issued = new Dictionary<string, long>();
        using (Count(issued))
        {
            // The format is prefix, then the date as yyyyMMdd for a daily period, then a
            // zero-padded sequence: SO + 20250307 + 0001.
            Assert.Equal(["SO202503070001", "SO202503070002", "SO202503070003"], new[] { await NextAsync("ORD"), await NextAsync("ORD"), await NextAsync("ORD") });
        }
        // The listener is disposed before this check, so the count covers exactly the three calls
        // above.
        Assert.Equal(3, issued["ORD"]);
    }

    [Fact]
    public async Task Counters_are_separate_per_tenant_code_and_period_from_the_clock()
    {
        var tenantId = Guid.NewGuid();
        db.Now = new DateTime(2025, 3, 7, 10, 0, 0, DateTimeKind.Utc);
        // Counters are keyed by tenant, code and period, not by prefix. Each line here opens a new
        // counter and starts at 001. Monthly adds yyyyMM, yearly adds yyyy, and None adds no date.
        Assert.Equal("IN202503001", await NextAsync("INV", "IN", 3, NumberingPeriod.Monthly));
        Assert.Equal("IN202503001", await NextAsync("INV", "IN", 3, NumberingPeriod.Monthly, tenantId));
        Assert.Equal("IN202503001", await NextAsync("BIL", "IN", 3, NumberingPeriod.Monthly));
        Assert.Equal("IN2025001", await NextAsync("INV", "IN", 3, NumberingPeriod.Yearly));
        Assert.Equal("IN001", await NextAsync("INV", "IN", 3, NumberingPeriod.None));

        // 23:00 on 31 March still falls in March, so the March counters for the host and the
        // tenant each move on to 002.
        db.Now = new DateTime(2025, 3, 31, 23, 0, 0, DateTimeKind.Utc);
        Assert.Equal("IN202503002", await NextAsync("INV", "IN", 3, NumberingPeriod.Monthly));
        Assert.Equal("IN202503002", await NextAsync("INV", "IN", 3, NumberingPeriod.Monthly, tenantId));
        // Midnight on 1 April belongs to the new month, so a fresh counter starts at 001.
        db.Now = new DateTime(2025, 4, 1, 0, 0, 0, DateTimeKind.Utc);
        Assert.Equal("IN202504001", await NextAsync("INV", "IN", 3, NumberingPeriod.Monthly));
    }

    [Fact]
    public async Task A_rule_replaces_prefix_length_and_period_together_and_bad_codes_are_refused_first()
    {
        db.Now = new DateTime(2025, 3, 7, 10, 0, 0, DateTimeKind.Utc);
        // R- + 2025 + 000001: the rule's six digits and yearly period override the caller's 2 and
        // Daily.
        Assert.Equal("R-2025000001", await NextAsync("RUL", "X", 2, NumberingPeriod.Daily));
        Assert.Equal("P202503070001", await NextAsync("PRE", "X", 2, NumberingPeriod.None));

        // This baseline row count proves that refused codes create no sequence row.
        var rows = await db.WithContextAsync(c => c.NumberSequences.CountAsync());
        var issued = new Dictionary<string, long>();
        using (Count(issued))
        {
            // An empty code, a whitespace-only code and a 33-character code are each refused with
            // ArgumentException. No telemetry is emitted and no row is written, so validation runs
            // before any counter is touched.
            foreach (var code in new[] { "", "  ", new string('A', 33) })
            {
                await Assert.ThrowsAsync<ArgumentException>(() => NextAsync(code));
            }
        }
        Assert.Empty(issued);
        Assert.Equal(rows, await db.WithContextAsync(c => c.NumberSequences.CountAsync()));
        // A 32-character code is accepted, so 32 is the inclusive limit. A code never used before
        // starts at 0001.
        Assert.Equal("SO202503070001", await NextAsync(new string('A', 32)));
    }
}

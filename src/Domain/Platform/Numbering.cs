// Document numbering: the period, its key, the formatted number and the configured rules.
using System.Globalization;
using Microsoft.Extensions.Configuration;
using Volo.Abp.DependencyInjection;

namespace RenraTia.Platform.Numbering;

public interface INumberingService
{
    Task<long> NextIdAsync();

    /// <summary>
    /// Defaults: a four-digit sequence under a daily period key.
    /// </summary>
    Task<string> NextAsync(string bizCode, string prefix, int sequenceLength = 4, NumberingPeriod period = NumberingPeriod.Daily);
}

public enum NumberingPeriod
{
    None,
    Yearly,
    Monthly,
    Daily
}

public static class NumberingPeriodKey
{
    /// <summary>
    /// Culture-invariant formats keep the key's digits stable: Yearly gives four digits, Monthly
    /// six, Daily eight, and None an empty key.
    /// </summary>
    public static string From(NumberingPeriod period, DateTime now) => period switch
    {
        NumberingPeriod.Yearly => now.ToString("yyyy", CultureInfo.InvariantCulture),
        NumberingPeriod.Monthly => now.ToString("yyyyMM", CultureInfo.InvariantCulture),
        NumberingPeriod.Daily => now.ToString("yyyyMMdd", CultureInfo.InvariantCulture),
        _ => ""
    };

    /// <summary>
    /// The period argument is not read, and PadLeft only pads: prefix "SO", an eight-digit key,
    /// value 7 and length 4 give "SO" + key + "0007", while 12345 keeps all five digits.
    /// </summary>
    public static string Format(string prefix, NumberingPeriod period, string periodKey, long nextValue, int sequenceLength)
        => prefix + periodKey + nextValue.ToString(CultureInfo.InvariantCulture).PadLeft(sequenceLength, '0');
}

public class NumberingRule
{
    public string Prefix { get; set; }
    public int SequenceLength { get; set; } = 4;
    public NumberingPeriod Period { get; set; } = NumberingPeriod.Daily;
}

public class NumberingRulesStore(IConfiguration configuration) : ITransientDependency
{
    /// <summary>
    /// Binds the section Numbering:Rules:{bizCode}; a missing section yields null, and keys absent
    /// from a present section keep the defaults 4 and Daily.
    /// </summary>
    public Task<NumberingRule?> FindEffectiveAsync(string bizCode)
        => Task.FromResult(configuration.GetSection($"Numbering:Rules:{bizCode}").Get<NumberingRule>());
}

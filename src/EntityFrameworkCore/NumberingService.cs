/*
 * Issues two kinds of identifiers: numeric ids from the Yitter snowflake generator, and formatted
 * document numbers backed by a counter row in AppNumberSequences for each tenant, business code
 * and period. A number request first lets a stored rule, if one is found, replace the caller's
 * prefix, length and period. It then derives the period key from the clock, bumps the counter
 * atomically with one PostgreSQL upsert, records a telemetry count and formats the result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dapper;
using RenraTia.Platform.Numbering;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Guids;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Timing;
using RenraTia.Platform.Telemetry;
using Yitter.IdGenerator;

namespace RenraTia.EntityFrameworkCore;

public class NumberingService : INumberingService, ITransientDependency
{
    private readonly IDbContextProvider<RenraTiaDbContext> _dbContextProvider;
    private readonly ICurrentTenant _currentTenant;
    private readonly IClock _clock;
    private readonly IGuidGenerator _guidGenerator;
    private readonly NumberingRulesStore _rulesStore;

    public NumberingService(
        IDbContextProvider<RenraTiaDbContext> dbContextProvider,
        ICurrentTenant currentTenant,
        IClock clock,
        IGuidGenerator guidGenerator,
        NumberingRulesStore rulesStore)
    {
        _dbContextProvider = dbContextProvider;
        _currentTenant = currentTenant;
        _clock = clock;
        _guidGenerator = guidGenerator;
        _rulesStore = rulesStore;
    }

    public Task<long> NextIdAsync()
    {
        // The generator call is synchronous, so the value is wrapped in an already completed task.
        return Task.FromResult(YitIdHelper.NextId());
    }

    public async Task<string> NextAsync(string bizCode, string prefix, int sequenceLength = 4, NumberingPeriod period = NumberingPeriod.Daily)
    {
        // ABP's Check throws an ArgumentException for a null, blank or over-32-character code
        // before any database work happens.
        Check.NotNullOrWhiteSpace(bizCode, nameof(bizCode), maxLength: 32);
        Check.NotNullOrWhiteSpace(prefix, nameof(prefix));

        var rule = await _rulesStore.FindEffectiveAsync(bizCode);
        // A found rule overrides all three caller values together, not only the ones the caller
        // left at their defaults.
        if (rule != null)
        {
            prefix = rule.Prefix;
            sequenceLength = rule.SequenceLength;
            period = rule.Period;
        }

        var dbContext = await _dbContextProvider.GetDbContextAsync();
        var periodKey = NumberingPeriodKey.From(period, _clock.Now);
        var tenantId = _currentTenant.Id;

        // Passing the EF Core transaction makes the Dapper command join it, so the increment
        // commits or rolls back with the surrounding unit of work; when there is none the value is
        // null and the statement commits on its own.
        var transaction = dbContext.Database.CurrentTransaction?.GetDbTransaction();

        // The first request for a tenant, code and period inserts 1; each later request hits the
        // unique conflict and adds 1 in the same statement, so concurrent callers get distinct
        // values, e.g. 1, then 2, then 3. The fresh Id is stored only on insert.
        const string sql = """
            INSERT INTO "AppNumberSequences" ("Id", "BizCode", "Period", "CurrentValue", "TenantId")
            VALUES (@Id, @BizCode, @Period, 1, @TenantId)
            ON CONFLICT ("TenantId", "BizCode", "Period") DO UPDATE
               SET "CurrentValue" = "AppNumberSequences"."CurrentValue" + 1
            RETURNING "CurrentValue";
            """;

        var nextValue = await dbContext.Database.GetDbConnection().QuerySingleAsync<long>(
            new CommandDefinition(
                sql,
                new
                {
                    Id = _guidGenerator.Create(),
                    BizCode = bizCode,
                    Period = periodKey,
                    TenantId = tenantId
                },
                transaction,
                flags: CommandFlags.Buffered));

        // Reached only after the upsert returns a value, so a failed upsert is never counted.
        RenraTiaTelemetry.NumberingIssued.Add(1, new KeyValuePair<string, object?>("bizCode", bizCode));
        return NumberingPeriodKey.Format(prefix, period, periodKey, nextValue, sequenceLength);
    }
}

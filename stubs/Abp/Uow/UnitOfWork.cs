// Stand-in for Volo.Abp.Uow: a unit of work over the ABP contexts of the current DI scope. Completing
// it saves them (and commits the transaction it began); disposing it uncompleted discards both.
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;

namespace Volo.Abp.Uow;

public interface IUnitOfWork : IDisposable
{
    Task CompleteAsync(CancellationToken cancellationToken = default);
}

public interface IUnitOfWorkManager
{
    IUnitOfWork Begin(bool requiresNew = false, bool isTransactional = false);
}

// Scoped: a new unit of work is one per scope, as the callers open a scope for each.
public class UnitOfWorkManager(IServiceProvider serviceProvider) : IUnitOfWorkManager, IScopedDependency
{
    public IUnitOfWork Begin(bool requiresNew = false, bool isTransactional = false) =>
        new UnitOfWork(serviceProvider.GetServices<IEfCoreDbContext>().Cast<DbContext>().ToList(), isTransactional);
}

public class UnitOfWork : IUnitOfWork
{
    private readonly List<DbContext> _dbContexts;
    private readonly List<IDbContextTransaction> _transactions = new();
    private bool _completed;

    public UnitOfWork(List<DbContext> dbContexts, bool isTransactional)
    {
        _dbContexts = dbContexts;
        if (isTransactional)
        {
            _transactions.AddRange(dbContexts.Where(c => c.Database.CurrentTransaction == null)
                .Select(c => c.Database.BeginTransaction()));
        }
    }

    public async Task CompleteAsync(CancellationToken cancellationToken = default)
    {
        foreach (var dbContext in _dbContexts)
        {
            await dbContext.SaveChangesAsync(cancellationToken);
        }

        foreach (var transaction in _transactions)
        {
            await transaction.CommitAsync(cancellationToken);
        }

        _completed = true;
    }

    public void Dispose()
    {
        _transactions.ForEach(t => t.Dispose());
        if (!_completed)
        {
            _dbContexts.ForEach(c => c.ChangeTracker.Clear());
        }
    }
}

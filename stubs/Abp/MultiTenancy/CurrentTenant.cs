// Stand-in for Volo.Abp.MultiTenancy.Abstractions: the current tenant, held per async flow.
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.MultiTenancy;

/// <summary>
/// ABP's interface also has Name and IsAvailable, and its Change also takes a name.
/// </summary>
public interface ICurrentTenant
{
    Guid? Id { get; }

    IDisposable Change(Guid? id);
}

public class CurrentTenant : ICurrentTenant, ISingletonDependency
{
    private readonly AsyncLocal<Guid?> _current = new();

    public Guid? Id => _current.Value;

    public IDisposable Change(Guid? id)
    {
        var previous = _current.Value;
        _current.Value = id;
        return new DisposeAction(() => _current.Value = previous);
    }
}

// Stand-in for Volo.Abp.MultiTenancy.Abstractions: the current tenant, held per async flow.
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.MultiTenancy;

public interface ICurrentTenant
{
    Guid? Id { get; }

    string? Name { get; }

    bool IsAvailable { get; }

    IDisposable Change(Guid? id, string? name = null);
}

public class CurrentTenant : ICurrentTenant, ISingletonDependency
{
    private readonly AsyncLocal<(Guid? Id, string? Name)> _current = new();

    public Guid? Id => _current.Value.Id;

    public string? Name => _current.Value.Name;

    public bool IsAvailable => Id.HasValue;

    public IDisposable Change(Guid? id, string? name = null)
    {
        var previous = _current.Value;
        _current.Value = (id, name);
        return new DisposeAction(() => _current.Value = previous);
    }
}

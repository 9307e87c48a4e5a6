// Runs read-only SQL outside EF Core.
namespace RenraTia.Data;

public interface IReadOnlyQueryExecutor
{
    /// <summary>
    /// The class constraint limits rows to reference types; ExecuteScalarAsync has none, so it can
    /// return a value type such as long.
    /// </summary>
    Task<List<T>> QueryAsync<T>(string sql, object? param = null, CancellationToken cancellationToken = default) where T : class;

    Task<T?> QueryFirstOrDefaultAsync<T>(string sql, object? param = null, CancellationToken cancellationToken = default) where T : class;

    Task<T?> ExecuteScalarAsync<T>(string sql, object? param = null, CancellationToken cancellationToken = default);
}

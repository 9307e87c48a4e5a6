// Open API clients and their call logs.
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;

namespace RenraTia.Platform.OpenApi;

public class ApiClient : Entity<Guid>
{
    public string Name { get; set; } = string.Empty;
    public string KeyId { get; set; } = string.Empty;
    /// <summary>
    /// Holds a hash of the secret rather than the secret itself; Scopes and AllowedIps are free
    /// strings whose format is not set here.
    /// </summary>
    public string SecretHash { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string? AllowedIps { get; set; }
    public string? Scopes { get; set; }
}

/// <summary>
/// Every call field is nullable, so a row can be written even when the key id or the client is
/// unknown.
/// </summary>
public class ApiCallLog : CreationAuditedEntity<Guid>
{
    public string? KeyId { get; set; }
    public string? ClientName { get; set; }
    public string? Method { get; set; }
    public string? Path { get; set; }
    public string? IpAddress { get; set; }
    public string? FailReason { get; set; }
}

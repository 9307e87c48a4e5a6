// Interface languages and their translated texts.
using Volo.Abp.Domain.Entities;

namespace RenraTia.Localization;

public class AppLanguage : Entity<Guid>
{
    public string CultureName { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public bool IsEnabled { get; set; }
}

/// <summary>
/// Nothing here makes ResourceName, CultureName and Name unique together, and CultureName matches
/// AppLanguage only by string value, with no key between them.
/// </summary>
public class AppLocalizationText : Entity<Guid>
{
    public string ResourceName { get; set; } = string.Empty;
    public string CultureName { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
}

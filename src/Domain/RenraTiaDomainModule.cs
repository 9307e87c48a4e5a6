// The domain module and the project-wide constants, switches and configurators.
using Volo.Abp.Modularity;
using Volo.Abp.Threading;

namespace RenraTia;

public class RenraTiaDomainModule : AbpModule
{
}

public static class RenraTiaConsts
{
    public const string DbTablePrefix = "App";
    /// <summary>
    /// Null leaves tables in the database's default schema.
    /// </summary>
    public const string? DbSchema = null;
}

public static class RenraTiaEducationFeature
{
    /// <summary>
    /// A settable static that is true unless code sets it to false.
    /// </summary>
    public static bool Enabled { get; set; } = true;
}

public static class RenraTiaGlobalFeatureConfigurator
{
    /// <summary>
    /// OneTimeRunner runs its action at most once, so later Configure calls do nothing; the action
    /// passed is empty.
    /// </summary>
    private static readonly OneTimeRunner OneTimeRunner = new();

    public static void Configure() => OneTimeRunner.Run(() => { });
}

public static class RenraTiaModuleExtensionConfigurator
{
    private static readonly OneTimeRunner OneTimeRunner = new();

    public static void Configure() => OneTimeRunner.Run(() => { });
}

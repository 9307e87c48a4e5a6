// Stand-in for Volo.Abp.Ddd.Domain (ReplaceDbContextAttribute) and Volo.Abp.Data (ConnectionStringNameAttribute).
namespace Volo.Abp.DependencyInjection
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ReplaceDbContextAttribute(params Type[] replacedDbContextTypes) : Attribute
    {
        public Type[] ReplacedDbContextTypes { get; } = replacedDbContextTypes;
    }
}

namespace Volo.Abp.Data
{
    /// <summary>
    /// Accepts a null name, unlike ABP, which throws.
    /// </summary>
    public class ConnectionStringNameAttribute(string name) : Attribute
    {
        public string Name { get; } = name;
    }
}

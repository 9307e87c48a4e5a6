/*
 * Makes EF Core cache a separate model for each combination of context type, design-time flag and
 * RenraTiaEducationFeature.Enabled.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace RenraTia.EntityFrameworkCore;
public class RenraTiaModelCacheKeyFactory : IModelCacheKeyFactory
{
    public object Create(DbContext context, bool designTime)
    {
        return (context.GetType(), designTime, RenraTiaEducationFeature.Enabled);
    }
}

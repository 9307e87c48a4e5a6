/*
 * Concrete SysDictType repository that exposes the base class's queries through
 * ISysDictTypeRepository and adds nothing of its own.
 */
using RenraTia.EntityFrameworkCore;
using System;
using Volo.Abp.EntityFrameworkCore;

namespace RenraTia.BasicConfiguration
{
    /// <summary>
    /// SysDictType 仓储实现类（Repository）
    /// 所有 ef core 有关的方法请在 EfCoreSysDictTypeRepositoryBase 类中添加
    /// 无需手动执行 DbContext.SaveChanges() 方法，UnitOfWork 会统一提交
    /// 只读方法已启用 .AsNoTracking() 方法，禁止使用 .AsNoTracking(false) 来启用跟踪
    /// 禁止使用 .Result , .ResultAsync() 会导致死锁，必须使用 await
    /// </summary>
    public class EfCoreSysDictTypeRepository: EfCoreSysDictTypeRepositoryBase, ISysDictTypeRepository
    {
        /// <summary>
        /// Passes the context provider straight to the base repository.
        /// </summary>
        public EfCoreSysDictTypeRepository(IDbContextProvider<RenraTiaDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }
    }
}

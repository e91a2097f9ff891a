using System.Windows;
using EvroVo.Domain.Data.Repositories;

namespace EvroVo.Domain.Data
{
    /// <summary>
    /// 工作单元
    /// </summary>
    public interface IUnitOfWork : System.IDisposable
    {
        /// <summary>
        /// 获取仓储
        /// </summary>
        TRepository GetRepository<TRepository>(System.Int64? userID = null) where TRepository : IRepository;
   
        /// <summary>
        /// Nothing in this contract says what happens to pending work if the unit is disposed
        /// without Commit.
        /// </summary>
        void Commit();

        /// <summary>
        /// 当前用户物料库中加入本事务的批量插入
        /// </summary>
        IBulkInsert<TEntity> GetBulkInsert<TEntity>();

        /// <summary>
        /// 在本事务中对当前用户的物料库执行SQL
        /// </summary>
        int Execute(string sql);
    }
}

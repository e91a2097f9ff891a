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
    }
}

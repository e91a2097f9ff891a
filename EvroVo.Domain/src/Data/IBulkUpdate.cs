using System.Collections.Generic;

namespace EvroVo.Domain.Data
{
    /// <summary>
    /// 批量更新
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    public interface IBulkUpdate<TEntity> : System.IDisposable
    {
        /// <summary>
        /// 更新到数据库
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        System.Int32 Update(TEntity entity);

        /// <summary>
        /// 更新到数据库
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        System.Int32 Update(System.Collections.Generic.IEnumerable<TEntity> entities);

    }
}

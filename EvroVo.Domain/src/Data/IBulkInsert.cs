using System.Collections.Generic;

namespace EvroVo.Domain.Data
{
    /// <summary>
    /// Disposable, so callers should wrap it in a using block to release whatever it holds open.
    /// </summary>
    public interface IBulkInsert<TEntity> : System.IDisposable
    {
        /// <summary>
        /// 插入到数据库（获得ID）
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        System.Int64 Insert(TEntity entity);

        /// <summary>
        /// 插入到数据库（获得ID）
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        System.Collections.Generic.IEnumerable<System.Int64> Insert(System.Collections.Generic.IEnumerable<TEntity> entities);

        /// <summary>
        /// 是否需要查询ID
        /// </summary>
        System.Boolean IsNeedQueryId { get; }

    }
}

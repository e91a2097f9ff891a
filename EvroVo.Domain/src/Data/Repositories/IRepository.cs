/*
 * Defines the repository base contracts. The empty IRepository only adds IDisposable, so that
 * IUnitOfWork.GetRepository can constrain its type argument on it. IRepository<TEntity> declares
 * matching sync and async pairs for key-based get, insert, update and delete, plus conditional
 * bulk delete, bulk update, count and ranged select.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvroVo.Domain.Models;
using Dapper.FastCrud.Configuration.StatementOptions.Builders;

namespace EvroVo.Domain.Data.Repositories
{
    /// <summary>
    /// 仓储的基接口；仓储用完要释放
    /// </summary>
    public interface IRepository : IDisposable
    {
    }

    public interface IRepository<TEntity> : IRepository
    {
        /// <summary>
        /// Each method takes an optional Dapper.FastCrud statement-options callback that defaults
        /// to null. The builder type differs by operation: standard for single-row calls,
        /// conditional bulk for mass changes, and select builders for reads.
        /// </summary>
        bool DeleteItemByKey(TEntity entityToDelete,
            Action<IStandardSqlStatementOptionsBuilder<TEntity>> statementOptions = null);
        Task<bool> DeleteItemByKeyAsync(TEntity entityToDelete,
            Action<IStandardSqlStatementOptionsBuilder<TEntity>> statementOptions = null);

         /// <summary>
         /// Returns an int from the bulk delete, while the key-based delete above returns a bool.
         /// </summary>
         int BulkDelete(Action<IConditionalBulkSqlStatementOptionsBuilder<TEntity>> statementOptions = null);
        Task<int> BulkDeleteAsync(Action<IConditionalBulkSqlStatementOptionsBuilder<TEntity>> statementOptions = null);

        int BulkUpdate(TEntity updateData,
            Action<IConditionalBulkSqlStatementOptionsBuilder<TEntity>> statementOptions = null);
        Task<int> BulkUpdateAsync(TEntity updateData,
            Action<IConditionalBulkSqlStatementOptionsBuilder<TEntity>> statementOptions = null);

         TEntity GetItemByKey(TEntity entityKeys,
            Action<ISelectSqlSqlStatementOptionsBuilder<TEntity>> statementOptions = null);
         Task<TEntity> GetItemByKeyAsync(TEntity entityKeys,
            Action<ISelectSqlSqlStatementOptionsBuilder<TEntity>> statementOptions = null);

         int Count(Action< IConditionalSqlStatementOptionsBuilder<TEntity>> statementOptions = null);
        Task<int> CountAsync(Action<IConditionalSqlStatementOptionsBuilder<TEntity>> statementOptions = null);

        IEnumerable<TEntity> FindItems(
            Action<IRangedBatchSelectSqlSqlStatementOptionsOptionsBuilder<TEntity>> statementOptions = null);
        Task<IEnumerable<TEntity>> FindItemsAsync(
            Action<IRangedBatchSelectSqlSqlStatementOptionsOptionsBuilder<TEntity>> statementOptions = null);

        void Insert(TEntity entityToInsert,
            Action<IStandardSqlStatementOptionsBuilder<TEntity>> statementOptions = null);
        Task InsertAsync(TEntity entityToInsert,
            Action<IStandardSqlStatementOptionsBuilder<TEntity>> statementOptions = null);

        /// <summary>
        /// Returns bool, unlike the int returned by BulkUpdate.
        /// </summary>
        bool Update(TEntity entityToUpdate,
            Action<IStandardSqlStatementOptionsBuilder<TEntity>> statementOptions = null);

        Task<bool> UpdateAsync(TEntity entityToUpdate,
            Action<IStandardSqlStatementOptionsBuilder<TEntity>> statementOptions = null);

    }
}

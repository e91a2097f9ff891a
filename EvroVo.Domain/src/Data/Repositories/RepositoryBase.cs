using Dapper.FastCrud.Configuration.StatementOptions.Builders;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using static Dapper.FastCrud.DapperExtensions;

namespace EvroVo.Domain.Data.Repositories
{
    /// <summary>
    /// Thin base that forwards each operation to the Dapper.FastCrud extension on the shared
    /// connection. It does not own the connection, and Dispose leaves it open.
    /// </summary>
    public abstract class RepositoryBase<TEntity> : IRepository<TEntity>
    {

        /// <summary>
        /// Derived repositories use this connection directly for raw SQL and transactions, so the
        /// connection must be open before those calls.
        /// </summary>
        protected IDbConnection dbConnection;

        public RepositoryBase(IDbConnection connection)
        {
            this.dbConnection = connection;
        }

        /// <summary>
        /// Remove data from the db.
        /// </summary>
        /// <param name="statementOptions">Expressions to customize the delete operation.</param>
        /// <returns>The number of rows affected.</returns>
      
        public virtual int BulkDelete(Action<IConditionalBulkSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            // With null options FastCrud applies no WHERE clause, so every row of the table is
            // removed.
            return dbConnection.BulkDelete<TEntity>(statementOptions);
        }

        /// <summary>
        /// Remove data from the db.
        /// </summary>
        /// <param name="statementOptions">Expressions to customize the delete operation.</param>
        /// <returns>The number of rows affected.</returns>
        public virtual Task<int> BulkDeleteAsync(Action<IConditionalBulkSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            // As with the synchronous version, null options delete the whole table.
            return dbConnection.BulkDeleteAsync<TEntity>(statementOptions);
        }

        /// <summary>
        /// Update data in the db.
        /// </summary>
        /// <param name="updateData">The updated data.  Data used  for the SET part of the update query.</param>
        /// <param name="statementOptions">Expressions to customize the operation.</param>
        /// <returns>The number of affected rows.</returns>
        public virtual int BulkUpdate(TEntity updateData, Action<IConditionalBulkSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            // With null options every row receives the values in updateData.
            return dbConnection.BulkUpdate<TEntity>(updateData, statementOptions);
        }

        /// <summary>
        /// Update data in the db.
        /// </summary>
        /// <param name="updateData">The updated data.  Data used  for the SET part of the update query.</param>
        /// <param name="statementOptions">Expressions to customize the operation.</param>
        /// <returns>The number of affected rows.</returns>
        public virtual Task<int> BulkUpdateAsync(TEntity updateData, Action<IConditionalBulkSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            // Null options again affect every row of the table.
            return dbConnection.BulkUpdateAsync<TEntity>(updateData, statementOptions);
        }
        /// <summary>
        /// Count all the items in the store.
        /// </summary>
        /// <param name="statementOptions">Expressions to customize the operation.</param>
        /// <returns>The number of items in the store.</returns>
        public virtual int Count(Action<IConditionalSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            // Null options count the whole table.
            return dbConnection.Count<TEntity>(statementOptions);
        }

        /// <summary>
        /// Count all the items in the store.
        /// </summary>
        /// <param name="statementOptions">Expressions to customize the operation.</param>
        /// <returns>The number of items in the store.</returns>
        public virtual Task<int> CountAsync(Action<IConditionalSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            return dbConnection.CountAsync<TEntity>(statementOptions);
        }

        /// <summary>
        /// Remove an Entity from the store based on key.
        /// </summary>
        /// <param name="entityToDelete">Entity with key set to delete.</param>
        /// <param name="statementOptions">Expressions to customize the operation.</param>
        /// <returns>True if the item was removed or false if not.</returns>
        public virtual bool DeleteItemByKey(TEntity entityToDelete, Action<IStandardSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            // The entity's key properties select the row; the other fields are ignored.
            return dbConnection.Delete(entityToDelete, statementOptions);
        }

        /// <summary>
        /// Remove an Entity from the store based on key.
        /// </summary>
        /// <param name="entityToDelete">Entity with key set to delete.</param>
        /// <param name="statementOptions">Expressions to customize the operation.</param>
        /// <returns>True if the item was removed or false if not.</returns>
        public virtual Task<bool> DeleteItemByKeyAsync(TEntity entityToDelete, Action<IStandardSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            return dbConnection.DeleteAsync(entityToDelete, statementOptions);
        }

        /// <summary>
        /// Retrieve all the entries in the repository.
        /// </summary>
        /// <param name="statementOptions">Expressions to customize the select query.</param>
        /// <returns>
        /// Returns an array of all the entities in the repository that match any additional
        /// criteria if provided.
        /// </returns>
        public virtual IEnumerable<TEntity> FindItems(Action<IRangedBatchSelectSqlSqlStatementOptionsOptionsBuilder<TEntity>> statementOptions = null)
        {
            // Callers shape the query with Where, OrderBy, Skip and WithParameters through the
            // options builder; null returns all rows.
            return dbConnection.Find<TEntity>(statementOptions);
        }

        /// <summary>
        /// Retrieve all the entries in the repository.
        /// </summary>
        /// <param name="statementOptions">Expressions to customize the select query.</param>
        /// <returns>
        /// Returns an array of all the entities in the repository that match any additional
        /// criteria if provided.
        /// </returns>
        public virtual Task<IEnumerable<TEntity>> FindItemsAsync(Action<IRangedBatchSelectSqlSqlStatementOptionsOptionsBuilder<TEntity>> statementOptions = null)
        {
            // The async path takes the same builder and behaves the same way with null options.
            return dbConnection.FindAsync<TEntity>(statementOptions);
        }

        /// <summary>
        /// Retrieve an entry from the repository based on the provided key values.
        /// </summary>
        /// <param name="entityKeys">
        /// Partially filled entity with the keys set used to retrieve the entity.
        /// </param>
        /// <param name="statementOptions">Expressions to customize the select query.</param>
        /// <returns>Returns the requested entity or null if not found.</returns>
        public virtual TEntity GetItemByKey(TEntity entityKeys, Action<ISelectSqlSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
          // Only the key fields of entityKeys need to be set; a missing row yields null.
          return dbConnection.Get<TEntity>(entityKeys, statementOptions);
        }

        /// <summary>
        /// Retrieve an entry from the repository based on the provided key values.
        /// </summary>
        /// <param name="entityKeys">
        /// Partially filled entity with the keys set used to retrieve the entity.
        /// </param>
        /// <param name="statementOptions">Expressions to customize the select query.</param>
        /// <returns>Returns the requested entity or null if not found.</returns>
        public virtual Task<TEntity> GetItemByKeyAsync(TEntity entityKeys, Action<ISelectSqlSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            return dbConnection.GetAsync<TEntity>(entityKeys, statementOptions);
        }

        /// <summary>
        /// Insert an entity into the db and set its auto-generated key values.
        /// </summary>
        /// <param name="entityToInsert">Entity to be inserted into the db.</param>
        /// <param name="statementOptions">Expressions to customize the select query.</param>
        public virtual void Insert(TEntity entityToInsert, Action<IStandardSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            // FastCrud writes the generated key values back into the passed entity.
            dbConnection.Insert(entityToInsert, statementOptions);
        }

        /// <summary>
        /// Insert an entity into the db and set its auto-generated key values.
        /// </summary>
        /// <param name="entityToInsert">Entity to be inserted into the db.</param>
        /// <param name="statementOptions">Expressions to customize the select query.</param>
        public virtual Task InsertAsync(TEntity entityToInsert, Action<IStandardSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            return dbConnection.InsertAsync(entityToInsert, statementOptions);
        }

        /// <summary>
        /// Update a single entity found by using its key attributes.
        /// </summary>
        /// <param name="entityToUpdate">Entity to be updated (PK for the entity must be set).</param>
        /// <param name="statementOptions">Expressions to customize the select query.</param>
        /// <returns>True if the entity was updated or false if not (item missing).</returns>
        public virtual bool Update(TEntity entityToUpdate, Action<IStandardSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            // All mapped columns are written, so fields left unset on the entity overwrite stored
            // values.
            return dbConnection.Update<TEntity>(entityToUpdate, statementOptions);
        }

        /// <summary>
        /// Update a single entity found by using its key attributes.
        /// </summary>
        /// <param name="entityToUpdate">Entity to be updated (PK for the entity must be set).</param>
        /// <param name="statementOptions">Expressions to customize the select query.</param>
        /// <returns>True if the entity was updated or false if not (item missing).</returns>
        public virtual Task<bool> UpdateAsync(TEntity entityToUpdate, Action<IStandardSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            return dbConnection.UpdateAsync<TEntity>(entityToUpdate, statementOptions);
        }

        /// <summary>
        /// Performs application defined tasks associated with freeing, releasing, or
        /// resetting unmanaged resources.
        /// </summary>
        public virtual void Dispose()
        {

        }
    }
}

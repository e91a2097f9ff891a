// Stand-in for Dapper.FastCrud's DapperExtensions (Dapper.FastCrud 2.x is not served): the CRUD extension
// methods EvroVo calls, built as SQLite SQL from the entity's mapping and run through Dapper, every value
// passed as a parameter.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Dapper.FastCrud.Configuration.StatementOptions.Builders;

namespace Dapper.FastCrud
{
    public static class DapperExtensions
    {
        public static IEnumerable<TEntity> Find<TEntity>(this IDbConnection connection,
            Action<IRangedBatchSelectSqlSqlStatementOptionsOptionsBuilder<TEntity>> statementOptions = null)
        {
            var options = StatementOptions<TEntity>.From(statementOptions);
            return connection.Query<TEntity>(SelectSql(options), options.Parameters, buffered: true);
        }

        public static Task<IEnumerable<TEntity>> FindAsync<TEntity>(this IDbConnection connection,
            Action<IRangedBatchSelectSqlSqlStatementOptionsOptionsBuilder<TEntity>> statementOptions = null)
        {
            var options = StatementOptions<TEntity>.From(statementOptions);
            return connection.QueryAsync<TEntity>(SelectSql(options), options.Parameters);
        }

        public static TEntity Get<TEntity>(this IDbConnection connection, TEntity entityKeys,
            Action<ISelectSqlSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            // The builder is run and then dropped, because ISelectSqlSqlStatementOptionsBuilder is
            // empty in this stub. Get therefore cannot be given a transaction or a timeout as it
            // can in Dapper.FastCrud, and the query matches rows only by the key values of
            // entityKeys.
            StatementOptions<TEntity>.From(statementOptions);
            return connection.Query<TEntity>(GetSql(EntityMapping.For(typeof(TEntity))), entityKeys).SingleOrDefault();
        }

        public static async Task<TEntity> GetAsync<TEntity>(this IDbConnection connection, TEntity entityKeys,
            Action<ISelectSqlSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            StatementOptions<TEntity>.From(statementOptions);
            var found = await connection.QueryAsync<TEntity>(GetSql(EntityMapping.For(typeof(TEntity))), entityKeys).ConfigureAwait(false);
            return found.SingleOrDefault();
        }

        public static int Count<TEntity>(this IDbConnection connection,
            Action<IConditionalSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            var options = StatementOptions<TEntity>.From(statementOptions);
            return connection.ExecuteScalar<int>(CountSql(options), options.Parameters);
        }

        public static Task<int> CountAsync<TEntity>(this IDbConnection connection,
            Action<IConditionalSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            var options = StatementOptions<TEntity>.From(statementOptions);
            return connection.ExecuteScalarAsync<int>(CountSql(options), options.Parameters);
        }

        public static void Insert<TEntity>(this IDbConnection connection, TEntity entityToInsert,
            Action<IStandardSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            StatementOptions<TEntity>.From(statementOptions);
            var mapping = EntityMapping.For(typeof(TEntity));
            if (mapping.Generated.Count == 0)
            {
                connection.Execute(InsertSql(mapping), entityToInsert);
                return;
            }
            // The new row id is always read with SQLite's last_insert_rowid(), and SetGenerated
            // stores it only in the first identity property. Dapper.FastCrud builds this step for
            // the configured dialect instead.
            var id = connection.ExecuteScalar<object>(InsertSql(mapping) + "; SELECT last_insert_rowid()", entityToInsert);
            SetGenerated(mapping, entityToInsert, id);
        }

        public static async Task InsertAsync<TEntity>(this IDbConnection connection, TEntity entityToInsert,
            Action<IStandardSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            StatementOptions<TEntity>.From(statementOptions);
            var mapping = EntityMapping.For(typeof(TEntity));
            if (mapping.Generated.Count == 0)
            {
                await connection.ExecuteAsync(InsertSql(mapping), entityToInsert).ConfigureAwait(false);
                return;
            }
            var id = await connection.ExecuteScalarAsync<object>(InsertSql(mapping) + "; SELECT last_insert_rowid()", entityToInsert).ConfigureAwait(false);
            SetGenerated(mapping, entityToInsert, id);
        }

        public static bool Update<TEntity>(this IDbConnection connection, TEntity entityToUpdate,
            Action<IStandardSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            StatementOptions<TEntity>.From(statementOptions);
            return connection.Execute(UpdateSql(EntityMapping.For(typeof(TEntity))), entityToUpdate) > 0;
        }

        public static async Task<bool> UpdateAsync<TEntity>(this IDbConnection connection, TEntity entityToUpdate,
            Action<IStandardSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            StatementOptions<TEntity>.From(statementOptions);
            return await connection.ExecuteAsync(UpdateSql(EntityMapping.For(typeof(TEntity))), entityToUpdate).ConfigureAwait(false) > 0;
        }

        public static bool Delete<TEntity>(this IDbConnection connection, TEntity entityToDelete,
            Action<IStandardSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            StatementOptions<TEntity>.From(statementOptions);
            return connection.Execute(DeleteSql(EntityMapping.For(typeof(TEntity))), entityToDelete) > 0;
        }

        public static async Task<bool> DeleteAsync<TEntity>(this IDbConnection connection, TEntity entityToDelete,
            Action<IStandardSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            StatementOptions<TEntity>.From(statementOptions);
            return await connection.ExecuteAsync(DeleteSql(EntityMapping.For(typeof(TEntity))), entityToDelete).ConfigureAwait(false) > 0;
        }

        public static int BulkDelete<TEntity>(this IDbConnection connection,
            Action<IConditionalBulkSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            var options = StatementOptions<TEntity>.From(statementOptions);
            return connection.Execute(BulkDeleteSql(options), options.Parameters);
        }

        public static Task<int> BulkDeleteAsync<TEntity>(this IDbConnection connection,
            Action<IConditionalBulkSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            var options = StatementOptions<TEntity>.From(statementOptions);
            return connection.ExecuteAsync(BulkDeleteSql(options), options.Parameters);
        }

        public static int BulkUpdate<TEntity>(this IDbConnection connection, TEntity updateData,
            Action<IConditionalBulkSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            var options = StatementOptions<TEntity>.From(statementOptions);
            return connection.Execute(BulkUpdateSql(options), BulkUpdateParameters(updateData, options));
        }

        public static Task<int> BulkUpdateAsync<TEntity>(this IDbConnection connection, TEntity updateData,
            Action<IConditionalBulkSqlStatementOptionsBuilder<TEntity>> statementOptions = null)
        {
            var options = StatementOptions<TEntity>.From(statementOptions);
            return connection.ExecuteAsync(BulkUpdateSql(options), BulkUpdateParameters(updateData, options));
        }

        private static string SelectSql<TEntity>(StatementOptions<TEntity> options)
        {
            var mapping = EntityMapping.For(typeof(TEntity));
            // Identifiers are always quoted with double quotes and paging always uses SQLite's
            // LIMIT/OFFSET, whatever OrmConfiguration.DefaultDialect holds. In Dapper.FastCrud the
            // SQL follows the chosen dialect, for instance square brackets for MsSql.
            var sql = $"SELECT {mapping.ColumnList(mapping.Properties)} FROM {EntityMapping.Delimit(mapping.TableName)}"
                + options.RenderWhere(mapping) + options.RenderOrderBy(mapping);
            if (options.SkipRows.HasValue)
            {
                // SQLite takes OFFSET only after a LIMIT; -1 means no limit.
                sql += $" LIMIT -1 OFFSET {options.SkipRows.Value}";
            }
            return sql;
        }

        private static string GetSql(EntityMapping mapping)
        {
            return $"SELECT {mapping.ColumnList(mapping.Properties)} FROM {EntityMapping.Delimit(mapping.TableName)} WHERE {mapping.Assignments(mapping.RequireKeys(), " AND ")}";
        }

        private static string CountSql<TEntity>(StatementOptions<TEntity> options)
        {
            var mapping = EntityMapping.For(typeof(TEntity));
            return $"SELECT COUNT(*) FROM {EntityMapping.Delimit(mapping.TableName)}" + options.RenderWhere(mapping);
        }

        private static string InsertSql(EntityMapping mapping)
        {
            var columns = mapping.Properties.Where(p => !mapping.Generated.Contains(p)).ToList();
            return $"INSERT INTO {EntityMapping.Delimit(mapping.TableName)} ({mapping.ColumnList(columns)}) VALUES ({string.Join(",", columns.Select(p => "@" + p.Name))})";
        }

        private static string UpdateSql(EntityMapping mapping)
        {
            return $"UPDATE {EntityMapping.Delimit(mapping.TableName)} SET {mapping.Assignments(mapping.Updatable, ",")} WHERE {mapping.Assignments(mapping.RequireKeys(), " AND ")}";
        }

        private static string DeleteSql(EntityMapping mapping)
        {
            return $"DELETE FROM {EntityMapping.Delimit(mapping.TableName)} WHERE {mapping.Assignments(mapping.RequireKeys(), " AND ")}";
        }

        private static string BulkDeleteSql<TEntity>(StatementOptions<TEntity> options)
        {
            var mapping = EntityMapping.For(typeof(TEntity));
            return $"DELETE FROM {EntityMapping.Delimit(mapping.TableName)}" + options.RenderWhere(mapping);
        }

        private static string BulkUpdateSql<TEntity>(StatementOptions<TEntity> options)
        {
            var mapping = EntityMapping.For(typeof(TEntity));
            return $"UPDATE {EntityMapping.Delimit(mapping.TableName)} SET {mapping.Assignments(mapping.Updatable, ",")}" + options.RenderWhere(mapping);
        }

        /// <summary>
        /// The values of updateData, joined by the condition's parameters.
        /// </summary>
        private static DynamicParameters BulkUpdateParameters<TEntity>(TEntity updateData, StatementOptions<TEntity> options)
        {
            var parameters = new DynamicParameters(updateData);
            if (options.Parameters != null)
            {
                parameters.AddDynamicParams(options.Parameters);
            }
            return parameters;
        }

        private static void SetGenerated(EntityMapping mapping, object entity, object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return;
            }
            PropertyInfo property = mapping.Generated[0];
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            property.SetValue(entity, Convert.ChangeType(value, type));
        }
    }
}

/*
 * Builds reusable insert and update runners around one prepared SQLiteCommand whose parameters a
 * caller-supplied setter fills per entity. Each runner executes the same command once per entity;
 * batch calls go through InBatch, which opens and commits a transaction only when the connection's
 * AutoCommit shows none is open. Inserts can read the new row id from the command's scalar result
 * and store it in the entity's long ID property. Disposing a runner disposes its command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace EvroVo.Domain.Data
{
    /// <summary>
    /// 批量插入、更新：一条预备好的命令，逐个实体填参数后执行。
    /// 连接上已有事务（工作单元）时加入它；否则tran为真时每批自开一个事务并提交
    /// </summary>
    public static class DBBulkProcessor<TEntity>
    {
        /// <summary>
        /// isReturnID为真时命令以SELECT last_insert_rowid()结尾，插入返回新ID并写回实体的ID
        /// </summary>
        public static IBulkInsert<TEntity> BuildBulkInserter(SQLiteCommand cmd, Action<SQLiteParameterCollection, TEntity> parameterSetter, bool isReturnID = true, bool tran = true)
        {
            return new BulkInserter(cmd, parameterSetter, isReturnID, tran);
        }

        /// <summary>
        /// 每个实体按更新字段和条件字段逐个填参数
        /// </summary>
        public static IBulkUpdate<TEntity> BuildBulkUpdater(SQLiteCommand cmd, Action<SQLiteParameterCollection, TEntity, string> parameterSetter, IEnumerable<string> updateFields, IEnumerable<string> whereFields)
        {
            // Update fields come first, then where fields; null where fields add none. E.g. [Name,
            // Qty] and [ID] call the setter for Name, Qty, ID on each entity.
            return new BulkUpdater(cmd, parameterSetter, updateFields.Concat(whereFields ?? Enumerable.Empty<string>()).ToList());
        }

        /// <summary>
        /// 连接上没有事务且要求事务时，开一个事务包住整批
        /// </summary>
        private static T InBatch<T>(SQLiteCommand cmd, bool tran, Func<T> work)
        {
            // AutoCommit false means a transaction is already open, so the batch joins it and
            // leaves commit or rollback to its owner.
            if (!tran || !cmd.Connection.AutoCommit)
            {
                return work();
            }
            using (var transaction = cmd.Connection.BeginTransaction())
            {
                // If work throws, Commit is skipped and disposing the transaction rolls the batch
                // back.
                var result = work();
                transaction.Commit();
                return result;
            }
        }

        private class BulkInserter : IBulkInsert<TEntity>
        {
            /// <summary>
            /// Looked up once per TEntity: a public property named ID of type long, or null when
            /// there is none.
            /// </summary>
            private static readonly System.Reflection.PropertyInfo IdProperty = typeof(TEntity).GetProperty("ID", typeof(long));

            private readonly SQLiteCommand _Cmd;
            private readonly Action<SQLiteParameterCollection, TEntity> _ParameterSetter;
            private readonly bool _Tran;

            public BulkInserter(SQLiteCommand cmd, Action<SQLiteParameterCollection, TEntity> parameterSetter, bool isReturnID, bool tran)
            {
                _Cmd = cmd;
                _ParameterSetter = parameterSetter;
                IsNeedQueryId = isReturnID;
                _Tran = tran;
            }

            public bool IsNeedQueryId { get; }

            public long Insert(TEntity entity)
            {
                _ParameterSetter(_Cmd.Parameters, entity);
                if (!IsNeedQueryId)
                {
                    _Cmd.ExecuteNonQuery();
                    return 0;
                }
                var value = _Cmd.ExecuteScalar();
                // A null or DBNull scalar gives 0, which is still written to ID.
                var id = value == null || value == DBNull.Value ? 0 : Convert.ToInt64(value);
                if (IdProperty != null && IdProperty.CanWrite)
                {
                    IdProperty.SetValue(entity, id);
                }
                return id;
            }

            public IEnumerable<long> Insert(IEnumerable<TEntity> entities)
            {
                // ToList runs every insert inside InBatch; a lazy Select would run only after the
                // transaction had committed.
                return InBatch(_Cmd, _Tran, () => entities.Select(Insert).ToList());
            }

            public void Dispose()
            {
                _Cmd.Dispose();
            }
        }

        private class BulkUpdater : IBulkUpdate<TEntity>
        {
            private readonly SQLiteCommand _Cmd;
            private readonly Action<SQLiteParameterCollection, TEntity, string> _ParameterSetter;
            private readonly List<string> _Fields;

            public BulkUpdater(SQLiteCommand cmd, Action<SQLiteParameterCollection, TEntity, string> parameterSetter, List<string> fields)
            {
                _Cmd = cmd;
                _ParameterSetter = parameterSetter;
                _Fields = fields;
            }

            public int Update(TEntity entity)
            {
                foreach (var field in _Fields)
                {
                    _ParameterSetter(_Cmd.Parameters, entity, field);
                }
                return _Cmd.ExecuteNonQuery();
            }

            public int Update(IEnumerable<TEntity> entities)
            {
                // Always asks for a transaction, so an update batch commits or rolls back as a
                // whole unless one is already open; returns the summed affected rows.
                return InBatch(_Cmd, true, () => entities.Sum(Update));
            }

            public void Dispose()
            {
                _Cmd.Dispose();
            }
        }
    }
}

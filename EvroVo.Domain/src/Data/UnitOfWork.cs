/*
 * Keeps one connection and transaction per database and hands out repositories bound to them.
 * GetRepository, GetBulkInsert and Execute all go through Join, which starts the transaction for a
 * database key on first use and caches it in _Works. Commit or Dispose then calls Finish once,
 * which ends every transaction and disposes connections only when this unit created them. After
 * Finish, any further Join throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models;

namespace EvroVo.Domain.Data
{
    /// <summary>
    /// 工作单元：在已有（或新建的）数据库连接上做事务。每个库的事务在第一次用到时才开始，
    /// Commit一次提交全部，未提交就Dispose则全部回滚
    /// </summary>
    public class UnitOfWork : IUnitOfWork
    {
        /// <summary>
        /// When true, this unit creates its own connections and disposes them in Finish. When
        /// false, it borrows the global connections and does not dispose them.
        /// </summary>
        private readonly bool _CreateNewConnect;

        /// <summary>
        /// 每个库（键为用户ID，通用库为-1）的连接和事务
        /// </summary>
        private readonly Dictionary<long, Tuple<IDbConnection, IDbTransaction>> _Works = new Dictionary<long, Tuple<IDbConnection, IDbTransaction>>();

        /// <summary>
        /// Set before the transactions are ended, so Commit followed by Dispose, or a second
        /// Dispose, does nothing.
        /// </summary>
        private bool _Finished;

        public UnitOfWork(bool createNewConnect)
        {
            _CreateNewConnect = createNewConnect;
        }

        /// <summary>
        /// 获取加入本事务的仓储（物料仓储不传用户ID时取当前用户）
        /// </summary>
        public TRepository GetRepository<TRepository>(long? userID = null) where TRepository : IRepository
        {
            if (!userID.HasValue)
            {
                // With no current user, userID stays null. Join rejects that for material-data
                // repositories but accepts it for the common database.
                userID = Global.CurrentUser?.UserId;
            }
            // Inherited attributes are not considered, so the attribute must sit on the exact type
            // named in the call.
            var repAttribute = typeof(TRepository).GetCustomAttributes(typeof(DBRepositoryAttribute), false).FirstOrDefault() as DBRepositoryAttribute;
            if (repAttribute == null)
            {
                throw new Exception($"{typeof(TRepository)}尚未配置仓储类型");
            }
            return DBContext.GetRepository<TRepository>(Join(repAttribute.RepositoryType, userID));
        }

        /// <summary>
        /// 当前用户物料库中加入本事务的报表批量插入
        /// </summary>
        public IBulkInsert<TEntity> GetBulkInsert<TEntity>()
        {
            if (typeof(TEntity) == typeof(AdSearchKeywordsRpt))
            {
                // No userID is passed, so each of these report repositories resolves with the
                // current user's ID.
                return (IBulkInsert<TEntity>)GetRepository<IAdSearchKeywordsRptRepository>().GetBulkInsert();
            }
            if (typeof(TEntity) == typeof(AdGroupRpt))
            {
                return (IBulkInsert<TEntity>)GetRepository<IAdGroupRptRepository>().GetBulkInsert();
            }
            if (typeof(TEntity) == typeof(AdAdvertRpt))
            {
                return (IBulkInsert<TEntity>)GetRepository<IAdAdvertRptRepository>().GetBulkInsert();
            }
            throw new NotSupportedException($"{typeof(TEntity)}没有批量插入");
        }

        /// <summary>
        /// 在本事务中对当前用户的物料库执行SQL，空SQL不做任何事
        /// </summary>
        public int Execute(string sql)
        {
            if (string.IsNullOrEmpty(sql))
            {
                return 0;
            }
            // Join starts or reuses the current user's material-data work before the command is
            // created on that connection.
            using (var cmd = Join(DBRepositoryType.MaterialData, Global.CurrentUser?.UserId).CreateCommand())
            {
                cmd.CommandText = sql;
                return cmd.ExecuteNonQuery();
            }
        }

        public void Commit()
        {
            Finish(true);
        }

        public void Dispose()
        {
            Finish(false);
        }

        private IDbConnection Join(DBRepositoryType type, long? userID)
        {
            if (_Finished)
            {
                throw new InvalidOperationException("工作单元已经结束");
            }
            if (type == DBRepositoryType.MaterialData && !userID.HasValue)
            {
                throw new Exception("获取用户物料仓储必须指定用户ID");
            }
            // All callers share key -1 for the common database, while users 7 and 9 get two
            // separate transactions. Any type other than Common needs a userID, because .Value on
            // a null throws InvalidOperationException.
            var key = type == DBRepositoryType.Common ? -1 : userID.Value;
            Tuple<IDbConnection, IDbTransaction> work;
            if (!_Works.TryGetValue(key, out work))
            {
                var connection = _CreateNewConnect
                    ? DBConnectionHander.Instance.CreateConnection(type, userID)
                    : DBConnectionHander.Instance.GetGlobalConenction(type, userID);
                // The transaction begins when a database is first joined, not when the unit is
                // constructed.
                work = Tuple.Create(connection, connection.BeginTransaction());
                _Works.Add(key, work);
            }
            return work.Item1;
        }

        /// <summary>
        /// 提交或回滚全部事务，只做一次
        /// </summary>
        private void Finish(bool commit)
        {
            if (_Finished)
            {
                return;
            }
            _Finished = true;
            foreach (var work in _Works.Values)
            {
                // If Commit or Rollback throws, the finally still disposes that transaction, and
                // its connection when owned, before the exception leaves the loop.
                try
                {
                    if (commit)
                    {
                        work.Item2.Commit();
                    }
                    else
                    {
                        work.Item2.Rollback();
                    }
                }
                finally
                {
                    work.Item2.Dispose();
                    if (_CreateNewConnect)
                    {
                        work.Item1.Dispose();
                    }
                }
            }
            // The cached pairs are dropped, but _Finished stays true, so the unit cannot be used
            // again.
            _Works.Clear();
        }
    }
}

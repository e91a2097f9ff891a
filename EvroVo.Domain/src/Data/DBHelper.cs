/*
 * Runs read queries against SQLite connections from DBConnectionHander, either on one connection
 * or split into six parallel paged queries. SQLite interrupts caused by cancellation become empty
 * results rather than exceptions. QueryWithProgress hooks the connection's progress event to
 * report work and to interrupt the statement once the command's cancellation token is set.
 * SafeQueryIgnoreInterrupt and DoIgnoreInterrupt then swallow only the Interrupt error code. The
 * reader extensions map NULL columns to null values.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace EvroVo.Domain.Data
{
    /// <summary>
    /// 数据库帮助类
    /// </summary>
    public static class DBHelper
    {
        public static IEnumerable<T> QueryByMultiTask<T>(Models.DBRepositoryType repType, long? userID, string sql, long totalSize, CancellationToken cancellationToken = default(CancellationToken), Action<long> stepCallback = null)
        {

            // Returns null, not an empty list, for an empty statement or a zero total size, so
            // callers must handle both.
            if (string.IsNullOrEmpty(sql) || totalSize == 0)
            {
                return null;
            }
            var tasks = new List<Task<IEnumerable<T>>>();
            // The rows are split into six equal slices, each queried on its own connection.
            int taskCount = 6;

            for (int i = 0; i < taskCount; i++)
            {
                // Slice size is rounded up so the slices cover every row. A totalSize of 100 gives
                // ceil(100/6) = 17, so the offsets run 0, 17, 34, 51, 68, 85 and the last slice
                // returns the remaining 15 rows.
                var dbTask = CreateTask<T>(repType, userID, sql, i, (long)Math.Ceiling((double)totalSize / taskCount), cancellationToken, stepCallback);
                tasks.Add(dbTask);
            }

            // Blocks until all six tasks finish. An interrupted slice completes normally with an
            // empty result, so a cancelled slice adds no rows to the merged list.
            Task.WaitAll(tasks.ToArray());
            var result = new List<T>();
            //循环读取多有任务执行结果合并到结果集中返回
            foreach (var t in tasks)
            {
                if (t.IsCompleted)
                {
                    result.AddRange(t.Result);
                }
            }
            return result;

        }

        private static Task<IEnumerable<T>> CreateTask<T>(Models.DBRepositoryType repType, long? userID, string sql, int page, long pageSize, CancellationToken cancellationToken = default(CancellationToken), Action<long> stepCallback = null)
        {
            return Task.Run<IEnumerable<T>>(() =>
            {
                // Appends SQLite's LIMIT offset,count form, so the statement must not already
                // carry a LIMIT; slice 2 with a page size of 17 reads with limit 34,17. The sql
                // parameter is local to each CreateTask call, so tasks never see each other's
                // suffix.
                sql += $" limit {page * pageSize},{pageSize}";
                var con = DBConnectionHander.Instance.CreateConnection(repType, userID);
                // Each task counts progress steps on its own. stepCallback therefore receives
                // per-task counts and may be called from several thread-pool threads at once.
                var result = SafeQueryIgnoreInterrupt(() => con.QueryWithProgress<T>(new CommandDefinition(sql, null, null, null, null, CommandFlags.Buffered, cancellationToken), stepCallback)).ToArray();
                con.Close();
                return result;
            });
        }

        /// <summary>
        /// 查询并读完结果；其间连接每执行一段SQLite指令就回调一次进度（累计次数），
        /// 命令的取消标记一旦置位就中断语句（SQLiteErrorCode.Interrupt）
        /// </summary>
        public static IEnumerable<T> QueryWithProgress<T>(this IDbConnection connection, CommandDefinition command, Action<long> stepCallback)
        {
            // Unwraps the SQLite connection held by a CustomDBConnection or uses the connection
            // directly. For any other connection type no progress handler is attached.
            var sqlite = (connection as CustomDBConnection)?.Connection ?? connection as SQLiteConnection;
            long step = 0;
            SQLiteProgressEventHandler handler = (sender, e) =>
            {
                if (command.CancellationToken.IsCancellationRequested)
                {
                    // Cancel interrupts the running statement, which surfaces from Query as a
                    // SQLiteException with the Interrupt code.
                    sqlite.Cancel();
                    return;
                }
                stepCallback?.Invoke(++step);
            };
            if (sqlite != null) sqlite.Progress += handler;
            try
            {
                // ToList reads every row while the handler is still attached, so progress and
                // cancellation cover the whole read.
                return connection.Query<T>(command).ToList();
            }
            finally
            {
                // Detaching in finally keeps handlers from piling up on a connection that is
                // reused.
                if (sqlite != null) sqlite.Progress -= handler;
            }
        }

        /// <summary>
        /// 防止IDataReader被interrupt
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="action"></param>
        /// <returns></returns>
        public static IEnumerable<T> SafeQueryIgnoreInterrupt<T>(Func<IEnumerable<T>> action)
        {
            IEnumerable<T> result = new List<T>();
            try
            {
                // The query must be fully read inside action, because rows enumerated later would
                // raise an interrupt outside this try.
                result = action();
            }
            catch (Exception ex)
            {
                if (ex is SQLiteException liteException && liteException.ResultCode == SQLiteErrorCode.Interrupt)
                {
                    // An interrupt discards any partial result and yields an empty list; any other
                    // exception is rethrown with its original stack trace.
                    result = new List<T>();
                }
                else
                {
                    throw;
                }
            }
            return result;
        }

        /// <summary>
        /// Applies the same rule to statements that return no rows: an interrupt runs the optional
        /// interruptAction instead of propagating.
        /// </summary>
        public static void DoIgnoreInterrupt(Action mainAction, Action interruptAction = null)
        {
            try
            {
                mainAction();
            }
            catch (Exception ex)
            {
                if (ex is SQLiteException liteException && liteException.ResultCode == SQLiteErrorCode.Interrupt)
                {
                    interruptAction?.Invoke();
                }
                else
                {
                    throw;
                }
            }
        }

        public static string SafeGetString(this SQLiteDataReader reader, int columnIndex)
        {
            // A database NULL becomes a null string, so GetString is never called on a NULL
            // column.
            if (reader.IsDBNull(columnIndex))
            {
                return null;
            }
            else
            {
                return reader.GetString(columnIndex);
            }
        }

        public static int? SafeGetInt(this SQLiteDataReader reader, int columnIndex)
        {
            // Returns null for a NULL column; otherwise the value is read as a 32-bit integer.
            if (reader.IsDBNull(columnIndex))
            {
                return null;
            }
            else
            {
                return reader.GetInt32(columnIndex);
            }
        }

    }
}

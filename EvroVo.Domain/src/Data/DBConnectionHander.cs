/*
 * Hands out SQLite connections for the common database and each user's database from one
 * process-wide instance. GetGlobalConenction keeps one shared open connection per database id
 * under a lock, reopening it if it was closed, while CreateConnection and CreatOldConnection
 * return new connections that are not cached. Every connection string uses WAL journaling and a
 * progress interval, and Open has a missing database file built by DbMetaData.CheckDatabase first.
 * CloseConnection removes and disposes a cached connection so its file is released.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using EvroVo.Domain.Models;

namespace EvroVo.Domain.Data
{
    /// <summary>
    /// 数据库连接管理：通用库一个共享连接，每个用户的物料库一个共享连接；也可新建连接
    /// </summary>
    public class DBConnectionHander
    {
        private const long CommonDbID = -1;

        private static readonly DBConnectionHander _Instance = new DBConnectionHander();

        public static DBConnectionHander Instance => _Instance;

        /// <summary>
        /// 共享连接，键为用户ID，通用库为-1
        /// </summary>
        private readonly Dictionary<long, CustomDBConnection> _GlobalConnections = new Dictionary<long, CustomDBConnection>();

        private DBConnectionHander() { }

        /// <summary>
        /// 取共享的已打开连接，没有则建立；库文件不存在时先按模型建库
        /// </summary>
        public IDbConnection GetGlobalConenction(DBRepositoryType type, long? userID)
        {
            var dbID = GetDbID(type, userID);
            // The lock keeps two threads from opening and adding the same id twice; the same
            // object is returned to every caller.
            lock (_GlobalConnections)
            {
                CustomDBConnection connection;
                if (!_GlobalConnections.TryGetValue(dbID, out connection))
                {
                    // Added only after Open succeeds, so a failing open leaves nothing cached.
                    connection = Open(dbID);
                    _GlobalConnections.Add(dbID, connection);
                }
                else if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                return connection;
            }
        }

        /// <summary>
        /// 新建一个已打开的连接，由调用方关闭释放；库文件不存在时先按模型建库
        /// </summary>
        public IDbConnection CreateConnection(DBRepositoryType type, long? userID = null)
        {
            return Open(GetDbID(type, userID));
        }

        /// <summary>
        /// 关闭并丢弃用户的共享连接，之后才能移动或删除他的库文件
        /// </summary>
        public void CloseConnection(long userID)
        {
            lock (_GlobalConnections)
            {
                CustomDBConnection connection;
                // Keyed the same way as GetDbID, so -1 would close the common database's
                // connection.
                if (_GlobalConnections.TryGetValue(userID, out connection))
                {
                    _GlobalConnections.Remove(userID);
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// 打开2.0.9以前的旧库（DB\Pro360Data.db）
        /// </summary>
        public IDbConnection CreatOldConnection()
        {
            // Tagged with the common id but neither cached nor built from the model when its file
            // is missing.
            var connection = new CustomDBConnection(new SQLiteConnection(BuildConnectionString(DbMetaData.GetOldDBPath())), CommonDbID);
            connection.Open();
            return connection;
        }

        private static long GetDbID(DBRepositoryType type, long? userID)
        {
            if (type == DBRepositoryType.Common)
            {
                return CommonDbID;
            }
            // Common ignores userID; any other type needs one.
            if (!userID.HasValue)
            {
                throw new ArgumentNullException(nameof(userID), "物料库连接必须指定用户ID");
            }
            return userID.Value;
        }

        /// <summary>
        /// 库文件路径，同DbMetaData.CheckDatabase
        /// </summary>
        private static string GetDbPath(long dbID)
        {
            var root = Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory), "DB");
            // Id 7 maps to DB\7\Pro360_7.db and -1 to DB\Pro360Common.db, both under the
            // application base directory; GetDirectoryName only strips its trailing separator.
            return dbID == CommonDbID ? Path.Combine(root, "Pro360Common.db") : Path.Combine(root, dbID.ToString(), $"Pro360_{dbID}.db");
        }

        private static string BuildConnectionString(string path)
        {
            // ProgressOps: the Progress event (DBHelper.QueryWithProgress) fires every 1000 SQLite instructions.
            return new SQLiteConnectionStringBuilder { DataSource = path, JournalMode = SQLiteJournalModeEnum.Wal, ProgressOps = 1000 }.ToString();
        }

        private static CustomDBConnection Open(long dbID)
        {
            var path = GetDbPath(dbID);
            // SQLite would create an empty file on Open; the tables come from the model first.
            if (!File.Exists(path))
            {
                DbMetaData.CheckDatabase(dbID);
            }
            var connection = new CustomDBConnection(new SQLiteConnection(BuildConnectionString(path)), dbID);
            connection.Open();
            return connection;
        }
    }
}

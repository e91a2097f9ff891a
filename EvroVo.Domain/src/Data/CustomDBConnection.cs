/*
 * Presents a SQLiteConnection as a DbConnection tagged with DbID, forwarding state, open, close,
 * schema and cancel to the wrapped connection. Commands and transactions come from the wrapped
 * connection, so they are SQLite objects whose Connection is the SQLiteConnection, not this
 * wrapper. Disposing the wrapper disposes the wrapped connection.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace EvroVo.Domain.Data
{
    /// <summary>
    /// 数据库连接：包装（密封的）SQLiteConnection，并记下它属于哪个库
    /// </summary>
    public class CustomDBConnection : DbConnection
    {
        /// <summary>
        /// Owned by the wrapper: every member reads or changes this one connection, and Dispose
        /// releases it.
        /// </summary>
        private readonly SQLiteConnection _Inner;

        public CustomDBConnection(SQLiteConnection connection, long dbID)
        {
            _Inner = connection;
            DbID = dbID;
        }

        /// <summary>
        /// 库的标识：用户ID，通用库为-1
        /// </summary>
        public long DbID { get; }

        /// <summary>
        /// 被包装的SQLite连接
        /// </summary>
        public SQLiteConnection Connection => _Inner;

        public override string ConnectionString
        {
            get { return _Inner.ConnectionString; }
            set { _Inner.ConnectionString = value; }
        }

        public override string Database => _Inner.Database;

        public override string DataSource => _Inner.DataSource;

        public override string ServerVersion => _Inner.ServerVersion;

        public override ConnectionState State => _Inner.State;

        public override void ChangeDatabase(string databaseName)
        {
            _Inner.ChangeDatabase(databaseName);
        }

        public override void Open()
        {
            _Inner.Open();
        }

        public override void Close()
        {
            _Inner.Close();
        }

        /// <summary>
        /// 中断连接上正在执行的语句
        /// </summary>
        public void Cancel()
        {
            _Inner.Cancel();
        }

        public override DataTable GetSchema(string collectionName)
        {
            return _Inner.GetSchema(collectionName);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return _Inner.BeginTransaction(isolationLevel);
        }

        /// <summary>
        /// 返回内部连接的SQLiteCommand
        /// </summary>
        protected override DbCommand CreateDbCommand()
        {
            // DbConnection.CreateCommand comes here, giving a command bound to the wrapped
            // connection.
            return _Inner.CreateCommand();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finalizer path, with disposing false, leaves the wrapped connection alone,
                // as the usual dispose pattern requires for managed objects.
                _Inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

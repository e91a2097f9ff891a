/*
 * Keeps local SQLite databases in step with a table model read from an embedded XML resource, and
 * copies rows from an older single database file into a common file and per-user material files.
 * CheckTables opens a connection for one scope, reads live tables, columns and indexes through
 * GetSchema into XTable objects, then for each model table creates it, adds missing columns and
 * indexes, or rebuilds it by rename, create, copy and drop. The static methods decide when files
 * are created and checked; the migration methods attach the old file as "old" on one connection
 * and insert-select table by table. All steps share the connection field and the cached schema
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NewLife;
using NewLife.Reflection;
using NewLife.Security;
using EvroVo.Common.Utils;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models;
using EvroVo.Domain.Events;

namespace EvroVo.Domain.Data
{
    public partial class DbMetaData
    {
        /// <summary>表结构缓存</summary>
        private Dictionary<long, IList<XTable>> _TableCache;
        /// <summary>
        /// Built on first read and kept for the life of the instance. Key -1 holds the common
        /// tables and key 0 the ad material tables; CheckTables picks -1 for user ID -1 and key 0
        /// for any other ID, so every user's material file is checked against the same list. Both
        /// keys exist even when the model yields no tables, so the indexers in CheckTables cannot
        /// miss. A model table whose name is in neither set goes into no list and is never created
        /// or checked.
        /// </summary>
        private Dictionary<long, IList<XTable>> TableCache
        {
            get
            {
                if (_TableCache is null)
                {
                    _TableCache = new Dictionary<long, IList<XTable>>();
                    _TableCache.Add(-1, new List<XTable>());
                    // Names are matched exactly and case-sensitively against each model table's
                    // TableName, because the HashSet uses the default string comparer.
                    var commonTables = new HashSet<string>(new string[]{ "AdUser", "Area", "BookReport", "Setting" });
                    _TableCache.Add(0, new List<XTable>());
                    var adTables = new HashSet<string>(new string[]{
                                                            "AdPlan",
                                                            "AdGroup",
                                                            "AdGroupRpt",
                                                            "AdSearchKeywords",
                                                            "AdSearchKeywordsRpt",
                                                            "AdAdvert",
                                                            "AdAdvertRpt",
                                                            "AdZenmeNia",
                                                            "Picture",
                                                            "Tag"
                                                        });
                    // GetTablesFromModel throws when the resource is absent, so that exception
                    // surfaces from the first read of TableCache. A null or empty result leaves
                    // both lists empty.
                    var tables = GetTablesFromModel(); //一次性获取所有表
                    if (tables != null && tables.Count > 0)
                    {
                        foreach (var table in tables)
                        {
                            if (commonTables.Contains(table.TableName))
                            {
                                // A name in both sets would land only in the common list, because
                                // the continue skips the second test.
                                _TableCache[-1].Add(table);
                                continue;
                            }

                            if (adTables.Contains(table.TableName))
                            {
                                _TableCache[0].Add(table);
                                continue;
                            }
                        }
                    }
                }
                return _TableCache;
            }
        }

        /// <summary>连接</summary>
        private CustomDBConnection _Conn;

        /// <summary>
        /// CheckTables and the migration methods assign the backing field directly, and every
        /// method that builds or runs SQL uses whatever connection is current, so the caller must
        /// set or open a connection before those methods run.
        /// </summary>
        public CustomDBConnection Conn
        {
            get { return _Conn; }
            set { _Conn = value; }
        }

        #region 数据库架构

        private DataTable _TableSchema;

        /// <summary>数据表架构</summary>
        public DataTable TableSchema
        {
            // GetSchema queries the live connection, so the first read needs Conn set and open;
            // the result is cached until CheckTables clears it in its finally block. The setter
            // lets a caller supply the table instead.
            get { return _TableSchema ?? (_TableSchema = Conn.GetSchema("Tables")); }
            set { _TableSchema = value; }
        }

        private DataTable _ColumnSchema;

        /// <summary>字段架构</summary>
        public DataTable ColumnSchema
        {
            // Same lazy pattern as TableSchema; GetFields filters these rows by table name and
            // orders them by ORDINAL_POSITION when that column exists.
            get { return _ColumnSchema ?? (_ColumnSchema = Conn.GetSchema("Columns")); }
            set { _ColumnSchema = value; }
        }

        private DataTable _IndexSchema;

        /// <summary>索引架构</summary>
        public DataTable IndexSchema
        {
            // Read by GetIndexes; one row per index with its name and, depending on the provider,
            // its column list and unique or primary flags.
            get { return _IndexSchema ?? (_IndexSchema = Conn.GetSchema("Indexes")); }
            set { _IndexSchema = value; }
        }

        private DataTable _IndexColumnSchema;

        /// <summary>索引列架构</summary>
        public DataTable IndexColumnSchema
        {
            // Only consulted when an Indexes row has no COLUMN_NAME, to collect the columns of a
            // multi-column index.
            get { return _IndexColumnSchema ?? (_IndexColumnSchema = Conn.GetSchema("IndexColumns")); }
            set { _IndexColumnSchema = value; }
        }


        private DataTable _DataTypeSchema;

        /// <summary>数据类型架构</summary>
        public DataTable DataTypeSchema
        {
            // Unlike the other four caches, CheckTables does not reset this one, so once read it
            // stays for the life of the instance. FixField and FindDataType use it to map raw type
            // names to .NET types and create parameters.
            get { return _DataTypeSchema ?? (_DataTypeSchema = Conn.GetSchema(DbMetaDataCollectionNames.DataTypes)); }
            protected internal set { _DataTypeSchema = value; }
        }
        #endregion

        /// <summary>
        /// 获取旧库路径
        /// </summary>
        /// <returns></returns>
        public static string GetOldDBPath()
        {
            // BaseDirectory normally ends with a separator, so GetDirectoryName strips it and
            // returns the folder itself; for a base of "C:\App\" this yields "C:\App" followed by
            // the DB sub-path.
            return Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory) + @"\DB\Pro360Data.db";
        }

        /// <summary>
        /// 删除老库
        /// </summary>
        public static void DeleteOldDB()
        {
            // SQLite in WAL mode keeps "-shm" and "-wal" files next to the main file, so all three
            // are removed. Each is checked for existence first, so missing ones are skipped; one
            // try wraps all three, so an exception stops the remaining deletes, and it is logged
            // instead of rethrown.
            string path = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory) + @"\DB\";
            string oldDBPath = path + @"Pro360Data.db";
            string oldDBshmPath = path + @"Pro360Data.db-shm";
            string oldDBwalPath = path + @"Pro360Data.db-wal";
            try
            {
                if (File.Exists(oldDBPath))
                {
                    File.Delete(oldDBPath);
                }

                if (File.Exists(oldDBshmPath))
                {
                    File.Delete(oldDBshmPath);
                }

                if (File.Exists(oldDBwalPath))
                {
                    File.Delete(oldDBwalPath);
                }
            }
            catch (Exception ex)
            {
                CommonHelper.Logger.Error($"删除旧库失败");
                CommonHelper.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// 删除广告库
        /// </summary>
        public static void DeleteAdDB(long userID)
        {
            try
            {
                // Removes the user's whole folder recursively, the material database and anything
                // else in it. MigrationUserDB calls this after a cancelled migration. Failures are
                // logged and swallowed.
                string path = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory) + $@"\DB\{userID}";
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (Exception ex)
            {
                CommonHelper.Logger.Error($"放弃数据同步时删除物料库失败");
                CommonHelper.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// 整个程序更新，数据库升级
        /// </summary>
        public static bool DBUpgrade()
        {
            // The stored version is compared as a string with CompareTo, not as a version number.
            // The && short-circuits, so the common tables are checked only when the stored version
            // is older. CheckTables returns true or throws, apart from a false when no connection
            // could be created. A false from this method therefore means either "already current"
            // or "a check failed", and the caller cannot tell them apart.
            if (SettingModel.Current.DBVersion.CompareTo("2.0.9") < 0 && new DbMetaData().CheckTables(-1))
            {
                IUserRepository repository = DBContext.GetRepository<IUserRepository>();
                try
                {
                    // Only users whose material file already exists on disk are checked; others
                    // are skipped and get their tables later through CheckDatabase. The first
                    // failed check returns false before the version is written, so the whole
                    // upgrade is tried again on the next run.
                    foreach (var user in repository.GetMigrations())
                    {
                        //本地存在物料库，需要检查表结构
                        if (File.Exists(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory) + $@"\DB\{user.ID}\Pro360_{user.ID}.db"))
                        {
                            if (!new DbMetaData().CheckTables(user.ID))
                            {
                                return false;
                            }
                        }
                    }

                    // Written only after the common check and every per-user check have passed.
                    SettingModel.Current.DBVersion = "2.0.9";
                    SettingModel.Current.UpdateDBVersion();
                    return true;
                }
                finally
                {
                    // The finally block also runs on the early return inside the loop, so the
                    // repository is disposed on every path out of the try.
                    repository?.Dispose();
                }
            }
            return false;
        }

        /// <summary>
        /// 物料数据库升级
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="token">取消类型</param>
        public static bool AdDBUpgrade(long userID, CancellationToken token, Action planAction, Action groupAction, Action wordAction, Action advertAction, Action zenmeNiaAction)
        {
            // Returns false when the old database file is absent, since there is nothing to
            // migrate from. CheckDatabase returns true only when it has just created the user's
            // file and its tables; only then is data copied in. When CheckDatabase returns false
            // the file either already existed, which gives true with no migration, or could not be
            // created and was removed, which gives false. Exceptions are logged with the target
            // path and rethrown.
            string oldDBPath = GetOldDBPath();
            string filePath = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory) + $@"\DB\{userID}\Pro360_{userID}.db";
            try
            {
                if (!File.Exists(oldDBPath))
                {
                    return false;
                }
                if(CheckDatabase(userID))
                {
                    DbMetaData repository = new DbMetaData();
                    repository.MigrationUserDB(userID, token, planAction, groupAction, wordAction, advertAction, zenmeNiaAction);
                }
                else if (!File.Exists(filePath))
                {
                    return false;
                }
                
                return true;
            }
            catch (Exception ex)
            {
                CommonHelper.Logger.Error($"创建数据库：{filePath}失败");
                CommonHelper.Logger.LogException(ex);
                throw;
            }
        }

        public static bool CheckDatabase(long userID)
        {
            string filePath;
            // User ID -1 selects the shared common file; any other value, including 0, selects the
            // file inside that user's own folder.
            if (userID == -1)
            {
                filePath = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory) + $@"\DB\Pro360Common.db";
            }
            else
            {
               filePath = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory) + $@"\DB\{userID}\Pro360_{userID}.db";
            }
            bool created = false;
            
            try
            {
                // An existing file returns false without checking its tables, so true always means
                // "newly created and tables built".
                if (File.Exists(filePath))
                {
                    return false;
                }
                var path = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                CommonHelper.Logger.Log($"创建数据库：{filePath}");
                // File.Create leaves a zero-length file, which SQLite opens as a new empty
                // database; Dispose releases the handle so the connection created in CheckTables
                // can open it. The created flag marks that this call made the file, so the catch
                // block deletes only files it created and never an existing database.
                File.Create(filePath).Dispose();
                created = true;
                DbMetaData repository = new DbMetaData();
                // Exceptions thrown while building tables reach the catch below, which publishes
                // an exception event, logs the error and deletes the half-built file.
                repository.CheckTables(userID);
                return true;
            }
            catch (Exception ex)
            {
                Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.Exception, 1, ex));
                CommonHelper.Logger.Error($"创建数据库：{filePath}失败");
                CommonHelper.Logger.LogException(ex);
                if (created)
                {
                    try { File.Delete(filePath); }
                    catch (Exception deleteEx) { CommonHelper.Logger.LogException(deleteEx); }
                }
                return false;
            }
        }

        /// <summary>
        /// Checks one scope: user ID -1 means the common database, any other ID that user's
        /// material database. It opens the connection, maps every live table into an XTable, then
        /// hands each model table to CheckTable together with its live match or null. Returns false
        /// only when no connection is available; errors are published, logged and rethrown. The
        /// finally block clears the schema caches and closes and disposes the connection, so Conn
        /// is unusable afterwards until another method assigns it.
        /// </summary>
        private bool CheckTables(long userID)
        {
            IList<XTable> tableList;
            if (userID == -1)
            {
                // The `as` cast yields null when the factory returns another connection type, and
                // the null test below then returns false before the try, so the finally block does
                // not run.
                _Conn = DBConnectionHander.Instance.CreateConnection(DBRepositoryType.Common) as CustomDBConnection;
                tableList = TableCache[-1];
            }
            else
            {
                _Conn = DBConnectionHander.Instance.CreateConnection(DBRepositoryType.MaterialData, userID) as CustomDBConnection;
                tableList = TableCache[0];
            }
            if (_Conn == null)
                return false;
            try
            {
                // The schema properties below call GetSchema, which needs an open connection.
                if (Conn.State == ConnectionState.Closed) Conn.Open();
                // Case-insensitive keys let a model name such as "AdPlan" match a live table
                // reported as "adplan".
                var dbs = new Dictionary<string, XTable>(StringComparer.OrdinalIgnoreCase);
                //升级数据库
                var dtTable = TableSchema;
                if (dtTable != null && dtTable.Rows.Count > 0)
                {
                    //获取数据库架构中类型为表的所有行数据
                    var drTables = dtTable.Select("TABLE_TYPE='table'");
                    if (drTables == null) return false;
                    //循环数据行，数据库中所有表
                    foreach (var dr in drTables)
                    {
                        // A failure on one table, including a duplicate key in dbs.Add, is logged
                        // and that table is left out of dbs, so the loop below treats it as
                        // absent.
                        try
                        {
                            string tableName = dr["table_name"]?.ToString() ?? "";
                            //创建表对象
                            var table = new XTable();
                            //表名
                            table.Name = table.TableName = tableName;
                            //获取表对象字段编辑
                            var columns = GetFields(table);
                            if (columns != null && columns.Count > 0) { table.Columns.AddRange(columns); }
                            //获取表对象index编辑
                            var idxs = GetIndexes(table);
                            if (idxs != null && idxs.Count > 0)
                            {
                                table.Indexes.AddRange(idxs);
                            }
                            //添加到字典中
                            dbs.Add(tableName, table);
                        }
                        catch (Exception ex)
                        {
                            CommonHelper.Logger.LogException(ex);
                        }
                    }
                }
                //创建或者更改原有数据库
                foreach (var entitytable in tableList)
                {
                    XTable dbtable = null;
                    if (dbs.TryGetValue(entitytable.TableName, out dbtable))
                    {
                        CheckTable(entitytable, dbtable);
                    }
                    else
                    {
                        CheckTable(entitytable, null);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.Exception, 1, ex));
                CommonHelper.Logger.Error($"创建数据表失败");
                CommonHelper.Logger.LogException(ex);
                throw;
            }
            finally
            {
                // Clearing the caches forces the next CheckTables on this instance to read the
                // schema from its new connection instead of reusing rows from the previous
                // database.
                _TableSchema = null;
                _ColumnSchema = null;
                _IndexSchema = null;
                _IndexColumnSchema = null;
                if (Conn.State != ConnectionState.Closed) Conn.Close();
                Conn.Dispose();
            }
        }

        /// <summary>
        /// 从模型文件获取表结构
        /// </summary>
        public static IList<XTable> GetTablesFromModel()
        {
            // The resource is looked up in the entry assembly, not the assembly holding this
            // class. A null stream raises an exception carrying a fixed message, and
            // ModelHelper.FromXml turns the XML into the XTable list that TableCache splits.
            string modelPath = "EvroVo.Shell.Template.Pro360Data.xml";
            System.IO.Stream modelStrem = Assembly.GetEntryAssembly().GetManifestResourceStream(modelPath);

            if (modelStrem == null)
                throw new Exception("严重错误，数据库模型文件不存在！请联系管理员或者下载最新版本！");
            return ModelHelper.FromXml(modelStrem);
        }

        /// <summary>
        /// 更改指定表结构的方法
        /// </summary>
        /// <param name="entitytable">表信息</param>
        /// <param name="dbtable"></param>
        private void CheckTable(XTable entitytable, XTable dbtable)
        {
            //如果为空则创建表
            if (dbtable == null)
            {
                // A model table with no columns cannot be created, so it is skipped silently.
                if (entitytable.Columns.Count < 1) return;
                CommonHelper.Logger.Log($"创建表：{entitytable.TableName}");
                CreateTable(entitytable);
            }
            else
            {
                //数据表结构修改
                CheckColumnsChange(entitytable, dbtable);
            }
        }

        private void CreateTable(XTable table)
        {
            var sb = new StringBuilder();
            // The CREATE statement and every index statement are joined with ";" into one command
            // text, which the SQLite provider runs statement by statement.
            sb.AppendFormat("{0};", CreateTableSQL(table));

            if (sb.Length == 0) return;
            if (table.Indexes != null)
            {
                foreach (var item in table.Indexes)
                {
                    // Primary-key and computed indexes are skipped, as is any index whose columns
                    // are all primary-key columns, since the key constraint already indexes them.
                    // All returns true on an empty sequence, so an index whose column names match
                    // no table column is skipped too.
                    if (item.PrimaryKey || item.Computed) continue;
                    if (table.GetColumns(item.Columns).All(e => e.PrimaryKey)) continue;

                    sb.AppendLine();
                    sb.AppendFormat("{0};", CreateIndexSQL(item));
                }
            }

            var sql = sb.ToString();
            // Runs on the connection opened by CheckTables.
            using (IDbCommand cmd = Conn.CreateCommand())
            {
                cmd.CommandText = sql;

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 重建表
        /// </summary>
        protected virtual string ReBuildTable(XTable entitytable, XTable dbtable)
        {
            // SQLite's ALTER TABLE cannot change a column's type or constraints, so the table is
            // rebuilt inside one transaction: rename the live table to a temporary name, create it
            // anew from the model, copy the old rows across, drop the temporary table, then
            // recreate the indexes. Returns the script it executed.
            var tableName = dbtable.TableName;
            //创建临时表
            var tempTableName = "Temp_" + tableName + "_" + Rand.Next(1000, 10000);

            tableName = FormatName(tableName);
            tempTableName = FormatName(tempTableName);

            var sb = new StringBuilder();
            sb.AppendLine("BEGIN TRANSACTION; ");

            sb.Append(RenameTable(tableName, tempTableName));
            sb.AppendLine("; ");

            sb.Append(CreateTableSQL(entitytable));
            sb.AppendLine("; ");

            // With columns known on both sides, an explicit column list is copied; otherwise all
            // columns are copied by position with Select *.
            if (entitytable.Columns != null && entitytable.Columns.Count > 0 &&
                dbtable.Columns != null && dbtable.Columns.Count > 0)
            {
                var sbnames = new StringBuilder();
                var sbsnames = new StringBuilder();

                #region 分析相同列名，把老表数据复制到新表
                foreach (var entityColumn in entitytable.Columns)
                {
                    var columnName = entityColumn.ColumnName;
                    #region 老表中不存在的列
                    // A model column missing from the old table has no source value. Nullable ones
                    // are left out of the insert, so SQLite fills them with NULL or their default.
                    // Non-nullable strings and DateTime get '' and non-nullable numeric types get
                    // 0, so the NOT NULL constraint holds. Example: a new non-null Int32 column
                    // Score appends "Score" to the name list and "0" to the value list.
                    // Non-nullable columns of other types get no value here.
                    if (dbtable.GetColumn(entityColumn.ColumnName) == null)
                    {
                        if (!entityColumn.Nullable)
                        {
                            if (entityColumn.DataType == typeof(string))
                            {
                                if (sbnames.Length > 0) sbnames.Append(", ");
                                if (sbsnames.Length > 0) sbsnames.Append(", ");

                                sbnames.Append(FormatName(columnName));
                                sbsnames.Append("''");
                            }
                            else if (entityColumn.DataType == typeof(Int16) ||
                                entityColumn.DataType == typeof(Int32) ||
                                entityColumn.DataType == typeof(Int64) ||
                                entityColumn.DataType == typeof(Single) ||
                                entityColumn.DataType == typeof(Double) ||
                                entityColumn.DataType == typeof(Decimal))
                            {
                                if (sbnames.Length > 0) sbnames.Append(", ");
                                if (sbsnames.Length > 0) sbsnames.Append(", ");

                                sbnames.Append(FormatName(columnName));
                                sbsnames.Append("0");
                            }
                            else if (entityColumn.DataType == typeof(DateTime))
                            {
                                if (sbnames.Length > 0) sbnames.Append(", ");
                                if (sbsnames.Length > 0) sbsnames.Append(", ");

                                sbnames.Append(FormatName(columnName));
                                sbsnames.Append("''");
                            }
                        }
                    }
                    #endregion
                    #region 老列中也存在的列
                    else
                    {
                        if (sbnames.Length > 0) sbnames.Append(", ");
                        if (sbsnames.Length > 0) sbsnames.Append(", ");

                        sbnames.Append(FormatName(columnName));
                        sbsnames.Append(FormatName(columnName));
                    }
                    #endregion
                }
                // {0} is the new table, {1} the renamed old one, {2} the target column names and
                // {3} the matching values; both lists are filled in the same order, so positions
                // line up.
                sb.AppendFormat("Insert Into {0}({2}) Select {3} From {1}", tableName, tempTableName, sbnames.ToString(), sbsnames.ToString());
                #endregion
            }
            else
                sb.AppendFormat("Insert Into {0} Select * From {1}", tableName, tempTableName);

            sb.AppendLine("; ");

            // The old table goes before the indexes are created. SQLite drops a table's indexes
            // with it, and the renamed table still holds the old index names that CreateIndexSQL
            // may reuse, so creating first could clash.
            sb.AppendFormat("Drop Table {0};", tempTableName);

            #region 创建索引

            // Same skip rules as CreateTable, since the new table starts with no indexes of its
            // own.
            if (entitytable.Indexes != null)
            {
                foreach (var item in entitytable.Indexes)
                {
                    if (item.PrimaryKey || item.Computed) continue;
                    if (entitytable.GetColumns(item.Columns).All(e => e.PrimaryKey)) continue;

                    sb.AppendLine();
                    sb.AppendFormat("{0};", CreateIndexSQL(item));
                }
            }
            #endregion

            sb.AppendLine("; ");
            sb.Append("COMMIT;");

            var sql = sb.ToString();

            // The script is logged before it runs, so it can be read even if execution fails.
            CommonHelper.WriteLog("重建表：{0}", tableName);
            CommonHelper.WriteLog(sql);

            // The whole script, from BEGIN TRANSACTION to COMMIT, runs as one command text.
            using (IDbCommand cmd = Conn.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }

            return sql;
        }

        /// <summary>
        /// 修改表列属性
        /// </summary>
        private string CheckColumnsChange(XTable entitytable, XTable dbtable)
        {
            // Builds case-insensitive maps of model and live columns keyed by lower-cased name.
            // Missing columns are queued as ALTER TABLE ADD statements. A live column the model
            // lacks, or a shared column whose type or attributes differ, returns ReBuildTable at
            // once, discarding the queued ADDs, since the rebuilt table already has every model
            // column. Otherwise the ADDs and the index changes run as one command. Returns the
            // executed SQL, or an empty string when nothing changed.
            var sql = string.Empty;
            var sb = new StringBuilder();

            //寻找重复列
            Dictionary<string, XField> dicEntityTableCol = new Dictionary<string, XField>(StringComparer.OrdinalIgnoreCase);
            if (entitytable.Columns != null)
            {
                foreach (var item in entitytable.Columns)
                {
                    // A second model column with the same name, ignoring case, is logged and
                    // ignored; the first one wins.
                    if (dicEntityTableCol.ContainsKey(item.ColumnName.ToLower()))
                    {
                        CommonHelper.Logger.Log($"《" + entitytable.Name + "》实体中存在重复列名，请检查《" + entitytable.TableName + "》表《" + item.Name + "》属性的ColumnName配置（目前配置为：" + item.ColumnName + "）。");
                        continue;
                    }
                    dicEntityTableCol.Add(item.ColumnName.ToLower(), item);
                }
            }

            var dicDBTableCol = new Dictionary<string, XField>(StringComparer.OrdinalIgnoreCase);
            if (dbtable.Columns != null)
            {
                foreach (var dbColumn in dbtable.Columns)
                {
                    // SQLite rejects two columns whose names differ only in case within one table,
                    // so this Add does not meet duplicates.
                    dicDBTableCol.Add(dbColumn.ColumnName.ToLower(), dbColumn);
                }
            }

            #region 增加表列
            foreach (var entityColumn in entitytable.Columns)
            {
                // Example: the model has Picture.Tags and the live table does not, so "Alter Table
                // Picture Add Tags ..." is queued.
                if (!dicDBTableCol.ContainsKey(entityColumn.ColumnName.ToLower()))
                {
                    //处理表某列不见的情况，重新添加表时列不见
                    sb.AppendFormat("{0};", AddColumnSQL(entityColumn));
                }
            }
            #endregion

            #region 删除表列
            var sbMoveColumns = new StringBuilder();
            // Any live column missing from the model forces a rebuild, because ALTER TABLE ADD
            // cannot remove columns. The lookup works on the unlowered name because the
            // dictionary's comparer ignores case.
            for (var i = dbtable.Columns.Count - 1; i >= 0; i--)
            {
                var dbColumn = dbtable.Columns[i];
                if (!dicEntityTableCol.ContainsKey(dbColumn.ColumnName))
                {
                    return ReBuildTable(entitytable, dbtable);
                }
            }
            #endregion
            //修改表列
            foreach (var entityColumn in entitytable.Columns)
            {
                XField dbColumn = null;
                // Identity columns are not compared here; an identity mismatch between model and
                // live column is only detected if the identity column is absent from the live map.
                if (!entityColumn.Identity &&
                    dicDBTableCol.TryGetValue(entityColumn.ColumnName, out dbColumn))
                {
                    //类型不同
                    if (entityColumn.DataType != dbColumn.DataType)
                    {
                        CommonHelper.WriteLog("字段{0}.{1}类型需要由{2}改变为{3}", entitytable.Name, entityColumn.Name, dbColumn.DataType, entityColumn.DataType);
                        return ReBuildTable(entitytable, dbtable);
                    }

                    if (IsColumnChanged(entityColumn, dbColumn))
                    {
                        CommonHelper.WriteLog("字段{0}.{1}发生变化需要重建表", entitytable.Name, entityColumn.Name);
                        return ReBuildTable(entitytable, dbtable);
                    }
                }
            }

            sql = sb.ToString();

            // Index statements come after the column additions, so a new index can refer to a
            // column added earlier in the same batch.
            sql += CheckIndex(entitytable, dbtable);

            // Nothing to add or change: no command is run and the empty string is returned.
            if (string.IsNullOrEmpty(sql)) return sql;

            using (IDbCommand cmd = Conn.CreateCommand())
            {
                cmd.CommandText = sql;

                cmd.ExecuteNonQuery();
            }
            return sql;
        }

        /// <summary>
        /// 检查指定表的索引
        /// </summary>
        protected virtual string CheckIndex(XTable entitytable, XTable dbtable)
        {
            // Builds, but does not run, the index SQL for one table in two passes. The first walks
            // live indexes backwards so RemoveAt does not shift unvisited items, dropping any that
            // has no model index on the same columns or differs in uniqueness. Removing it from
            // dbtable.Indexes makes the second pass find no live match for that column set, so the
            // model version is created again. Example: a live non-unique index on (AdPlanID)
            // against a unique one in the model is dropped, then recreated as unique.
            var sb = new StringBuilder();

            if (dbtable.Indexes != null)
            {
                for (var i = dbtable.Indexes.Count - 1; i >= 0; i--)
                {
                    var item = dbtable.Indexes[i];
                    //不处理主键和计算列
                    if (item.Computed || item.PrimaryKey) continue;

                    var entityIndex = ModelHelper.GetIndex(entitytable, item.Columns);
                    if (entityIndex == null || entityIndex.Unique != item.Unique)
                    {
                        sb.AppendLine();
                        sb.AppendFormat("{0};", DropIndexSQL(item));
                        dbtable.Indexes.RemoveAt(i);
                        CommonHelper.WriteLog("删除索引{0}.{1}", entitytable.Name, item.Name, item.Name);
                    }
                }
            }

            if (entitytable.Indexes != null)
            {
                foreach (var item in entitytable.Indexes)
                {
                    // Creates a model index when no live index covers the same columns, when
                    // uniqueness differs, or when the live match is computed; indexes on
                    // primary-key columns alone are skipped as in CreateTable.
                    if (item.PrimaryKey) continue;

                    var dbIndex = ModelHelper.GetIndex(dbtable, item.Columns);
                    if (dbIndex == null || dbIndex.Unique != item.Unique || dbIndex.Computed)
                    {
                        if (entitytable.GetColumns(item.Columns).All(e => e.PrimaryKey)) continue;

                        sb.AppendLine();
                        sb.AppendFormat("{0};", CreateIndexSQL(item));

                        CommonHelper.WriteLog("增加索引{0}.{1}", entitytable.Name, item.Name, item.Name);
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// 检查字段是否进行了修改
        /// </summary>
        protected virtual Boolean IsColumnChanged(XField entityColumn, XField dbColumn)
        {
            // Returns true when identity or primary-key flags differ, when nullability differs on
            // a column that is neither identity nor primary key, or when a string column's length
            // differs. Example: a model string of length 50 against a live column reported with
            // length 100 gives true, and the caller rebuilds the table.
            if (entityColumn.Identity != dbColumn.Identity) return true;
            if (entityColumn.PrimaryKey != dbColumn.PrimaryKey) return true;
            //自增和主键不处理允许为空
            if (entityColumn.Nullable != dbColumn.Nullable && !entityColumn.Identity && !entityColumn.PrimaryKey) return true;

            var flag = false;
            if (!flag && Type.GetTypeCode(entityColumn.DataType) == TypeCode.String && entityColumn.Length != dbColumn.Length) flag = true;

            return flag;
        }

        #region 辅助函数
        /// <summary>
        /// 查询指定表的所有列
        /// </summary>
        /// <param name="table">指定表</param>
        /// <returns>指定表的所有列</returns>
        private List<XField> GetFields(XTable table)
        {
            // Maps each ColumnSchema row for the table onto a new XField. Each attribute is read
            // by trying the column names different providers use, in a fixed order, and the first
            // present, non-null value wins. Rows come in ORDINAL_POSITION order when that column
            // exists. Returns null when the schema or the row set is null, otherwise the fields in
            // row order.
            var columnSchema = ColumnSchema;
            if (columnSchema == null) return null;

            DataRow[] rows = null;
            var filter = String.Format("{0}='{1}'", "table_name", table.TableName);
            if (columnSchema.Columns.Contains("ORDINAL_POSITION"))
            {
                rows = columnSchema.Select(filter, "ORDINAL_POSITION");
            }
            else
            {
                //Access数据库没有ORDINAL_POSITION列
                rows = columnSchema.Select(filter);
            }
            if (rows == null) return null;

            var list = new List<XField>();
            Int32 ext = 0;

            foreach (var dr in rows)
            {
                //创建列对象通过（表名）
                var field = table.CreateColumn();

                // ID is taken from ORDINAL_POSITION, or else from an ID column; it stays 0 when
                // neither is present.
                var id = 0;
                if (TryGetDataRowValue(dr, "ORDINAL_POSITION", out id)) field.ID = id;
                else if (TryGetDataRowValue(dr, "ID", out id)) field.ID = id;

                // ext counts zero IDs seen so far and shifts every later ID by that count. For
                // positions 0, 1, 2: the first row has ID 0, ext becomes 1 and the ID becomes 1;
                // the next rows become 2 and 3, so a zero-based numbering ends up one-based and
                // distinct.
                if (field.ID == 0) ext++;
                //该列为0，修改递增
                if (ext > 0) field.ID += ext;
                //获取列的名称
                field.ColumnName = GetDataRowValue<String>(dr, "COLUMN_NAME");
                //获取列是否是标识
                Boolean b;
                // Missing or DBNull schema cells leave the XField defaults untouched, so absent
                // flags stay false.
                if (TryGetDataRowValue<Boolean>(dr, "AUTOINCREMENT", out b)) field.Identity = b;
                //获取列是否是主键
                if (TryGetDataRowValue<Boolean>(dr, "PRIMARY_KEY", out b)) field.PrimaryKey = b;
                //获取列数据类型
                String str;
                // RawType keeps the provider's type name as reported, which FixField later looks
                // up in DataTypeSchema.
                if (TryGetDataRowValue<String>(dr, "DATA_TYPE", out str)) field.RawType = str;
                else if (TryGetDataRowValue<String>(dr, "DATATYPE", out str)) field.RawType = str;//Access数据库列类型不同
                else if (TryGetDataRowValue<String>(dr, "COLUMN_DATA_TYPE", out str)) field.RawType = str;//Informix数据列类型不同

                //这两个列，仅适用于decimal类型，用于确定整数和小数点后面的长度。其中float/double类型也有该项，且数据库给出的值为0。同时，numeric_precision列还用于确定datetime类型的毫秒数长度。
                if (TryGetDataRowValue<Int32>(dr, "NUMERIC_PRECISION", out id)) field.Precision = id;
                else if (TryGetDataRowValue<Int32>(dr, "DATETIME_PRECISION", out id)) field.Precision = id;
                else if (TryGetDataRowValue<Int32>(dr, "PRECISION", out id)) field.Precision = id;

                //数值的小数部分字节数
                if (TryGetDataRowValue<Int32>(dr, "NUMERIC_SCALE", out id)) field.Scale = id;
                else if (TryGetDataRowValue<Int32>(dr, "SCALE", out id)) field.Scale = id;

                //除了字符串类型之外其他类型的字段，该项均为空。
                if (TryGetDataRowValue<Int32>(dr, "CHARACTER_MAXIMUM_LENGTH", out id)) field.Length = id;
                else if (TryGetDataRowValue<Int32>(dr, "LENGTH", out id)) field.Length = id;
                else if (TryGetDataRowValue<Int32>(dr, "COLUMN_SIZE", out id)) field.Length = id;
                else field.Length = field.Precision;

                // NumOfByte falls back to Length when the octet length is not reported.
                if (TryGetDataRowValue<Int32>(dr, "CHARACTER_OCTET_LENGTH", out id)) field.NumOfByte = id;
                else field.NumOfByte = field.Length;

                //是否允许为空
                if (TryGetDataRowValue<Boolean>(dr, "IS_NULLABLE", out b)) field.Nullable = b;
                else if (TryGetDataRowValue<String>(dr, "IS_NULLABLE", out str))
                {
                    if (!String.IsNullOrEmpty(str)) field.Nullable = "YES".EqualIgnoreCase(str);
                }
                else if (TryGetDataRowValue<String>(dr, "NULLABLE", out str) &&
                    !String.IsNullOrEmpty(str)) field.Nullable = "Y".EqualIgnoreCase(str);

                //获取列的默认值
                field.Default = GetDataRowValue<String>(dr, "COLUMN_DEFAULT");

                // Fills DataType from DataTypeSchema and may extend RawType with its size
                // parameters.
                FixField(field, dr);

                //数据库类型无法识别时这里会为空
                if (field.DataType == null)
                    CommonHelper.Logger.Error($"无法识别{table.TableName}.{field.ColumnName}的类型{field.RawType}！");

                //添加列到list
                list.Add(field);
            }

            return list;
        }

        /// <summary>
        /// Looks up RawType in DataTypeSchema and passes the first matching row, or null. With a
        /// null row every TryGetDataRowValue call returns false, so DataType is left as it was and
        /// only the string-length default can apply. Afterwards an identity column reported as
        /// Int64 with raw type "integer" or "autoincrement" is mapped to Int32, so a SQLite INTEGER
        /// PRIMARY KEY AUTOINCREMENT column compares equal to an Int32 model column.
        /// </summary>
        private void FixField(XField field, DataRow dr)
        {
            var dt = DataTypeSchema;
            if (dt == null)
            {
                return;
            }
            //通过指定的类型名找到数据类型
            DataRow[] drs = FindDataType(field, field.RawType);
            //如果找不到数据类型
            if (drs == null || drs.Length < 1)
            {
                FixField(field, dr, null);
            }
            else FixField(field, dr, drs[0]);

            if (field.Identity && field.DataType == typeof(Int64) &&
                field.RawType.EqualIgnoreCase("integer", "autoincrement"))
                field.DataType = typeof(Int32);
        }

        protected virtual DataRow[] FindDataType(XField field, String typeName, Boolean? isLong = null)
        {
            DataRow[] drs = null;
            try
            {
                // Any exception from OnFindDataType counts as no match, so lookup failures never
                // escape this method.
                drs = OnFindDataType(field, typeName, isLong);
            }
            catch { }
            if (drs != null && drs.Length != 0) return drs;

            //如果用户传入的typeName形如：System.Guid；而数据库中要求的是Guid；这里改个名字再找一次
            if (typeName == typeof(Guid).FullName ||
                "Guid".EqualIgnoreCase(new string[] { typeName }))
            {
                typeName = "varchar(32)";//设置成为最长的类型Sqlite
                try
                {
                    drs = OnFindDataType(field, typeName, isLong);
                }
                catch { }
                if (drs != null && drs.Length != 0) return drs;
            }
            if (drs == null || drs.Length < 1)
            {
                if (typeName.IndexOf("int", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    var typeStr = typeName.ToLower();
                    if (typeStr == "int16") typeStr = "smallint";
                    else if (typeStr == "int32") typeStr = "int";
                    else if (typeStr == "int64") typeStr = "bigint";
                }
            }

            return null;
        }

        /// <summary>
        /// 修正字段
        /// </summary>
        /// <param name="field">字段对象</param>
        /// <param name="drColumn">架构列</param>
        /// <param name="drDataType">类型列</param>
        private void FixField(XField field, DataRow drColumn, DataRow drDataType)
        {
            // RawType优先
            var value = field.RawType;
            // The DataType cell of the type row holds a .NET type name, which Reflect.GetTypeEx
            // turns into a Type.
            if (TryGetDataRowValue<String>(drDataType, "DataType", out value))
                field.DataType = Reflect.GetTypeEx(value, true);

            // Only a field with no reported length takes the type's ColumnSize, and NumOfByte
            // follows it when also 0. A string field still without a positive length gets the
            // fixed length 1073741823.
            if (field.Length == 0)
            {
                var len = 0;
                if (TryGetDataRowValue(drDataType, "ColumnSize", out len))
                {
                    field.Length = len;
                    if (field.NumOfByte == 0) field.NumOfByte = field.Length;
                }

                if (field.Length <= 0 && field.DataType == typeof(string)) field.Length = 1073741823;
            }

            // A raw type already ending in ")" keeps its parameters. Otherwise they are appended,
            // so "varchar" with CreateParameters "max length" and Length 50 becomes "varchar(50)".
            if (!String.IsNullOrEmpty(field.RawType) && !field.RawType.EndsWith(")"))
            {
                var format = GetFormatParam(field, drDataType);
                if (!String.IsNullOrEmpty(format)) field.RawType += format;
            }
        }

        /// <summary>
        /// Decimal and DateTime get no suffix. Otherwise CreateParameters is split on commas and
        /// each part is mapped by GetFormatParamItem. The Length &gt; 1 test puts a comma before
        /// every item but the first, since "(" alone has length 1. Example: "precision,scale" with
        /// Precision 10 and Scale 0 gives "(10,0)"; a type with no CreateParameters gives null.
        /// </summary>
        protected virtual String GetFormatParam(XField field, DataRow dr)
        {
            if (field.DataType == typeof(Decimal)) return null;
            if (field.DataType == typeof(DateTime)) return null;

            String str = null;
            if (!TryGetDataRowValue(dr, "CreateParameters", out str) || String.IsNullOrEmpty(str)) return null;

            var sb = new StringBuilder();
            sb.Append("(");
            var ps = str.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < ps.Length; i++)
            {
                if (sb.Length > 1) sb.Append(",");
                sb.Append(GetFormatParamItem(field, dr, ps[i]));
            }
            sb.Append(")");
            return sb.ToString();
        }

        protected virtual String GetFormatParamItem(XField field, DataRow dr, String item)
        {
            // Matching is by case-sensitive substring in this order, so "max length" yields Length
            // and " scale", with its leading space, still yields Scale. An unrecognised name
            // yields "0".
            if (item.Contains("length") || item.Contains("size")) return field.Length.ToString();
            if (item.Contains("precision")) return field.Precision.ToString();
            if (item.Contains("scale") || item.Contains("bits")) return field.Scale.ToString();

            return "0";
        }

        /// <summary>
        /// 获取指定表在数据库中的所有索引
        /// </summary>
        /// <param name="table">指定表</param>
        /// <returns>指定表在指定数据库中的所有索引</returns>
        protected virtual List<XIndex> GetIndexes(XTable table)
        {
            // Returns the table's indexes from IndexSchema, or null when there are none. Columns
            // come from a comma list in the index row when present, or else from IndexColumnSchema
            // rows for the same table and index, sorted by position and de-duplicated.
            if (IndexSchema == null) return null;

            var rows = IndexSchema.Select(String.Format("{0}='{1}'", "table_name", table.TableName));
            if (rows == null || rows.Length < 1) return null;

            var list = new List<XIndex>();
            foreach (var dr in rows)
            {
                string name = null;
                // Rows without an INDEX_NAME produce no index.
                if (TryGetDataRowValue(dr, "INDEX_NAME", out name))
                {
                    var di = table.CreateIndex();
                    di.Name = name;

                    //列
                    if (TryGetDataRowValue<String>(dr, "COLUMN_NAME", out name) && !String.IsNullOrEmpty(name))
                        di.Columns = name.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    else if (IndexColumnSchema != null)
                    {
                        String sort = null;
                        if (IndexColumnSchema.Columns.Contains("ORDINAL_POSITION"))
                            sort = "ORDINAL_POSITION";
                        else if (IndexColumnSchema.Columns.Contains("COLUMN_POSITION"))
                            sort = "COLUMN_POSITION";

                        // 可能有多列，找到所有列
                        var rs = IndexColumnSchema.Select(String.Format("{0}='{1}' And {2}='{3}'",
                            "table_name", table.TableName, "INDEX_NAME", di.Name), sort);
                        if (rs != null && rs.Length > 0)
                        {
                            var names = new List<String>();
                            foreach (var item in rs)
                            {
                                String str = null;
                                if (TryGetDataRowValue(item, "COLUMN_NAME", out str) && !String.IsNullOrEmpty(str) && !names.Contains(str)) names.Add(str);
                            }
                            // The index is still added, with an empty column array.
                            if (names.Count < 1) CommonHelper.Logger.Error($"表{table}的索引{di.Name}无法取得字段列表！");
                            di.Columns = names.ToArray();
                        }
                    }

                    Boolean b = false;
                    // Unique and primary flags stay false when the provider does not report them.
                    if (TryGetDataRowValue<Boolean>(dr, "UNIQUE", out b)) di.Unique = b;
                    if (TryGetDataRowValue<Boolean>(dr, "PRIMARY", out b)) di.PrimaryKey = b;
                    else if (TryGetDataRowValue<Boolean>(dr, "PRIMARY_KEY", out b)) di.PrimaryKey = b;

                    list.Add(di);
                }
            }

            if (list == null || list.Count <= 0)
                return null;

            return list;
        }
        #endregion
        #region SQL
        /// <summary>
        /// 建表语句
        /// </summary>
        /// <returns></returns>
        private string CreateTableSQL(XTable table)
        {
            //添加所有列SQL
            var list = new List<XField>(table.Columns);
            //根据列的id属性进行由小到大排序
            list = list.OrderBy(dc => dc.ID).ToList();
            var sb = new StringBuilder();
            sb.AppendFormat("Create Table {0}(", table.TableName);
            for (int i = 0; i < list.Count; i++)
            {
                var dc = list[i];
                sb.AppendLine();
                sb.Append("\t");
                sb.Append(FieldClause(dc, true));
                if (i < list.Count - 1)
                {
                    sb.Append(",");
                }
            }
            sb.AppendLine();
            sb.Append(")");

            return sb.ToString();
        }

        /// <summary>
        /// 重命名表名
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="tempTableName">新的表名</param>
        protected virtual String RenameTable(String tableName, String tempTableName)
        {
            // SQLite form for renaming a table; ReBuildTable runs it inside its transaction.
            return String.Format("Alter Table {0} Rename To {1}", tableName, tempTableName);
        }

        /// <summary>
        /// 修改列
        /// </summary>
        public virtual String FieldClause(XField field, Boolean onlyDefine)
        {
            // Emits "name type constraints default". An identity column ignores RawType and
            // derives its type, and any int type is written as "integer", because SQLite only
            // allows AUTOINCREMENT on an INTEGER PRIMARY KEY column. A derived type containing
            // "text" is reduced to "text". A non-identity column with a RawType uses it as stored,
            // size suffix included.
            var sb = new StringBuilder();
            sb.AppendFormat("{0} ", field.ColumnName);
            String type = null;
            //当RawType有数据时，先采用它作为具体类型
            if (!field.Identity) type = field.RawType;
            //原始数据库没有给出具体类型，则使用规定字段类型来求属性
            if (String.IsNullOrEmpty(type))
            {
                type = GetFieldType(field);

                //处理自增
                if (field.Identity && type.Contains("int"))
                    type = "integer";
                else if (type.Contains("text"))
                    type = "text";
            }
            sb.Append(type);

            sb.Append(GetFieldConstraints(field, onlyDefine));
            //添加函数
            sb.Append(GetFieldDefault(field, onlyDefine));

            return sb.ToString();
        }

        /// <summary>
        /// 获取字段类型
        /// </summary>
        protected virtual String GetFieldType(XField field)
        {
            // First strips any parameter part from RawType ("varchar(50)" becomes "varchar") and
            // looks that name up. On a match it returns the schema's TypeName plus the parameters
            // rebuilt from the field, skipping an empty "()". Without a RawType or a match it
            // retries with DataType.FullName, such as "System.Int32", and returns null if that
            // also fails.
            var type = field.RawType;
            DataRow[] drs = null;
            //先根据RawType指定数据库类型
            if (!String.IsNullOrEmpty(type))
            {
                if (type.Contains("(")) type = type.Substring(0, type.IndexOf("("));
                drs = FindDataType(field, type);
                if (drs != null && drs.Length > 0 && TryGetDataRowValue(drs[0], "TypeName", out type))
                {
                    var format = GetFormatParam(field, drs[0]);
                    if (!String.IsNullOrEmpty(format) && format != "()") type += format;

                    return type;
                }
            }
            //如果没有给出或者找不到具体数据类型，则使用规定字段类型来求属性
            type = field.DataType.FullName;
            drs = FindDataType(field, type);
            if (drs != null && drs.Length > 0 && TryGetDataRowValue(drs[0], "TypeName", out type))
            {
                var format = GetFormatParam(field, drs[0]);
                if (!String.IsNullOrEmpty(format) && format != "()") type += format;

                return type;
            }
            return null;
        }

        /// <summary>
        /// 获取字段约束
        /// </summary>
        protected String GetFieldConstraints(XField field, Boolean onlyDefine)
        {
            // Changes the model: an identity column that is not a primary key clears the
            // primary-key flag on every column of its table and becomes the single key. " Primary
            // Key" is written only while the table has fewer than two key columns; in a composite
            // key each key column gets just NULL or NOT NULL from here.
            String str = null;
            if (field.Identity && !field.PrimaryKey)
            {
                field.Table.Columns.ForEach(dc => { dc.PrimaryKey = false; });
                field.PrimaryKey = true;
            }

            if (field.PrimaryKey && field.Table.PrimaryKeys.Length < 2)
            {
                str = " Primary Key";
            }
            else if (field.Nullable)
            {
                str = " NULL";
            }
            else
            {
                str = " NOT NULL";
            }

            // AUTOINCREMENT follows "Primary Key", the order SQLite requires. String columns get
            // COLLATE NOCASE, so SQLite compares and indexes them ignoring ASCII case; for example
            // "Name varchar(50) NOT NULL COLLATE NOCASE".
            if (field.Identity) str += " AUTOINCREMENT";

            //字符串列不区分大小写
            if (field.DataType == typeof(string))
            {
                str += " COLLATE NOCASE";
            }

            return str;
        }

        /// <summary>
        /// 增加列
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public string AddColumnSQL(XField field)
        {
            // Used by CheckColumnsChange for model columns the live table lacks; the clause is
            // built with FieldClause exactly as in CREATE TABLE.
            return string.Format("Alter Table {0} Add {1}", field.Table.TableName, FieldClause(field, true));
        }

        /// <summary>
        /// 更新列
        /// </summary>
        /// <param name="field"></param>
        /// <param name="oldfield"></param>
        /// <returns></returns>
        public virtual string AlterColumnSQL(XField field, XField oldfield)
        {
            return string.Format("Alter Table {0} Alter Column {1}", field.Table.TableName, FieldClause(field, false));
        }

        /// <summary>
        /// 删除列
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public string DropColumnSQL(XField field)
        {
            return string.Format("Alter Table {0} Drop Column {1}", field.Table.TableName, field.ColumnName);
        }

        /// <summary>
        /// 创建索引
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string CreateIndexSQL(XIndex index)
        {
            // The table's own name is reused only when it contains the table name as a
            // case-sensitive substring; any other name is replaced by IX_, the table and the
            // columns. Example: an index named "idx1" on AdGroup(AdPlanID, Status) gives "Create
            // Index IX_AdGroup_AdPlanID_Status On AdGroup (AdPlanID, Status)".
            var sb = new StringBuilder(32 + index.Columns.Length * 20);
            if (index.Unique)
                sb.Append("Create Unique Index ");
            else
                sb.Append("Create Index ");

            if (!string.IsNullOrEmpty(index.Name) && index.Name.Contains(index.Table.TableName))
                sb.Append(index.Name);
            else
            {
                sb.Append("IX_");
                sb.Append(index.Table.TableName);
                foreach (var item in index.Columns)
                {
                    sb.AppendFormat("_{0}", item);
                }
            }

            sb.AppendFormat(" On {0} (", index.Table.TableName);
            for (int i = 0; i < index.Columns.Length; i++)
            {
                if (i > 0) sb.Append(", ");
                sb.Append(index.Columns[i]);
            }
            sb.Append(")");

            return sb.ToString();
        }

        /// <summary>
        /// 删除索引
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string DropIndexSQL(XIndex index)
        {
            // Uses the name read from the live schema, so the index that actually exists is
            // dropped; FormatName returns it unchanged.
            return string.Format("Drop Index {0}", FormatName(index.Name));
        }

        /// <summary>
        /// 删除表
        /// </summary>
        /// <param name="tableName"></param>
        public void DropTable(string tableName)
        {
            string.Format("DROP TABLE {0};", tableName);
        }
        #endregion
        #region 辅助函数
        /// <summary>
        /// 读取数据行指定名称单元格的值，异常时返回泛型的默认值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dr"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        protected static T GetDataRowValue<T>(DataRow dr, String name)
        {
            // Returns default(T) when the cell is missing, DBNull or cannot be converted, so
            // callers cannot tell a real default value from a failure.
            T value = default(T);
            if (TryGetDataRowValue(dr, name, out value)) return value;
            return default(T);
        }

        /// <summary>
        /// 读取数据行指定名称单元格的值，异常时返回false
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dr">数据行</param>
        /// <param name="name">单元格名称</param>
        /// <param name="value">数值</param>
        /// <returns></returns>
        protected static Boolean TryGetDataRowValue<T>(DataRow dr, String name, out T value)
        {
            // Returns false for a null row, a missing column or DBNull, leaving value at
            // default(T). For Boolean it accepts a bool or the text "YES" or "NO" in any case. A
            // value already of type T is cast; anything else goes through ChangeType, and any
            // conversion exception returns false.
            value = default(T);

            if (dr == null || !dr.Table.Columns.Contains(name) || dr.IsNull(name)) return false;

            var val = dr[name];
            if (Type.GetTypeCode(typeof(T)) == TypeCode.Boolean && val != null)
            {
                if (val is Boolean)
                {
                    value = (T)val;
                    return true;
                }
                else if ("YES".EqualIgnoreCase(val.ToString()))
                {
                    value = (T)(Object)true;
                    return true;
                }
                else if ("NO".EqualIgnoreCase(val.ToString()))
                {
                    value = (T)(Object)false;
                    return true;
                }
            }
            try
            {
                if (val is T)
                    value = (T)val;
                else
                {
                    //把0xFFFFFFFF转为-1
                    if (val != null)
                    {
                        var code = Type.GetTypeCode(val.GetType());
                        // TypeCode Int16 to UInt64 covers all six signed and unsigned 16-, 32- and
                        // 64-bit integers. A value of 0xFFFFFFFF requested as Int32 becomes -1
                        // instead of failing the conversion; for example UInt32 4294967295 reads
                        // as -1.
                        if (code >= TypeCode.Int16 && code <= TypeCode.UInt64 && Convert.ToUInt64(val) == 0xFFFFFFFF && Type.GetTypeCode(typeof(T)) == TypeCode.Int32)
                            val = (Int32)(-1);
                    }
                    value = val.ChangeType<T>();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        #endregion
        /// <summary>
        /// 格式化关键字
        /// </summary>
        /// <param name="keyWord">要格式化的关键字</param>
        /// <returns>格式化后的关键字</returns>
        public string FormatName(string keyWord)
        {
            // Names are returned unchanged, so table, column and index names go into the SQL
            // unquoted.
            return keyWord;
        }


        /// <summary>
        /// Timed through AspectF with start and finish log messages. Opens the common database and
        /// copies the four common tables in a fixed order: MigrationAdUser attaches the old file as
        /// "old", the next two read from it, and MigrationSetting detaches it. The version and a
        /// Common progress marker are saved only after all four succeed. Failures are published,
        /// logged and rethrown; the connection is closed and disposed either way.
        /// </summary>
        private void MigrationCommonDB()
        {
            AspectF.Define.HowLong(CommonHelper.Logger, "开始迁移通用库数据...", "完成迁移通用库数据耗时{0}毫秒!").Do(() =>
            {
                try
                {
                    _Conn = DBConnectionHander.Instance.CreateConnection(DBRepositoryType.Common) as CustomDBConnection;
                    if (_Conn == null) return;

                    if (Conn.State == ConnectionState.Closed) Conn.Open();
                    MigrationAdUser();
                    MigrationArea();
                    MigrationBookReport();
                    MigrationSetting();
                    SettingModel.Current.DBVersion = "2.0.9";
                    SettingModel.Current.DBUpgradeProgress = DBUpgradeProgress.Common;
                    SettingModel.Current.UpdateDBVersion();
                    return;
                }
                catch (Exception ex)
                {
                    Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.Exception, 1, ex));
                    CommonHelper.Logger.Error($"迁移通用库数据失败");
                    CommonHelper.Logger.LogException(ex);
                    throw;
                }
                finally
                {
                    if (Conn.State != ConnectionState.Closed) Conn.Close();
                    Conn.Dispose();
                }
            });
        }

        /// <summary>
        /// 从旧库迁移账号数据
        /// </summary>
        private void MigrationAdUser()
        {
            string path = GetOldDBPath();

            // The same list is used for INSERT and SELECT, so columns map by name whatever their
            // position in either table; new-table columns left out get their default or NULL.
            string columnNames = "ID, UserName, UserIndustryID, CompanyName, CompanyAddress, Balance, Budget, BudgetBackup, CrmIDs, CrmName, OptUserType, IsCommon, PlanDeviceType, ExcludeIps, ExcludeIpsBackup, Website, AllowWebsite, MobileAllowWebsite, Status, LocalStatus, AreaID, IsMedical, IsRefine, IsError, Errors, YesterdayCost, LastViewConsumDatePeriod, ViewConsumDeviceType, TotalCost, Views, Clicks, Ctr, CPC, CreateTime, LocalCreateTime, UpdateTime, LocalUpdateTime, StarLevel";

            // ATTACH names the old file "old" on this connection, and the attachment stays for the
            // later commands on it. The path is passed as a parameter. AdUser rows are copied
            // without any filter.
            string sql = $"ATTACH DATABASE @oldPath as old;INSERT INTO AdUser ({columnNames}) Select {columnNames} From old.AdUser";

            using (IDbCommand cmd = Conn.CreateCommand())
            {
                cmd.CommandText = sql;
                var parameter = cmd.CreateParameter();
                parameter.ParameterName = "@oldPath";
                parameter.Value = path;
                cmd.Parameters.Add(parameter);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 从旧库迁移地域数据
        /// </summary>
        private void MigrationArea()
        {
            string columnNames = "AreaCode, AreaName,AreaLevel,ParentAreaCode";

            // Reads old.Area, so it depends on the ATTACH done by MigrationAdUser on the same
            // connection.
            string sql = $"INSERT INTO Area ({columnNames}) Select {columnNames} From old.Area";

            using (IDbCommand cmd = Conn.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 从旧库迁移报告数据
        /// </summary>
        private void MigrationBookReport()
        {
            string columnNames = "ID,AdUserID,MainTaskID,TaskID,Name,ParentReportType,ReportType,QueryCeng,SourceType,GroupDay,Status,FilePath,Url,StartDate,EndDate,DateRange,CreateDate,UpdateDate";

            // Copies every report row, again through the "old" attachment.
            string sql = $"INSERT INTO BookReport ({columnNames}) Select {columnNames} From old.BookReport";

            using (IDbCommand cmd = Conn.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 从旧库迁移系统配置数据
        /// </summary>
        private void MigrationSetting()
        {
            string columnNames = "ID,DBVersion,ReportPath,IsRequireClosed,IsCloseZenmeNiaTip,IsClosePCSetting,CreateTime,UpdateTime";

            // DETACH runs in the same command after the last insert, ending the attachment made in
            // MigrationAdUser.
            string sql = $"INSERT INTO Setting ({columnNames}) Select {columnNames} From old.Setting;DETACH DATABASE old;";

            using (IDbCommand cmd = Conn.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Opens the user's material connection, then runs the table steps on a worker task while a
        /// second task polls the token every second and calls Conn.Cancel, interrupting the
        /// statement in progress. Task.Wait wraps failures in AggregateException, so the catch
        /// inspects InnerException. An interrupt or OperationCanceledException counts as the user
        /// giving up: the old file is detached, the connection closed, a collection run and the
        /// user's folder deleted, and the method returns normally. Any other error is published,
        /// logged and rethrown.
        /// </summary>
        private void MigrationUserDB(long userID, CancellationToken token, Action planAction, Action groupAction, Action wordAction, Action advertAction, Action zenmeNiaAction)
        {
            AspectF.Define.HowLong(CommonHelper.Logger, "开始迁移物料数据...", "完成迁移物料数据耗时{0}毫秒!").Do(() =>
            {
                try
                {
                    _Conn = DBConnectionHander.Instance.CreateConnection(DBRepositoryType.MaterialData, userID) as CustomDBConnection;
                    if (_Conn == null) return;

                    if (Conn.State == ConnectionState.Closed) Conn.Open();


                    // Written by the worker after a successful run and read by the watcher loop;
                    // once set, the watcher exits within about a second and canceller.Wait
                    // returns.
                    var done = false;
                    var canceller = Task.Run(() =>
                    {
                        while (!done)
                        {
                            Thread.Sleep(1000);
                            if (token.IsCancellationRequested)
                            {
                                Conn.Cancel();
                                return;
                            }
                        }
                    });
                    Task.Run(() =>
                    {
                        // Order matters. MigrationAdPlan attaches the old database as "old", the
                        // middle steps read from old.*, and MigrationAdZenmeNia detaches it. All of
                        // them must use this same open connection.
                        MigrationAdPlan(userID, token, planAction);
                        MigrationAdGroup(userID, token, groupAction);
                        MigrationAdSearchKeywords(userID, token, wordAction);
                        MigrationAdAdvert(userID, token, advertAction);
                        MigrationPicture(userID, token);
                        MigrationAdZenmeNia(userID, token, zenmeNiaAction);
                        // Each step returns early once cancellation is requested, so without this
                        // throw a cancellation between steps would still save the new version
                        // below.
                        token.ThrowIfCancellationRequested();
                        // The version and progress marker are written only after every table step
                        // has returned and no cancellation was requested.
                        SettingModel.Current.DBVersion = "2.0.9";
                        SettingModel.Current.DBUpgradeProgress = DBUpgradeProgress.Ad;
                        SettingModel.Current.UpdateDBVersion();
                        done = true;
                    }).Wait();
                    canceller.Wait();
                    return;
                }
                catch (Exception ex)
                {
                    // Cancellation shows up either as SQLite's Interrupt result code, from
                    // Conn.Cancel, or as the OperationCanceledException thrown by
                    // ThrowIfCancellationRequested.
                    var sqliteException = ex.InnerException as SQLiteException;
                    if ((sqliteException != null && sqliteException.ResultCode == SQLiteErrorCode.Interrupt) || ex.InnerException is OperationCanceledException)
                    {
                        // Cancellation may come before MigrationAdPlan attached "old" or after
                        // MigrationAdZenmeNia detached it, so a SQLiteException from DETACH is
                        // only logged.
                        try { DetachDB(); }
                        catch (SQLiteException detachEx) { CommonHelper.Logger.LogException(detachEx); }
                        if (Conn.State != ConnectionState.Closed) Conn.Close();
                        GC.Collect();
                        DeleteAdDB(userID);
                        CommonHelper.Logger.Error($"用户放弃同步=>迁移用户：{userID}物料库数据失败");
                        return;
                    }
                    Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.Exception, 1, ex));
                    CommonHelper.Logger.Error($"迁移用户：{userID}物料库数据失败");
                    CommonHelper.Logger.LogException(ex);
                    throw;
                }
                finally
                {
                    // Closes but does not dispose the connection, unlike CheckTables.
                    if (Conn.State != ConnectionState.Closed) Conn.Close();
                }
            });
        }

        private void MigrationAdPlan(long userID, CancellationToken token, Action callback)
        {
            // Returns without inserting or calling back when cancellation is already requested;
            // the same check opens every step below.
            if (token.IsCancellationRequested) return;
            string path = GetOldDBPath();

            string columnNames = "ID,AdPlanID,AdUserID,Title,TitleBackup,ExpAmt,ExpAmtBackup,Schedule,ScheduleBackup,StartDate,StartDateBackup,EndDate,EndDateBackup,Region,RegionBackup,Device,DeviceBackup,IsSearchLocation,IsSearchLocationBackup,Negativewords,NegativewordsBackup,ExactNegativewords,ExactNegativewordsBackup,MPercent,MPercentBackup,Status,StatusBackup,DisplayStatus,LocalStatus,IsError,Errors,LocalUpdateTime";

            // Attaches the old file as "old" for this connection; the later steps read old.* and
            // MigrationAdZenmeNia detaches it. userID is a long, so it is written into the SQL as
            // plain digits, and only that user's rows are copied.
            string sql = $"ATTACH DATABASE @oldPath as old;INSERT INTO AdPlan ({columnNames}) Select {columnNames} From old.AdPlan Where AdUserID={userID}";

            using (IDbCommand cmd = Conn.CreateCommand())
            {
                cmd.CommandText = sql;
                var parameter = cmd.CreateParameter();
                parameter.ParameterName = "@oldPath";
                parameter.Value = path;
                cmd.Parameters.Add(parameter);
                cmd.ExecuteNonQuery();
            }
            // Callbacks run on the worker task's thread after the insert completes, not on the
            // caller's thread.
            callback();
        }

        private void MigrationAdGroup(long userID, CancellationToken token, Action callback)
        {
            if (token.IsCancellationRequested) return;
            string columnNames = "ID,AdPlanLocalID,AdPlanID,AdGroupID,AdUserID,Title,TitleBackup,Price,PriceBackup,Negativewords,NegativewordsBackup,ExactNegativewords,ExactNegativewordsBackup,Picture,PictureBackup,PictureStatus,Status,PicAmount,PicAmountBackup,PicStatusCode,PicStatusCodeBackup,StatusBackup,DisplayStatus,LocalStatus,IsError,Errors,LocalUpdateTime";

            string sql = $"INSERT INTO AdGroup ({columnNames}) Select {columnNames} From old.AdGroup Where AdUserID={userID}";

            using (IDbCommand cmd = Conn.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
            callback();
        }

        private void MigrationAdSearchKeywords(long userID, CancellationToken token, Action callback)
        {
            if (token.IsCancellationRequested) return;
            // Wrapped in its own timing log, so this one step's duration is reported separately
            // from the whole migration.
            AspectF.Define.HowLong(CommonHelper.Logger, "开始迁移关键词数据...", "完成迁移关键词数据耗时{0}毫秒!").Do(() =>
            {
                string columnNames = "ID,AdPlanLocalID,AdGroupLocalID,AdPlanID,AdGroupID,AdSearchKeywordsID,AdUserID,Keyword,KeywordBackup,KeywordByteLength,MatchType,MatchTypeBackup,Price,PriceBackup,Url,UrlBackup,MUrl,MUrlBackup,Score,MScore,MinPrice,LeftPrice,Left3Price,Status,StatusBackup,DisplayStatus,RejectCause,MDisplayStatus,MRejectCause,LocalStatus,IsWildcard,WildcardCause,IsError,Errors,LocalUpdateTime";

                string sql = $"INSERT INTO AdSearchKeywords ({columnNames}) Select {columnNames} From old.AdSearchKeywords Where AdUserID={userID}";

                using (IDbCommand cmd = Conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
                callback();
            });
        }

        private void MigrationAdAdvert(long userID, CancellationToken token, Action callback)
        {
            if (token.IsCancellationRequested) return;
            string columnNames = "ID,AdPlanLocalID,AdGroupLocalID,AdPlanID,AdGroupID,AdAdvertID,AdUserID,Caption,CaptionBackup,Description1,Description1Backup,Description2,Description2Backup,TargetUrl,TargetUrlBackup,DisplayUrl,DisplayUrlBackup,MTargetUrl,MTargetUrlBackup,MDisplayUrl,MDisplayUrlBackup,Repeat,RepeatBackup,Status,StatusBackup,DisplayStatus,RejectCause,MDisplayStatus,MRejectCause,LocalStatus,Attribute,AttributeBackup,IsError,Errors,LocalUpdateTime";

            string sql = $"INSERT INTO AdAdvert ({columnNames}) Select {columnNames} From old.AdAdvert Where AdUserID={userID}";

            using (IDbCommand cmd = Conn.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
            callback();
        }

        /// <summary>
        /// Takes no callback, so no progress action fires for pictures.
        /// </summary>
        private void MigrationPicture(long userID, CancellationToken token)
        {
            if (token.IsCancellationRequested) return;
            string columnNames = "ID,AdUserID,Url,Tags,Md5Key";

            string sql = $"INSERT INTO Picture ({columnNames}) Select {columnNames} From old.Picture Where AdUserID={userID};";

            using (IDbCommand cmd = Conn.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        private void MigrationAdZenmeNia(long userID, CancellationToken token, Action callback)
        {
            if (token.IsCancellationRequested) return;
            string columnNames = "ID,AdPlanLocalID,AdGroupLocalID,AdPlanID,AdGroupID,AdZenmeNiaID,AdUserID,Title,TitleBackup,AdType,Device,Data,DataBackup,Status,StatusBackup,DisplayStatus,RejectCause,LocalStatus,IsError,Errors,LocalUpdateTime";

            // DETACH runs in the same command as the final insert, so "old" stays attached until
            // this last step; the catch in MigrationUserDB detaches it only on the cancellation
            // path.
            string sql = $"INSERT INTO AdZenmeNia ({columnNames}) Select {columnNames} From old.AdZenmeNia Where AdUserID={userID};DETACH DATABASE old;";

            using (IDbCommand cmd = Conn.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
            callback();
        }

        private void DetachDB()
        {
            // Called only on the cancellation path; throws SQLiteException when "old" is not
            // attached.
            string sql = String.Format($"DETACH DATABASE old;");

            using (IDbCommand cmd = Conn.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 表名
        /// </summary>
        private class TableNames
        {
            /// <summary>
            /// Holds, as constants, table names that TableCache lists as string literals.
            /// </summary>
            public const string AdUser = "AdUser";
            public const string AdPlan = "AdPlan";
            public const string AdGroup = "AdGroup";
            public const string AdAdvert = "AdAdvert";
            public const string AdSearchKeywords = "AdSearchKeywords";
            public const string BookReport = "BookReport";
            public const string Setting = "Setting";
            public const string Area = "Area";
        }
    }
}

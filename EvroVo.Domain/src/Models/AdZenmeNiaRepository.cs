/*
 * Stores and queries AdZenmeNia rows in a local SQLite database, using Dapper for most reads and
 * raw SQLiteCommand objects for writes, and tracks each row's local edit state against a saved
 * copy of its Title, Data and Status. Rows loaded from the server go in through
 * GetBulkInsertByOnline with those three values mirrored into the backup columns. Rows created
 * locally go in through GetBulkInsertBylocal and are marked New. UpdateBackup copies the live
 * values into the backups and resets LocalStatus to 0, and Restore copies the backups back and
 * deletes New rows. Read methods join AdPlan and AdGroup to add plan and group titles, and long ID
 * lists are queried in batches.
 */
using Dapper;
using NewLife;
using EvroVo.Common.Utils;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models.Dto.ZenmeNia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// Repository for the AdZenmeNia table. The connection passed to the constructor is used by
    /// every query, except FindItemsByIds and the multi-task branch of FindItems, which get
    /// connections through other helpers.
    /// </summary>
    public class AdZenmeNiaRepository : RepositoryBase<AdZenmeNia>, IAdZenmeNiaRepository
    {
        public const string TableName = "AdZenmeNia";
        /// <summary>
        /// Command created once and shared by UpdateBackup and Delete, which each overwrite its
        /// CommandText before running it. Dispose releases it.
        /// </summary>
        private SQLiteCommand dbCmd;
        /// <summary>
        /// The `as` cast leaves dbCmd null if the connection does not create a SQLiteCommand.
        /// </summary>
        public AdZenmeNiaRepository(IDbConnection connection) : base(connection)
        {
            dbCmd = connection.CreateCommand() as SQLiteCommand;
        }

        /// <summary>
        /// Reverts every local change for one user. Deleted or modified rows get their live Title,
        /// Data and Status back from the backup columns and lose their error flags, and rows that
        /// were never synced are removed.
        /// </summary>
        public void Restore(long userId)
        {
            // In the SET list, Data, Status and Title take the backup values as they stood before
            // the update, so a row modified twice still returns to its last backed-up state.
            string sql = $@"update {TableName} set IsError=0,Errors=null,LocalStatus=0,Data=DataBackup,Status=StatusBackup,Title=TitleBackup 
                        where AdUserID = @AdUserID and LocalStatus in ({((int)LocalOperateState.Delete).ToString()}, {((int)LocalOperateState.Modify).ToString()})";
            using (var dbCmd = dbConnection.CreateCommand() as SQLiteCommand)
            {
                dbCmd.CommandText = sql;
                // The parameter is added once and stays attached to the command, so the delete
                // statement below reuses the same @AdUserID value.
                dbCmd.Parameters.Add(new SQLiteParameter("@AdUserID", userId));
                dbCmd.ExecuteNonQuery();
                sql = $@"delete from {TableName} where AdUserID=@AdUserID and LocalStatus={((int)LocalOperateState.New).ToString()}";  //新建未同步的创意 需要删除
                // The update runs first and sets LocalStatus to 0 only for Delete and Modify rows,
                // so it cannot change which rows this delete removes.
                dbCmd.CommandText = sql;
                dbCmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Builds a reusable inserter for locally created rows. The caller fills one entity at a
        /// time, and because isReturnID is true each insert also returns the new row ID from
        /// last_insert_rowid().
        /// </summary>
        public IBulkInsert<AdZenmeNia> GetBulkInsertBylocal()
        {
            // LocalStatus and LocalUpdateTime are written into the SQL text once, when the
            // inserter is built, so every row inserted through one inserter gets the same New
            // state and the same timestamp. The backup columns are left unset here.
            string insertSql = string.Format(@"INSERT INTO {0}
                        (AdPlanLocalID, AdGroupLocalID, AdPlanID, AdGroupID, AdUserID, Title, AdType,Device,Data,
                        Status,DisplayStatus,LocalStatus,IsError,Errors,AdZenmeNiaID,LocalUpdateTime)
                        VALUES(@AdPlanLocalID, @AdGroupLocalID, @AdPlanID, @AdGroupID, @AdUserID, @Title, @AdType, @Device, @Data, 
                        @Status,@DisplayStatus,{1},@IsError,@Errors,@AdZenmeNiaID,'{2}');SELECT last_insert_rowid();",
                                                TableName, ((int)LocalOperateState.New).ToString(), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            // Parameters are positional: the builder below sets them by index, so this Add order
            // must match the index order in the lambda.
            var cmd = dbConnection.CreateCommand() as SQLiteCommand;
            cmd.CommandText = insertSql;
            cmd.Parameters.Add(new SQLiteParameter("@AdPlanLocalID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdGroupLocalID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdPlanID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdGroupID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdUserID"));
            cmd.Parameters.Add(new SQLiteParameter("@Title"));
            cmd.Parameters.Add(new SQLiteParameter("@AdType"));
            cmd.Parameters.Add(new SQLiteParameter("@Device"));
            cmd.Parameters.Add(new SQLiteParameter("@Data"));
            cmd.Parameters.Add(new SQLiteParameter("@Status"));
            cmd.Parameters.Add(new SQLiteParameter("@DisplayStatus"));
            cmd.Parameters.Add(new SQLiteParameter("@IsError"));
            cmd.Parameters.Add(new SQLiteParameter("@Errors"));
            cmd.Parameters.Add(new SQLiteParameter("@AdZenmeNiaID"));

            // Fills the parameters for one entity before each execution. Index 11 is IsError,
            // because LocalStatus is a literal in the SQL and has no parameter.
            Action<SQLiteParameterCollection, AdZenmeNia> parameterBuilder = (SQLiteParameterCollection parameters, AdZenmeNia zenmenia) =>
            {
                parameters[0].Value = zenmenia.AdPlanLocalID;
                parameters[1].Value = zenmenia.AdGroupLocalID;
                parameters[2].Value = zenmenia.AdPlanID;
                parameters[3].Value = zenmenia.AdGroupID;
                parameters[4].Value = zenmenia.AdUserID;
                parameters[5].Value = zenmenia.Title;
                parameters[6].Value = zenmenia.AdType;
                parameters[7].Value = zenmenia.Device;
                parameters[8].Value = zenmenia.Data;
                parameters[9].Value = zenmenia.Status;
                parameters[10].Value = zenmenia.DisplayStatus;
                parameters[11].Value = zenmenia.IsError;
                parameters[12].Value = zenmenia.Errors;
                parameters[13].Value = zenmenia.AdZenmeNiaID;
            };
            return DBBulkProcessor<AdZenmeNia>.BuildBulkInserter(cmd, parameterBuilder, isReturnID: true);
        }

        public IBulkInsert<AdZenmeNia> GetBulkInsertByOnline()
        {
            // Each of @Title, @Data and @Status fills two columns, so a freshly loaded row starts
            // with its backup equal to its live value. LocalStatus and IsError start at 0 and
            // Errors at null.
            string insertSql = string.Format(@"INSERT INTO {0}
                        (AdPlanLocalID, AdGroupLocalID, AdPlanID, AdGroupID, AdZenmeNiaID, AdUserID, Title, TitleBackup,AdType,Device,Data,DataBackup,
                        Status,StatusBackup,DisplayStatus,RejectCause,LocalStatus,IsError,Errors,LocalUpdateTime)
                        VALUES(@AdPlanLocalID, @AdGroupLocalID, @AdPlanID, @AdGroupID, @AdZenmeNiaID, @AdUserID, @Title,@Title, @AdType, @Device, @Data, @Data,
                        @Status,@Status,@DisplayStatus,@RejectCause,0,0,null,'{1}');", TableName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            var cmd = dbConnection.CreateCommand() as SQLiteCommand;
            cmd.CommandText = insertSql;
            // Here AdZenmeNiaID comes first, unlike in the local inserter. The indexes in the
            // builder below follow this order, not the column order in the SQL.
            cmd.Parameters.Add(new SQLiteParameter("@AdZenmeNiaID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdPlanLocalID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdGroupLocalID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdPlanID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdGroupID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdUserID"));
            cmd.Parameters.Add(new SQLiteParameter("@Title"));
            cmd.Parameters.Add(new SQLiteParameter("@AdType"));
            cmd.Parameters.Add(new SQLiteParameter("@Device"));
            cmd.Parameters.Add(new SQLiteParameter("@Data"));
            cmd.Parameters.Add(new SQLiteParameter("@Status"));
            cmd.Parameters.Add(new SQLiteParameter("@DisplayStatus"));
            cmd.Parameters.Add(new SQLiteParameter("@RejectCause"));

            Action<SQLiteParameterCollection, AdZenmeNia> parameterBuilder = (SQLiteParameterCollection parameters, AdZenmeNia zenmenia) =>
            {
                parameters[0].Value = zenmenia.AdZenmeNiaID;
                parameters[1].Value = zenmenia.AdPlanLocalID;
                parameters[2].Value = zenmenia.AdGroupLocalID;
                parameters[3].Value = zenmenia.AdPlanID;
                parameters[4].Value = zenmenia.AdGroupID;
                parameters[5].Value = zenmenia.AdUserID;
                parameters[6].Value = zenmenia.Title;
                parameters[7].Value = zenmenia.AdType;
                parameters[8].Value = zenmenia.Device;
                parameters[9].Value = zenmenia.Data;
                parameters[10].Value = zenmenia.Status;
                parameters[11].Value = zenmenia.DisplayStatus;
                parameters[12].Value = zenmenia.RejectCause;
            };
            // No ID is returned because this SQL has no last_insert_rowid() query.
            return DBBulkProcessor<AdZenmeNia>.BuildBulkInserter(cmd, parameterBuilder, isReturnID: false);
        }

        public IBulkUpdate<AdZenmeNia> GetBulkUpdate(IEnumerable<string> updateFilds, IEnumerable<string> whereFields = null)
        {
            var strBuilder = new StringBuilder($"UPDATE {TableName} Set ");
            foreach (string filed in updateFilds)
            {
                strBuilder.Append($" {filed}=@{filed},");
            }
            // Removes the trailing comma left by the loop, so updateFilds must contain at least
            // one name.
            strBuilder.Remove(strBuilder.Length - 1, 1);
            strBuilder.Append(" Where ");
            // With no where fields given, the update matches by the primary key ID.
            if (whereFields == null || whereFields.Count() == 0)
            {
                whereFields = new string[] { "ID" };
            }
            strBuilder.Append(
                string.Join(
                    " and ",
                    whereFields.Select(filed => $" {filed}=@{filed} ")
                    )
            );
            var cmd = dbConnection.CreateCommand() as SQLiteCommand;
            cmd.CommandText = strBuilder.ToString();
            // Maps each field name to its parameter index so the builder can set values by name.
            // Dictionary.Add throws ArgumentException if the same name appears twice, including a
            // name used in both lists.
            var paraIndexMap = new Dictionary<string, int>();
            for (var i = 0; i < updateFilds.Count(); i++)
            {
                cmd.Parameters.Add(new SQLiteParameter($"@{updateFilds.ElementAt(i)}"));
                paraIndexMap.Add(updateFilds.ElementAt(i), i);
            }
            for (var i = 0; i < whereFields.Count(); i++)
            {
                cmd.Parameters.Add(new SQLiteParameter($"@{whereFields.ElementAt(i)}"));
                // Where parameters come after the update parameters, so their index is the current
                // count minus one.
                paraIndexMap.Add(whereFields.ElementAt(i), cmd.Parameters.Count - 1);
            }
            // Copies one property of the entity into its parameter. A name not listed in this
            // switch leaves its parameter value unchanged.
            Action<SQLiteParameterCollection, AdZenmeNia, string> parameterBuilder = (SQLiteParameterCollection Parameters, AdZenmeNia entity, string filed) =>
            {
                switch (filed)
                {
                    case nameof(AdZenmeNia.ID):
                        Parameters[paraIndexMap[filed]].Value = entity.ID;
                        break;
                    case nameof(AdZenmeNia.AdZenmeNiaID):
                        Parameters[paraIndexMap[filed]].Value = entity.AdZenmeNiaID;
                        break;
                    case nameof(AdZenmeNia.AdGroupID):
                        Parameters[paraIndexMap[filed]].Value = entity.AdGroupID;
                        break;
                    case nameof(AdZenmeNia.AdGroupLocalID):
                        Parameters[paraIndexMap[filed]].Value = entity.AdGroupLocalID;
                        break;
                    case nameof(AdZenmeNia.AdPlanID):
                        Parameters[paraIndexMap[filed]].Value = entity.AdPlanID;
                        break;
                    case nameof(AdZenmeNia.AdPlanLocalID):
                        Parameters[paraIndexMap[filed]].Value = entity.AdPlanLocalID;
                        break;
                    case nameof(AdZenmeNia.AdUserID):
                        Parameters[paraIndexMap[filed]].Value = entity.AdUserID;
                        break;
                    case nameof(AdZenmeNia.Title):
                        Parameters[paraIndexMap[filed]].Value = entity.Title;
                        break;
                    case nameof(AdZenmeNia.TitleBackup):
                        Parameters[paraIndexMap[filed]].Value = entity.TitleBackup;
                        break;
                    case nameof(AdZenmeNia.AdType):
                        Parameters[paraIndexMap[filed]].Value = entity.AdType;
                        break;
                    case nameof(AdZenmeNia.Device):
                        Parameters[paraIndexMap[filed]].Value = entity.Device;
                        break;
                    case nameof(AdZenmeNia.Data):
                        Parameters[paraIndexMap[filed]].Value = entity.Data;
                        break;
                    case nameof(AdZenmeNia.DataBackup):
                        Parameters[paraIndexMap[filed]].Value = entity.DataBackup;
                        break;
                    case nameof(AdZenmeNia.Status):
                        Parameters[paraIndexMap[filed]].Value = entity.Status;
                        break;
                    case nameof(AdZenmeNia.StatusBackup):
                        Parameters[paraIndexMap[filed]].Value = entity.StatusBackup;
                        break;
                    case nameof(AdZenmeNia.DisplayStatus):
                        Parameters[paraIndexMap[filed]].Value = entity.DisplayStatus;
                        break;
                    case nameof(AdZenmeNia.LocalStatus):
                        Parameters[paraIndexMap[filed]].Value = entity.LocalStatus;
                        break;
                    case nameof(AdZenmeNia.IsError):
                        Parameters[paraIndexMap[filed]].Value = entity.IsError;
                        break;
                    case nameof(AdZenmeNia.Errors):
                        Parameters[paraIndexMap[filed]].Value = entity.Errors;
                        break;
                    case nameof(AdZenmeNia.LocalUpdateTime):
                        Parameters[paraIndexMap[filed]].Value = entity.LocalUpdateTime;
                        break;
                    case nameof(AdZenmeNia.RejectCause):
                        Parameters[paraIndexMap[filed]].Value = entity.RejectCause;
                        break;
                }
            };

            return DBBulkProcessor<AdZenmeNia>.BuildBulkUpdater(cmd, parameterBuilder, updateFilds, whereFields);

        }

        /// <summary>
        /// Updates Status and LocalUpdateTime by ID, and LocalStatus too, but only when it is
        /// non-null. The entity's LocalUpdateTime is set to now before Dapper binds the entity's
        /// properties to the parameters.
        /// </summary>
        public int UpdateStatus(AdZenmeNia entity)
        {
            entity.LocalUpdateTime = DateTime.Now;
            var strBuilder = new StringBuilder();
            if (entity.LocalStatus != null)
            {
                strBuilder.Append($"{nameof(entity.LocalStatus)}=@{nameof(entity.LocalStatus)},");
            }
            strBuilder.Append($"{nameof(entity.Status)}=@{nameof(entity.Status)}," +
                        $"{nameof(entity.LocalUpdateTime)}=@{nameof(entity.LocalUpdateTime)}");
            var forSql = strBuilder.ToString();
            var sql = $"UPDATE {TableName} SET {forSql} Where ID=@ID";
            // Returns the number of affected rows, which is 0 if no row has that ID.
            return dbConnection.Execute(sql, entity);
        }

        /// <summary>
        /// Writes the server plan and group IDs onto every row whose AdGroupLocalID equals
        /// entity.ID. The ID in the model is the local group ID, not the row ID.
        /// </summary>
        public int BatchUpdateAdGroupID(SimpleGroupModel entity)
        {
            var paras = new
            {
                ID = entity.ID,
                AdGroupID = entity.AdGroupID,
                AdPlanID = entity.AdPlanID,
                LocalUpdateTime = DateTime.Now
            };
            var strBuilder = new StringBuilder();
            strBuilder.Append($"AdPlanID=@AdPlanID,AdGroupID=@AdGroupID," +
                        $"LocalUpdateTime=@LocalUpdateTime");
            var forSql = strBuilder.ToString();
            var sql = $"UPDATE {TableName} SET {forSql} Where AdGroupLocalID=@ID";
            return dbConnection.Execute(sql, paras);
        }

        /// <summary>
        /// Marks one row as synced. The current Title, Data and Status are copied into the backup
        /// columns, the server ID, DisplayStatus and RejectCause are stored, and LocalStatus is
        /// reset to 0.
        /// </summary>
        public int UpdateBackup(SimpleZenmeNiaModel entity)
        {
            // The backup assignments read the row's values as they were before this UPDATE, so
            // they keep the current live values even when other columns change in the same
            // statement.
            var strBuilder = new StringBuilder($"TitleBackup=Title,DataBackup=Data,StatusBackup=Status," +
                            $"AdZenmeNiaID=@AdZenmeNiaID," +
                            $"LocalStatus=@LocalStatus,LocalUpdateTime=@LocalUpdateTime,DisplayStatus=@DisplayStatus,RejectCause=@RejectCause");
            var sql = $"UPDATE {TableName} SET {strBuilder.ToString()} Where ID=@ID";
            // Uses the shared command from the constructor rather than a new one.
            dbCmd.CommandText = sql;
            dbCmd.Parameters.AddWithValue("@AdZenmeNiaID", entity.AdZenmeNiaID);
            dbCmd.Parameters.AddWithValue("@LocalStatus", 0);
            dbCmd.Parameters.AddWithValue("@LocalUpdateTime", DateTime.Now);
            dbCmd.Parameters.AddWithValue("@DisplayStatus", entity.DisplayStatus);
            dbCmd.Parameters.AddWithValue("@RejectCause", entity.RejectCause);
            dbCmd.Parameters.AddWithValue("@ID", entity.ID);
            return dbCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Deletes one row by primary key with the shared command and returns the affected row
        /// count.
        /// </summary>
        public int Delete(long id)
        {
            string sql = $"DELETE FROM {TableName} WHERE ID=@ID";
            dbCmd.CommandText = sql;
            dbCmd.Parameters.AddWithValue("@ID", id);
            return dbCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Adds or removes the fixed duplicate-style error on the other row that FindExist matches
        /// for this model. It returns that other row after writing it, or null when there is no
        /// such row or nothing needs to change.
        /// </summary>
        public ZenmeNiaModel UpdateExist(ZenmeNiaModel model, bool isAddError = false)
        {
            var exist = FindExist(model);
            if (exist == null)
            {
                return null;
            }
            // The same text is used to detect, append and remove the error, so any change to it
            // must apply to all three.
            var errorInfo = "同一推广组下不能出现两条同类型同设备高级样式";
            if (isAddError)
            {
                // Adding is skipped when the row is already flagged and its Errors already contain
                // the message, so repeated calls do not pile up copies.
                if (exist.IsError != null && exist.IsError.Value && !string.IsNullOrWhiteSpace(exist.Errors) && exist.Errors.Contains(errorInfo))
                {
                    return null;
                }
                // Appends after a CRLF when other errors exist. For example, "A" becomes "A\r\n"
                // followed by the message.
                exist.Errors = !string.IsNullOrWhiteSpace(exist.Errors) ? (exist.Errors + "\r\n" + errorInfo) : errorInfo;
            }
            else
            {
                if (exist.IsError != null && exist.IsError.Value && !string.IsNullOrWhiteSpace(exist.Errors) && exist.Errors.Contains(errorInfo))
                {
                    // The two CRLF-joined forms are removed first so no empty line is left behind.
                    // For example, "A\r\n" plus the message becomes "A", and the message alone
                    // becomes "".
                    exist.Errors = exist.Errors.Replace($"\r\n{errorInfo}", "").Replace($"{errorInfo}\r\n", "").Replace(errorInfo, "");
                }
                else
                {
                    return null;
                }
            }
            // IsError is recomputed from what is left: "A" keeps it true, and an empty string
            // makes it false.
            exist.IsError = !string.IsNullOrWhiteSpace(exist.Errors);
            exist.LocalUpdateTime = DateTime.Now;
            var sql = $"UPDATE {TableName} SET IsError=@IsError,Errors=@Errors,LocalUpdateTime=@LocalUpdateTime Where ID=@ID";
            dbConnection.Execute(sql, exist);
            return exist;
        }


        /// <summary>
        /// Reports whether all rows with the given IDs share one Status and one DisplayStatus. It
        /// runs on a worker thread and reads the IDs in chunks of 1000.
        /// </summary>
        public async Task<ZenmeNiaCommonModel> QueryCommonStatus(IEnumerable<long> ids, CancellationToken cancelToken)
        {
            return await Task.Run(() =>
            {
                // Both Has flags start true. If no row is read, they stay true while the common
                // values stay null.
                var commonModel = new ZenmeNiaCommonModel() { HasCommonState = true, HasCommonDisplayStatus = true };
                if (!cancelToken.IsCancellationRequested)
                {
                    using (var cmd = dbConnection.CreateCommand() as SQLiteCommand)
                    {
                        bool isFirst = true;
                        // ids.Count() is evaluated again on every pass, and each pass reads one
                        // 1000-ID slice.
                        for (var i = 0; i < ids.Count(); i += 1000)
                        {
                            var idPiece = ids.Skip(i).Take(1000);
                            if (cancelToken.IsCancellationRequested)
                            {
                                break;
                            }
                            DBHelper.DoIgnoreInterrupt(() =>
                            {
                                // The IDs are numbers joined straight into the IN list, and the
                                // same command is reused for each chunk.
                                cmd.CommandText = $"select Status,DisplayStatus From AdZenmeNia  Where id in ({string.Join(",", idPiece)})";
                                using (var reader = cmd.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        // The first row read sets the values to compare against.
                                        // For Status values 1, 1, 2, the third row sets
                                        // CommonState to null and HasCommonState to false.
                                        if (isFirst)
                                        {
                                            isFirst = false;
                                            commonModel.CommonState = (EnableState?)reader.SafeGetInt(0);
                                            commonModel.CommonDisplayStatus = (ZenmeniaDisplayStatus?)reader.SafeGetInt(1);
                                        }
                                        else
                                        {
                                            if (commonModel.CommonState != (EnableState?)reader.SafeGetInt(0))
                                            {
                                                commonModel.CommonState = null;
                                                commonModel.HasCommonState = false;
                                            }
                                            if (commonModel.CommonDisplayStatus != (ZenmeniaDisplayStatus?)reader.SafeGetInt(1))
                                            {
                                                commonModel.CommonDisplayStatus = null;
                                                commonModel.HasCommonDisplayStatus = false;
                                            }
                                        }

                                    }
                                }
                            });
                            // Once both values are known to differ, no later chunk can change the
                            // result, so reading stops.
                            if (!commonModel.HasCommonState && !commonModel.HasCommonDisplayStatus)
                                break;
                        }
                    }
                }
                // Set after the loop, so a cancelled run returns whatever flags it had reached,
                // marked as cancelled.
                commonModel.IsCancelled = cancelToken.IsCancellationRequested;
                return commonModel;

            }); 
        }
        /// <summary>
        /// Loads one row with its plan title, plan device and group title. The inner joins mean
        /// that a row whose group or plan row is missing yields default(T).
        /// </summary>
        public T FindByID<T>(long id)
        {
            var fileds = new[] { "p.Title as AdPlanTitle", "p.Device as AdPlanDevice", "g.Title as AdGroupTitle", "f.*" };
            var sql = $@"Select {string.Join(",", fileds)} From AdPlan AS p 
                                        Inner JOIN AdGroup AS g ON g.AdPlanLocalID = p.ID
                                        Inner JOIN AdZenmeNia AS f ON f.AdGroupLocalID = g.ID
                                        where f.ID={id}
                                        ORDER BY f.ID DESC";
            return this.dbConnection.QueryFirstOrDefault<T>(sql);
        }

        /// <summary>
        /// Returns an anonymous object holding three lists that share the same row order: row IDs,
        /// local group IDs and local plan IDs. One of adGroupId, adPlanId or adUserID must be
        /// given, in that order of priority, for the WHERE clause to have a first condition.
        /// </summary>
        public object FindAllID(long? adUserID = null, long? adPlanId = null, long? adGroupId = null, IEnumerable<string> tables = null, Tuple<string, ListSortDirection> order = null, IEnumerable<string> filters = null)
        {
            var sql = new StringBuilder($"select AdZenmeNia.ID ,AdZenmeNia.AdGroupLocalID,AdZenmeNia.AdPlanLocalID from AdZenmeNia ");

            // The HashSet joins each table at most once, even when it is both listed in tables and
            // used by the sort column.
            var instance = new HashSet<string>();
            if (tables != null)
            {
                instance.UnionWith(tables);
            }
            // A sort column like "AdPlan.Title" adds "ADPLAN". The prefix is upper-cased, but
            // names passed in tables are compared as given, so they must already be upper case to
            // cause a join.
            if (order != null && order.Item1.IndexOf('.') > 0)
            {
                instance.Add(order.Item1.Substring(0, order.Item1.IndexOf('.')).ToUpper());
            }
            foreach (var table in instance)
            {
                if (table == "ADPLAN")
                {
                    sql.Append($" left join AdPlan on AdPlan.[ID]=AdZenmeNia.[AdPlanLocalID] ");
                }
                if (table == "ADGROUP")
                {
                    sql.Append($" left join AdGroup on AdGroup.[ID]=AdZenmeNia.[AdGroupLocalID] ");
                }
            }
            // The filters are raw SQL fragments, each joined to the scope condition with "and".
            sql.Append("where");
            if (adGroupId != null)
            {
                sql.AppendFormat($" AdZenmeNia.AdGroupLocalID ={adGroupId.Value} ");
            }
            else if (adPlanId != null)
            {
                sql.AppendFormat($" AdZenmeNia.AdPlanLocalID ={adPlanId.Value} ");
            }
            else if (adUserID != null)
            {
                sql.AppendFormat($" AdZenmeNia.AdUserID ={adUserID.Value} ");
            }

            if (filters != null)
            {
                if (filters.Count(a => !string.IsNullOrWhiteSpace(a)) > 0)
                {
                    sql.Append(" and ");
                    sql.Append(string.Join(" and ", filters.Where(a => !string.IsNullOrWhiteSpace(a))));
                }
            }
            if (order != null)
            {
                // For example, order ("AdPlan.Title", Ascending) appends " order by AdPlan.Title
                // asc ".
                sql.AppendFormat($" order by {order.Item1} {(order.Item2 == ListSortDirection.Ascending ? "asc" : "desc")} ");
            }
            var idLst = new List<long>();
            var groupLocalIDLst = new List<long>();
            var planLocalIDLst = new List<long>();
            // GetInt64 is called on all three columns, so this assumes none of them is NULL in the
            // result.
            DBHelper.DoIgnoreInterrupt(() =>
            {
                using (var cmd = dbConnection.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = sql.ToString();
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            idLst.Add(reader.GetInt64(0));
                            groupLocalIDLst.Add(reader.GetInt64(1));
                            planLocalIDLst.Add(reader.GetInt64(2));
                        }
                        idLst.TrimExcess();
                        groupLocalIDLst.TrimExcess();
                        planLocalIDLst.TrimExcess();
                    }
                }
            }, () =>
            {
                // This second delegate empties all three lists, so whenever DoIgnoreInterrupt runs
                // it the caller gets empty lists rather than a partial read.
                idLst.Clear();
                groupLocalIDLst.Clear();
                planLocalIDLst.Clear();
            });
            return new { IdLst = idLst, GroupLocalIDLst = groupLocalIDLst, PlanLocalIDLst = planLocalIDLst };
        }



        /// <summary>
        /// Loads rows with plan and group titles, scoped to the local group, else the local plan,
        /// else the user, and optionally narrowed by type and device. It returns null if
        /// cancellation was requested before the query starts.
        /// </summary>
        public IEnumerable<T> FindItems<T>(long total, AdModel model, CancellationToken cancellationToken, Action<long> stepCallback = null)
            where T : ZenmeNiaModel
        {
            var fileds = new[] { "p.Title as AdPlanTitle", "p.Device as AdPlanDevice", "g.Title as AdGroupTitle", "f.*" };
            var conditons = new List<string>();
            if (model.AdGroupLocalID != 0)
            {
                conditons.Add("g.ID=" + model.AdGroupLocalID.ToString());
            }
            else if (model.AdPlanLocalID != 0)
            {
                conditons.Add("p.ID=" + model.AdPlanLocalID.ToString());
            }
            else
            {
                conditons.Add("f.AdUserID=" + model.AdUserID.ToString());
            }
            if (model.ZenmeNiaType != ZenmeNiaType.All)
            {
                conditons.Add("f.AdType=" + ((int)model.ZenmeNiaType).ToString());
            }
            if (model.ZenmeNiaDevice != null)
            {
                conditons.Add("f.Device=" + ((int)model.ZenmeNiaDevice.Value).ToString());
            }
            var sqlTemplate = $@"Select {string.Join(",", fileds)} From AdPlan AS p 
                                        Inner JOIN AdGroup AS g ON g.AdPlanLocalID = p.ID
                                        Inner JOIN AdZenmeNia AS f ON f.AdGroupLocalID = g.ID
                                        where {string.Join(" And ", conditons)}
                                        ORDER BY f.ID DESC";

            if (cancellationToken.IsCancellationRequested)
            {
                return null;
            }
            // Above 20000 expected rows, the query is handed to DBHelper.QueryByMultiTask, which
            // takes the user ID, the SQL and the total. At or below that, it runs on this
            // connection and reports progress through stepCallback.
            if (total > 20000)
            {
                return DBHelper.QueryByMultiTask<T>(DBRepositoryType.MaterialData, model.AdUserID, sqlTemplate, total, cancellationToken, stepCallback);
            }
            return DBHelper.SafeQueryIgnoreInterrupt<T>(() => dbConnection.QueryWithProgress<T>(
                                new CommandDefinition(sqlTemplate,
                                                     transaction:null,
                                                     commandTimeout:null,
                                                     commandType:null,
                                                     flags: CommandFlags.None,
                                                     cancellationToken: cancellationToken), stepCallback));
        }

        /// <summary>
        /// Loads rows for a list of local group IDs in batches, skipping rows whose LocalStatus is
        /// -1.
        /// </summary>
        public List<ZenmeNiaModel> FindItems(List<long> groupIDs)
        {
            var fileds = new[] { "p.Title as AdPlanTitle", "p.Device as AdPlanDevice", "g.Title as AdGroupTitle", "f.*" };
            // The interpolation leaves a literal "{0}" in the template, which string.Format fills
            // with each batch's comma-joined IDs.
            var sqlTemplate = $@"Select {string.Join(",", fileds)} From AdPlan AS p 
                                        Inner JOIN AdGroup AS g ON g.AdPlanLocalID = p.ID
                                        Inner JOIN AdZenmeNia AS f ON f.AdGroupLocalID = g.ID
                                        where f.LocalStatus!=-1 and g.ID in ({"{0}"})
                                        ORDER BY f.ID DESC";

            var resultLsts = new List<ZenmeNiaModel>();
            // Results are appended batch by batch, so ID DESC order holds within each batch but
            // not across the whole list.
            CommonHelper.BatchProcess(groupIDs,
                (ids) => resultLsts.AddRange(dbConnection.Query<ZenmeNiaModel>(string.Format(sqlTemplate, string.Join(",", ids)))));

            return resultLsts;
        }

        /// <summary>
        /// Counts rows in the same scope as FindItems. Only the scope and AdType narrow the count.
        /// </summary>
        public long FindCount(AdModel model)
        {
            var count = 0L;
            var conditons = new List<string>();
            if (model.AdGroupLocalID != 0)
            {
                conditons.Add("AdGroupLocalID=" + model.AdGroupLocalID.ToString());
            }
            else if (model.AdPlanLocalID != 0)
            {
                conditons.Add("AdPlanLocalID=" + model.AdPlanLocalID.ToString());
            }
            else
            {
                conditons.Add("AdUserID=" + model.AdUserID.ToString());
            }
            if (model.ZenmeNiaType != ZenmeNiaType.All)
            {
                conditons.Add("AdType=" + ((int)model.ZenmeNiaType).ToString());
            }
            var sql = $@"Select Count(ID) From {TableName} where {string.Join(" And ", conditons)}";

            // The count is reset to 0 whenever DoIgnoreInterrupt runs the second delegate.
            DBHelper.DoIgnoreInterrupt(() => count = dbConnection.QueryFirstOrDefault<long>(sql), () => count = 0);
            return count;
        }

        public IEnumerable<ZenmeNiaModel> FindItemsByIds(IEnumerable<long> ids)
        {
            return FindItemsByIds(ids, false);
        }
        /// <summary>
        /// Loads rows by ID with their group and plan titles. With isKeepIdOrderByInput false the
        /// result is in descending ID order, and with it true the result follows the order of the
        /// input.
        /// </summary>
        public IEnumerable<ZenmeNiaModel> FindItemsByIds(IEnumerable<long> ids, bool isKeepIdOrderByInput = false)
        {
            if (!isKeepIdOrderByInput)
            {
                // The IDs are sorted descending so the batches are formed in descending order.
                // Each batch's SQL also sorts descending, so appending the batches in order gives
                // a fully descending result.
                ids = ids.OrderByDescending(k => k);
            }
            var sqlTemplat =
                            @"select 	AdZenmeNia.ID,AdZenmeNia.AdZenmeNiaID,AdZenmeNia.AdPlanLocalID ,AdZenmeNia.AdGroupLocalID ,AdZenmeNia.AdPlanID ,AdZenmeNia.AdGroupID ,AdZenmeNia.AdUserID ,
                                    AdGroup.Title as AdGroupTitle,AdPlan.Title as AdPlanTitle ,
                                    AdZenmeNia.Title,AdZenmeNia.TitleBackup,AdZenmeNia.AdType,AdZenmeNia.Device,
                                    AdZenmeNia.Data, AdZenmeNia.DataBackup,AdZenmeNia.Status,AdZenmeNia.StatusBackup ,AdZenmeNia.DisplayStatus ,AdZenmeNia.LocalStatus ,AdZenmeNia.IsError ,AdZenmeNia.Errors ,
                                    AdZenmeNia.LocalUpdateTime,AdZenmeNia.RejectCause
                                from AdZenmeNia 
                                left join  AdGroup  on AdZenmeNia.AdGroupLocalID = AdGroup.ID
                                left join AdPlan on AdZenmeNia.AdPlanLocalID = AdPlan.ID                                
                                where AdZenmeNia.ID in ({0}) {1}";
            var taskPool = new List<Task<IEnumerable<ZenmeNiaModel>>>();
            // Each batch gets its own task, and each task opens its own connection, so batches can
            // run in parallel without sharing dbConnection.
            CommonHelper.BatchProcess(ids, (splitList) =>
            {
                string sql = string.Format(sqlTemplat, splitList.Join(), isKeepIdOrderByInput ? string.Empty :
                                            "order by AdZenmeNia.ID desc");
                var task = Task.Factory.StartNew(() =>
                {
                    // The new connection targets the same database as this repository, found
                    // through the DbID of its CustomDBConnection.
                    var conn = DBConnectionHander.Instance.CreateConnection(DBRepositoryType.MaterialData, (dbConnection as CustomDBConnection).DbID);
                    var res = conn.Query<ZenmeNiaModel>(sql);
                    conn.Close();
                    return res;
                });
                taskPool.Add(task);
            });
            List<ZenmeNiaModel> adZenmeNiaLst;
            // WaitAll throws an AggregateException if any batch query faults, so a failure in one
            // batch fails the whole call.
            Task.WaitAll(taskPool.ToArray());
            adZenmeNiaLst = new List<ZenmeNiaModel>();
            foreach (var task in taskPool)
            {
                if (task.IsCompleted)
                {
                    adZenmeNiaLst.AddRange(task.Result);
                }
            }
            // Rebuilds the list in input order. IDs with no row are skipped, and an ID given twice
            // appears twice.
            if (isKeepIdOrderByInput)
            {
                var orderByIDLst = new List<ZenmeNiaModel>();
                foreach (var id in ids)
                {
                    foreach (var model in adZenmeNiaLst)
                    {
                        if (model.ID == id)
                        {
                            orderByIDLst.Add(model);
                            break;
                        }
                    }
                }
                adZenmeNiaLst = orderByIDLst;
            }
            return adZenmeNiaLst;
        }

        /// <summary>
        /// Finds the rows under the given plans, else groups, else row IDs (the first non-empty
        /// list wins) whose LocalStatus is Delete, New or Modify. It returns null when all three
        /// lists are null or empty.
        /// </summary>
        public List<SimpleModel> FindUpdateItems(long adUserID, IList<long> adPlanLocalIDs, IList<long> adGroupLocalIDs, IList<long> zenmeNiaIDs)
        {
            if (adPlanLocalIDs == null || adPlanLocalIDs.Count == 0)
            {
                if (adGroupLocalIDs == null || adGroupLocalIDs.Count == 0)
                {
                    if (zenmeNiaIDs == null || zenmeNiaIDs.Count == 0)
                    {
                        return null;
                    }
                }
            }
            var result = new List<SimpleModel>();
            // The doubled braces leave "{0}" in the template, and it is filled in two steps, as
            // traced below.
            var sqlTemplat = $"Select ID,LocalStatus,IsError From {TableName} Where {{0}} Order By AdGroupLocalID Asc";
            if (adPlanLocalIDs != null && adPlanLocalIDs.Count() > 0)
            {
                // The first Format puts the condition "AdPlanLocalID in ({0}) And LocalStatus
                // in(...)" into the template. Inserted text is not parsed again, so its "{0}"
                // survives to take each batch's IDs.
                var sql = string.Format(sqlTemplat, $"AdPlanLocalID in ({{0}}) And {string.Format("LocalStatus in({0})", string.Join(",",
                    (int)LocalOperateState.Delete, (int)LocalOperateState.New, (int)LocalOperateState.Modify))}");
                CommonHelper.BatchProcess(adPlanLocalIDs,
                    (splitList) => result.AddRange(dbConnection.Query<SimpleModel>(string.Format(sql, string.Join(",", splitList)))));
                return result;
            }
            else if (adGroupLocalIDs != null && adGroupLocalIDs.Count() > 0)
            {
                var sql = string.Format(sqlTemplat, $"AdGroupLocalID in ({{0}}) And {string.Format("LocalStatus in({0})", string.Join(",",
                    (int)LocalOperateState.Delete, (int)LocalOperateState.New, (int)LocalOperateState.Modify))}");
                CommonHelper.BatchProcess(adGroupLocalIDs,
                    (splitList) => result.AddRange(dbConnection.Query<SimpleModel>(string.Format(sql, string.Join(",", splitList)))));
                return result;
            }
            else if (zenmeNiaIDs != null && zenmeNiaIDs.Count > 0)
            {
                var sql = string.Format(sqlTemplat, $"ID in ({{0}}) And {string.Format("LocalStatus in({0})", string.Join(",",
                        (int)LocalOperateState.Delete, (int)LocalOperateState.New, (int)LocalOperateState.Modify))}");
                CommonHelper.BatchProcess(zenmeNiaIDs,
                    (splitList) => result.AddRange(dbConnection.Query<SimpleModel>(string.Format(sql, string.Join(",", splitList)))));
                return result;
            }
            return null;
        }

        /// <summary>
        /// Loads full rows for the given IDs in one query, without batching.
        /// </summary>
        public List<AdZenmeNia> FindUpdateItems(IList<long> ids)
        {
            var sql = $"Select * From {TableName} Where ID in({string.Join(",", ids)})";
            return this.dbConnection.Query<AdZenmeNia>(sql).ToList();
        }

        /// <summary>
        /// Returns the AdType and Errors of each row, in batches. Dapper returns each row as a
        /// dynamic object boxed as object.
        /// </summary>
        public List<object> FindErrors(IList<long> ids)
        {
            var result = new List<object>();
            var sql = $"Select AdType,Errors From {TableName} Where {"ID in ({0})"}";
            CommonHelper.BatchProcess(ids, (splitList) =>
            {
                result.AddRange(dbConnection.Query<object>(string.Format(sql, string.Join(",", splitList))));
            });
            return result;
        }

        /// <summary>
        /// Finds another row, other than the model's own ID, in the same local group with the same
        /// AdType and Device, ignoring rows whose LocalStatus is -1. Dapper binds all four
        /// parameters from the model's properties.
        /// </summary>
        public ZenmeNiaModel FindExist(ZenmeNiaModel model)
        {
            var sql = $"Select * From {TableName} Where AdGroupLocalID=@AdGroupLocalID And AdType=@AdType And Device=@Device And ID!=@ID And LocalStatus!=-1";
            return this.dbConnection.QueryFirstOrDefault<ZenmeNiaModel>(sql, model);
        }
        /// <summary>
        /// Lists every group of the user's plans, with at most the rows of the given type attached.
        /// The left join keeps groups that have no such row, with their item columns null.
        /// </summary>
        public List<ZenmeNiaModel> FindItemsForImport(long userID, ZenmeNiaType zenmeNiaType)
        {
            var fileds = @"p.ID as AdPlanLocalID,p.AdPlanID, p.Title as AdPlanTitle,p.Device as AdPlanDevice,p.Type as AdPlanType,
                              g.ID as AdGroupLocalID,g.AdGroupID,g.Title as AdGroupTitle,
                              fw.ID,fw.AdType,fw.Device,fw.Title,fw.TitleBackup,fw.Status,fw.StatusBackup,fw.Data,fw.DataBackup,fw.LocalStatus,fw.IsError,fw.Errors";
            var sql = $@"Select {fileds} From AdPlan AS p 
                                        Inner JOIN AdGroup AS g ON g.AdPlanLocalID = p.ID
                                        Left JOIN AdZenmeNia AS fw ON fw.AdGroupLocalID = g.ID and fw.AdType={(int)zenmeNiaType} and fw.LocalStatus!=-1
                                        Where p.AdUserID={userID}  
                                        ORDER BY g.ID DESC,fw.AdZenmeNiaID Desc";
            return this.dbConnection.Query<ZenmeNiaModel>(sql).ToList();
        }

        /// <summary>
        /// Disposes only the shared command created in the constructor.
        /// </summary>
        public override void Dispose()
        {
            if (dbCmd != null)
                dbCmd.Dispose();
        }
    }

}

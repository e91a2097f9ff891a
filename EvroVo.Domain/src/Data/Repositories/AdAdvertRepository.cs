/*
 * Stores and queries advert rows in the SQLite AdAdvert table, keeping each row's local edit state
 * next to a copy of its last synced values. The LocalStatus column holds that state: local inserts
 * set 1, rows loaded from the server start at 0, partial updates of rows holding an AdAdvertID set
 * 2, and group deletion marks -1. UpdateBackup copies the live columns into the *Backup columns
 * and resets the status to 0, and Restore later copies those columns back. Single-row writes and
 * some lookups share one command created in the constructor. Bulk helpers and reports build their
 * own commands or go through Dapper on the same connection.
 */
using Dapper;
using NewLife;
using Dapper.FastCrud;
using EvroVo.Common.Utils;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto.Advert;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace EvroVo.Domain.Data.Repositories
{
    public class AdAdvertRepository : RepositoryBase<Models.AdAdvert>, IAdAdvertRepository
    {
        /// <summary>
        /// Used by several statements below while others spell AdAdvert literally, so renaming the
        /// table means editing both kinds.
        /// </summary>
        public const string TableName = "AdAdvert";
        /// <summary>
        /// One command shared by Insert, UpdatePart, UpdateBackup, BatchUpdateAdGroupID, Delete,
        /// FindFirstExist and Find. Each of them replaces CommandText and adds parameters before
        /// executing, so these methods must not run at the same time on one repository.
        /// </summary>
        private SQLiteCommand dbCmd;

        public AdAdvertRepository(IDbConnection connection)
            : base(connection)
        {
            // The cast uses as, so if the connection's CreateCommand does not return a
            // SQLiteCommand, dbCmd is null and every method built on it throws when called.
            this.dbCmd = connection.CreateCommand() as SQLiteCommand;
        }

        /// <summary>
        /// Undoes a user's unsynced local changes. Rows marked -1 or 2 get every editable column
        /// copied back from its Backup column and their error state cleared, then rows still marked
        /// 1 are deleted outright. The two statements touch disjoint rows, because the update only
        /// matches -1 and 2 and turns them into 0.
        /// </summary>
        public void Restore(long userId)
        {
            var cmdTxt = @"update AdAdvert set IsError=0,Errors=null,LocalStatus=0,Caption=CaptionBackup,Status=StatusBackup,Description1=Description1Backup,Description2=Description2Backup,
                        TargetUrl=TargetUrlBackup,DisplayUrl=DisplayUrlBackup,MTargetUrl=MTargetUrlBackup,MDisplayUrl=MDisplayUrlBackup,DeepLinkUrl=DeepLinkUrlBackup,Attribute=AttributeBackup,Repeat=RepeatBackup
                        where AdUserID = @AdUserID and LocalStatus in (-1, 2)";
            using (SQLiteCommand cmd = dbConnection.CreateCommand() as SQLiteCommand)
            {
                cmd.CommandText = cmdTxt;
                cmd.Parameters.Add(new SQLiteParameter("@AdUserID", userId));
                cmd.ExecuteNonQuery();

                // The @AdUserID parameter added for the update stays on the command, so the delete
                // binds the same user without adding it again.
                cmdTxt = @"delete from AdAdvert where AdUserID=@AdUserID and LocalStatus=1";
                cmd.CommandText = cmdTxt;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Builds a reusable inserter for rows fetched from the server. Each editable value goes
        /// both to its live column and to its Backup column, so Restore on such a row yields the
        /// same values. LocalStatus, IsError and Errors start at 0, 0 and null.
        /// </summary>
        public IBulkInsert<Models.AdAdvert> GetBulkInsertByOnline()
        {
            #region 准备DbCommand

            // The timestamp is formatted into the SQL text once, when this method runs, so every
            // row inserted through the returned inserter gets the same LocalUpdateTime.
            string cmdText = string.Format(@"INSERT INTO AdAdvert
                        (AdPlanLocalID, AdGroupLocalID, AdPlanID, AdGroupID, AdAdvertID, AdUserID, Caption, CaptionBackup,Description1,Description1Backup,Description2,Description2Backup,
                        TargetUrl,TargetUrlBackup,DisplayUrl,DisplayUrlBackup,MTargetUrl,MTargetUrlBackup,MDisplayUrl,MDisplayUrlBackup,Status,StatusBackup,DisplayStatus,MDisplayStatus,
                        Attribute,AttributeBackup,Repeat,RepeatBackup,RejectCause,MRejectCause,DeepLinkUrl,DeepLinkUrlBackup,LocalStatus,IsError,Errors,LocalUpdateTime)
                        VALUES(@AdPlanLocalID, @AdGroupLocalID, @AdPlanID, @AdGroupID, @AdAdvertID, @AdUserID, @Caption,@Caption, @Description1, @Description1, @Description2, @Description2,
                        @TargetUrl,@TargetUrl,@DisplayUrl,@DisplayUrl,@MTargetUrl,@MTargetUrl,@MDisplayUrl,@MDisplayUrl,@Status,@Status,@DisplayStatus,@MDisplayStatus,
                        @Attribute,@Attribute,@Repeat,@Repeat,@RejectCause,@MRejectCause,@DeepLinkUrl,@DeepLinkUrl,0,0,null,'{0}');", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            // Each call creates a fresh command for the returned inserter, separate from the
            // shared dbCmd.
            var dbInsertCommand = dbConnection.CreateCommand() as SQLiteCommand;

            dbInsertCommand.CommandText = cmdText;
            // The setter below writes by position, so the order of these Add calls fixes each
            // name's index: index 0 is @AdAdvertID and index 20 is @DeepLinkUrl, whatever the
            // column order in the SQL.
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@AdAdvertID"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@AdPlanLocalID"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@AdGroupLocalID"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@AdPlanID"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@AdGroupID"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@AdUserID"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@Caption"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@Description1"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@Description2"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@TargetUrl"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@DisplayUrl"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@MTargetUrl"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@MDisplayUrl"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@Status"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@DisplayStatus"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@MDisplayStatus"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@Attribute"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@Repeat"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@RejectCause"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@MRejectCause"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@DeepLinkUrl"));
            // Copies one entity into the 21 prepared parameters by index. A new field needs a new
            // Add call above and a matching index here, or values land in the wrong parameter.
            Action<SQLiteParameterCollection, Models.AdAdvert> parameterSetter = (parameters, ideal) =>
            {
                parameters[0].Value = ideal.AdAdvertID;
                parameters[1].Value = ideal.AdPlanLocalID;
                parameters[2].Value = ideal.AdGroupLocalID;
                parameters[3].Value = ideal.AdPlanID;
                parameters[4].Value = ideal.AdGroupID;
                parameters[5].Value = ideal.AdUserID;
                parameters[6].Value = ideal.Caption;
                parameters[7].Value = ideal.Description1;
                parameters[8].Value = ideal.Description2;
                parameters[9].Value = ideal.TargetUrl;
                parameters[10].Value = ideal.DisplayUrl;
                parameters[11].Value = ideal.MTargetUrl;
                parameters[12].Value = ideal.MDisplayUrl;
                parameters[13].Value = ideal.Status;
                parameters[14].Value = ideal.DisplayStatus;
                parameters[15].Value = ideal.MDisplayStatus;
                parameters[16].Value = ideal.Attribute;
                parameters[17].Value = ideal.Repeat;
                parameters[18].Value = ideal.RejectCause;
                parameters[19].Value = ideal.MRejectCause;
                parameters[20].Value = ideal.DeepLinkUrl;
            };

            #endregion 准备DbCommand

            // Passes false here, whereas GetBulkInsertByLocal, whose SQL ends with SELECT
            // last_insert_rowid(), passes true.
            return DBBulkProcessor<Models.AdAdvert>.BuildBulkInserter(dbInsertCommand, parameterSetter, false);
        }

        /// <summary>
        /// Builds a reusable inserter for rows created locally. LocalStatus is fixed at 1 in the
        /// SQL, IsError and Errors come from the entity, and no Backup columns or reject causes are
        /// written.
        /// </summary>
        public IBulkInsert<Models.AdAdvert> GetBulkInsertByLocal()
        {
            #region 准备DbCommand

            // LocalUpdateTime is frozen into the text as in GetBulkInsertByOnline, and the
            // trailing SELECT last_insert_rowid() returns the row ID generated for each insert.
            string cmdText = string.Format(@"INSERT INTO AdAdvert
                        (AdPlanLocalID, AdGroupLocalID, AdPlanID, AdGroupID, AdUserID, Caption, Description1,Description2,
                        TargetUrl,DisplayUrl,MTargetUrl,MDisplayUrl,DeepLinkUrl,Status,DisplayStatus,MDisplayStatus,
                        Attribute,LocalStatus,IsError,Errors,Repeat,AdAdvertID,LocalUpdateTime)
                        VALUES(@AdPlanLocalID, @AdGroupLocalID, @AdPlanID, @AdGroupID, @AdUserID, @Caption, @Description1, @Description2,
                        @TargetUrl,@DisplayUrl,@MTargetUrl,@MDisplayUrl,@DeepLinkUrl,@Status,@DisplayStatus,@MDisplayStatus,
                        @Attribute,1,@IsError,@Errors,@Repeat,@AdAdvertID,'{0}');SELECT last_insert_rowid(); ", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            var dbInsertCommand = dbConnection.CreateCommand() as SQLiteCommand;

            dbInsertCommand.CommandText = cmdText;
            // Positions differ from GetBulkInsertByOnline: here index 0 is @AdPlanLocalID and
            // @AdAdvertID comes last, at index 20, matching the setter below.
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@AdPlanLocalID"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@AdGroupLocalID"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@AdPlanID"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@AdGroupID"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@AdUserID"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@Caption"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@Description1"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@Description2"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@TargetUrl"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@DisplayUrl"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@MTargetUrl"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@MDisplayUrl"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@DeepLinkUrl"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@Status"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@DisplayStatus"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@MDisplayStatus"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@Attribute"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@IsError"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@Errors"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@Repeat"));
            dbInsertCommand.Parameters.Add(new SQLiteParameter("@AdAdvertID"));

            // Must stay aligned index by index with the Add calls above; for example
            // parameters[17] is @IsError and parameters[18] is @Errors.
            Action<SQLiteParameterCollection, Models.AdAdvert> parameterSetter = (parameters, ideal) =>
            {
                parameters[0].Value = ideal.AdPlanLocalID;
                parameters[1].Value = ideal.AdGroupLocalID;
                parameters[2].Value = ideal.AdPlanID;
                parameters[3].Value = ideal.AdGroupID;
                parameters[4].Value = ideal.AdUserID;
                parameters[5].Value = ideal.Caption;
                parameters[6].Value = ideal.Description1;
                parameters[7].Value = ideal.Description2;
                parameters[8].Value = ideal.TargetUrl;
                parameters[9].Value = ideal.DisplayUrl;
                parameters[10].Value = ideal.MTargetUrl;
                parameters[11].Value = ideal.MDisplayUrl;
                parameters[12].Value = ideal.DeepLinkUrl;
                parameters[13].Value = ideal.Status;
                parameters[14].Value = ideal.DisplayStatus;
                parameters[15].Value = ideal.MDisplayStatus;
                parameters[16].Value = ideal.Attribute;
                parameters[17].Value = ideal.IsError;
                parameters[18].Value = ideal.Errors;
                parameters[19].Value = ideal.Repeat;
                parameters[20].Value = ideal.AdAdvertID;
            };

            #endregion 准备DbCommand

            return DBBulkProcessor<Models.AdAdvert>.BuildBulkInserter(dbInsertCommand, parameterSetter, true);
        }

        public IBulkUpdate<Models.AdAdvert> GetBulkUpdater(IEnumerable<string> updateFilds, IEnumerable<string> whereFields = null)
        {
            #region 准备DbCommand

            StringBuilder cmdText = new StringBuilder("UPDATE AdAdvert Set ");

            foreach (var field in updateFilds)
            {
                // Field names go into the SQL exactly as given, so each must be an AdAdvert column
                // name that also has a case in the setter below.
                cmdText.Append($" {field}=@{field},");
            }

            // Drops the comma that follows the last assignment.
            cmdText.Remove(cmdText.Length - 1, 1);
            cmdText.Append(" Where ");

            // A null or empty whereFields falls back to matching on the row's ID.
            if (whereFields == null || whereFields.Count() == 0)
            {
                whereFields = new[] { "ID" };
            }

            // Every where field becomes name=@name and the pieces are joined with and; for example
            // whereFields {AdGroupLocalID, Repeat} gives AdGroupLocalID=@AdGroupLocalID and
            // Repeat=@Repeat.
            cmdText.Append(whereFields.Select(filed => $" {filed}=@{filed} ").Join(" and "));

            var dbUpdateCommand = dbConnection.CreateCommand() as SQLiteCommand;
            dbUpdateCommand.CommandText = cmdText.ToString();

            // Maps each field name to its parameter position so the setter can look it up by name:
            // update fields take 0 to n-1 and where fields follow. Dictionary.Add throws on a
            // repeated name, so a field may appear only once across both lists.
            Dictionary<string, int> paraIndexMap = new Dictionary<string, int>();
            for (int i = 0; i < updateFilds.Count(); i++)
            {
                // Count and ElementAt enumerate updateFilds again on every pass, so a lazily
                // computed sequence is re-evaluated each time and must yield the same names in the
                // same order as when the SQL was built.
                dbUpdateCommand.Parameters.Add(new SQLiteParameter($"@{updateFilds.ElementAt(i)}"));
                paraIndexMap.Add(updateFilds.ElementAt(i), i);
            }

            for (int i = 0; i < whereFields.Count(); i++)
            {
                dbUpdateCommand.Parameters.Add(new SQLiteParameter($"@{whereFields.ElementAt(i)}"));
                paraIndexMap.Add(whereFields.ElementAt(i), dbUpdateCommand.Parameters.Count - 1);
            }

            // Sets the parameter for one named field from the entity. A name with no case leaves
            // that parameter's Value untouched, and a name with a case but absent from
            // paraIndexMap throws KeyNotFoundException from the lookup.
            Action<SQLiteParameterCollection, Models.AdAdvert, string> parameterSetter = (Parameters, entity, filed) =>
            {
                switch (filed)
                {
                    case "ID":
                        Parameters[paraIndexMap[filed]].Value = entity.ID;
                        break;

                    case "AdAdvertID":
                        Parameters[paraIndexMap[filed]].Value = entity.AdAdvertID;
                        break;

                    case "AdGroupID":
                        Parameters[paraIndexMap[filed]].Value = entity.AdGroupID;
                        break;

                    case "AdGroupLocalID":
                        Parameters[paraIndexMap[filed]].Value = entity.AdGroupLocalID;
                        break;

                    case "AdPlanID":
                        Parameters[paraIndexMap[filed]].Value = entity.AdPlanID;
                        break;

                    case "AdPlanLocalID":
                        Parameters[paraIndexMap[filed]].Value = entity.AdPlanLocalID;
                        break;

                    case "AdUserID":
                        Parameters[paraIndexMap[filed]].Value = entity.AdUserID;
                        break;

                    case "Attribute":
                        Parameters[paraIndexMap[filed]].Value = entity.Attribute;
                        break;

                    case "AttributeBackup":
                        Parameters[paraIndexMap[filed]].Value = entity.AttributeBackup;
                        break;

                    case "Caption":
                        Parameters[paraIndexMap[filed]].Value = entity.Caption;
                        break;

                    case "CaptionBackup":
                        Parameters[paraIndexMap[filed]].Value = entity.CaptionBackup;
                        break;

                    case "Description1":
                        Parameters[paraIndexMap[filed]].Value = entity.Description1;
                        break;

                    case "Description1Backup":
                        Parameters[paraIndexMap[filed]].Value = entity.Description1Backup;
                        break;

                    case "Description2":
                        Parameters[paraIndexMap[filed]].Value = entity.Description2;
                        break;

                    case "Description2Backup":
                        Parameters[paraIndexMap[filed]].Value = entity.Description2Backup;
                        break;

                    case "DisplayStatus":
                        Parameters[paraIndexMap[filed]].Value = entity.DisplayStatus;
                        break;

                    case "DisplayUrl":
                        Parameters[paraIndexMap[filed]].Value = entity.DisplayUrl;
                        break;

                    case "DisplayUrlBackup":
                        Parameters[paraIndexMap[filed]].Value = entity.DisplayUrlBackup;
                        break;

                    case "Errors":
                        Parameters[paraIndexMap[filed]].Value = entity.Errors;
                        break;

                    case "IsError":
                        Parameters[paraIndexMap[filed]].Value = entity.IsError;
                        break;

                    case "MDisplayStatus":
                        Parameters[paraIndexMap[filed]].Value = entity.MDisplayStatus;
                        break;

                    case "MDisplayUrl":
                        Parameters[paraIndexMap[filed]].Value = entity.MDisplayUrl;
                        break;

                    case "MDisplayUrlBackup":
                        Parameters[paraIndexMap[filed]].Value = entity.MDisplayUrlBackup;
                        break;

                    case "DeepLinkUrl":
                        Parameters[paraIndexMap[filed]].Value = entity.DeepLinkUrl;
                        break;

                    case "DeepLinkUrlBackup":
                        Parameters[paraIndexMap[filed]].Value = entity.DeepLinkUrlBackup;
                        break;

                    case "TargetUrl":
                        Parameters[paraIndexMap[filed]].Value = entity.TargetUrl;
                        break;

                    case "TargetUrlBackup":
                        Parameters[paraIndexMap[filed]].Value = entity.TargetUrlBackup;
                        break;

                    case "MTargetUrl":
                        Parameters[paraIndexMap[filed]].Value = entity.MTargetUrl;
                        break;

                    case "MTargetUrlBackup":
                        Parameters[paraIndexMap[filed]].Value = entity.MTargetUrlBackup;
                        break;

                    case "Status":
                        Parameters[paraIndexMap[filed]].Value = entity.Status;
                        break;

                    case "StatusBackup":
                        Parameters[paraIndexMap[filed]].Value = entity.StatusBackup;
                        break;

                    case "LocalUpdateTime":
                        Parameters[paraIndexMap[filed]].Value = entity.LocalUpdateTime;
                        break;

                    case "LocalStatus":
                        Parameters[paraIndexMap[filed]].Value = entity.LocalStatus;
                        break;

                    case "Repeat":
                        Parameters[paraIndexMap[filed]].Value = entity.Repeat;
                        break;

                    case "RepeatBackup":
                        Parameters[paraIndexMap[filed]].Value = entity.RepeatBackup;
                        break;

                    case "RejectCause":
                        Parameters[paraIndexMap[filed]].Value = entity.RejectCause;
                        break;

                    case "MRejectCause":
                        Parameters[paraIndexMap[filed]].Value = entity.MRejectCause;
                        break;
                }
            };

            #endregion 准备DbCommand

            // Both name lists go along with the setter, whose third argument is one of those field
            // names.
            return DBBulkProcessor<Models.AdAdvert>.BuildBulkUpdater(dbUpdateCommand, parameterSetter, updateFilds, whereFields);
        }

        /// <summary>
        /// Inserts one locally created advert through the shared command and writes the new row ID
        /// back into entity.ID. A missing Status defaults to 1 and a missing LocalStatus to 1.
        /// LocalUpdateTime is always overwritten with the current time, so the caller's entity
        /// matches what was stored.
        /// </summary>
        public void Insert(Models.AdAdvert entity)
        {
            if (entity.Status == null)
                entity.Status = 1;

            if (!entity.LocalStatus.HasValue)
                entity.LocalStatus = 1;

            entity.LocalUpdateTime = DateTime.Now;

            // AdAdvertID is not among the inserted columns, so whatever the entity holds there is
            // not stored by this statement.
            string cmdText = @"INSERT INTO AdAdvert
                        (AdPlanLocalID, AdGroupLocalID, AdPlanID, AdGroupID, AdUserID, Caption, Description1,Description2,
                        TargetUrl,DisplayUrl,MTargetUrl,MDisplayUrl,DeepLinkUrl,Status,DisplayStatus,MDisplayStatus,
                        Attribute,LocalStatus,IsError,Errors,LocalUpdateTime,Repeat)
                        VALUES(@AdPlanLocalID, @AdGroupLocalID, @AdPlanID, @AdGroupID, @AdUserID, @Caption, @Description1, @Description2,
                        @TargetUrl,@DisplayUrl,@MTargetUrl,@MDisplayUrl,@DeepLinkUrl,@Status,@DisplayStatus,@MDisplayStatus,
                        @Attribute,@LocalStatus,@IsError,@Errors,@LocalUpdateTime,@Repeat);SELECT last_insert_rowid(); ";

            // The shared command is reused here, so CommandText from any earlier call is replaced
            // before the parameters are added.
            dbCmd.CommandText = cmdText;
            dbCmd.Parameters.AddWithValue("@AdPlanLocalID", entity.AdPlanLocalID);
            dbCmd.Parameters.AddWithValue("@AdGroupLocalID", entity.AdGroupLocalID);
            dbCmd.Parameters.AddWithValue("@AdPlanID", entity.AdPlanID);
            dbCmd.Parameters.AddWithValue("@AdGroupID", entity.AdGroupID);
            dbCmd.Parameters.AddWithValue("@AdUserID", entity.AdUserID);
            dbCmd.Parameters.AddWithValue("@Caption", entity.Caption);
            dbCmd.Parameters.AddWithValue("@Description1", entity.Description1);
            dbCmd.Parameters.AddWithValue("@Description2", entity.Description2);
            dbCmd.Parameters.AddWithValue("@TargetUrl", entity.TargetUrl);
            dbCmd.Parameters.AddWithValue("@DisplayUrl", entity.DisplayUrl);
            dbCmd.Parameters.AddWithValue("@MTargetUrl", entity.MTargetUrl);
            dbCmd.Parameters.AddWithValue("@MDisplayUrl", entity.MDisplayUrl);
            dbCmd.Parameters.AddWithValue("@DeepLinkUrl", entity.DeepLinkUrl);
            dbCmd.Parameters.AddWithValue("@Status", entity.Status);
            dbCmd.Parameters.AddWithValue("@DisplayStatus", entity.DisplayStatus);
            dbCmd.Parameters.AddWithValue("@MDisplayStatus", entity.MDisplayStatus);
            dbCmd.Parameters.AddWithValue("@Attribute", entity.Attribute);
            dbCmd.Parameters.AddWithValue("@LocalStatus", entity.LocalStatus);
            dbCmd.Parameters.AddWithValue("@IsError", entity.IsError);
            dbCmd.Parameters.AddWithValue("@Errors", entity.Errors);
            dbCmd.Parameters.AddWithValue("@LocalUpdateTime", entity.LocalUpdateTime);
            dbCmd.Parameters.AddWithValue("@Repeat", entity.Repeat);
            // ExecuteScalar yields the value of the trailing SELECT last_insert_rowid(), the ID
            // SQLite gave the inserted row. Utility.ToLong converts it before it replaces
            // entity.ID.
            object result = dbCmd.ExecuteScalar();
            if (result != null)
            {
                entity.ID = Utility.ToLong(result);
            }
        }

        /// <summary>
        /// Writes only the non-null editable properties of the entity to the row with entity.ID,
        /// through the shared command. Returns the number of rows changed, 0 when no row has that
        /// ID. LocalUpdateTime is always written.
        /// </summary>
        public int UpdatePart(Models.AdAdvert entity)
        {
            entity.LocalUpdateTime = DateTime.Now;
            // A row that already has a server AdAdvertID and no explicit LocalStatus is marked 2.
            // A row with AdAdvertID 0 and no LocalStatus keeps its stored LocalStatus, because a
            // null LocalStatus is not written below.
            if (entity.AdAdvertID != 0)
            {
                if (!entity.LocalStatus.HasValue)
                    entity.LocalStatus = 2;
            }

            StringBuilder dbRow = new StringBuilder();

            // Null means leave the column alone, while an empty string is not null and is written.
            // Each clause ends in a comma that the always-present LocalUpdateTime clause closes.
            if (entity.Caption != null)
            {
                dbRow.Append("Caption=@Caption,");
                dbCmd.Parameters.AddWithValue("@Caption", entity.Caption);
            }
            if (entity.Description1 != null)
            {
                dbRow.Append("Description1=@Description1,");
                dbCmd.Parameters.AddWithValue("@Description1", entity.Description1);
            }
            if (entity.Description2 != null)
            {
                dbRow.Append("Description2=@Description2,");
                dbCmd.Parameters.AddWithValue("@Description2", entity.Description2);
            }
            if (entity.DisplayUrl != null)
            {
                dbRow.Append("DisplayUrl=@DisplayUrl,");
                dbCmd.Parameters.AddWithValue("@DisplayUrl", entity.DisplayUrl);
            }
            if (entity.TargetUrl != null)
            {
                dbRow.Append("TargetUrl=@TargetUrl,");
                dbCmd.Parameters.AddWithValue("@TargetUrl", entity.TargetUrl);
            }
            if (entity.MDisplayUrl != null)
            {
                dbRow.Append("MDisplayUrl=@MDisplayUrl,");
                dbCmd.Parameters.AddWithValue("@MDisplayUrl", entity.MDisplayUrl);
            }
            if (entity.MTargetUrl != null)
            {
                dbRow.Append("MTargetUrl=@MTargetUrl,");
                dbCmd.Parameters.AddWithValue("@MTargetUrl", entity.MTargetUrl);
            }
            if (entity.DeepLinkUrl != null)
            {
                dbRow.Append("DeepLinkUrl=@DeepLinkUrl,");
                dbCmd.Parameters.AddWithValue("@DeepLinkUrl", entity.DeepLinkUrl);
            }
            if (entity.Status != null)
            {
                dbRow.Append("Status=@Status,");
                dbCmd.Parameters.AddWithValue("@Status", entity.Status);
            }
            if (entity.LocalStatus != null)
            {
                dbRow.Append("LocalStatus=@LocalStatus,");
                dbCmd.Parameters.AddWithValue("@LocalStatus", entity.LocalStatus);
            }
            if (entity.IsError != null)
            {
                dbRow.Append("IsError=@IsError,");
                dbCmd.Parameters.AddWithValue("@IsError", entity.IsError);
            }
            if (entity.Errors != null)
            {
                dbRow.Append("Errors=@Errors,");
                dbCmd.Parameters.AddWithValue("@Errors", entity.Errors);
            }
            if (entity.Repeat != null)
            {
                dbRow.Append("Repeat=@Repeat,");
                dbCmd.Parameters.AddWithValue("@Repeat", entity.Repeat);
            }

            // Example: with only Caption and Status set, the SET list becomes
            // Caption=@Caption,Status=@Status,LocalUpdateTime=@LocalUpdateTime, so the list is
            // never empty and never ends with a comma.
            dbRow.Append("LocalUpdateTime=@LocalUpdateTime");
            dbCmd.Parameters.AddWithValue("@LocalUpdateTime", entity.LocalUpdateTime);

            // The row is found by its local ID alone; AdAdvertID and LocalStatus play no part in
            // the WHERE clause.
            dbCmd.Parameters.AddWithValue("@ID", entity.ID);
            string ss = dbRow.ToString();
            string sql = $"UPDATE AdAdvert SET {ss} Where ID=@ID";
            dbCmd.CommandText = sql;
            return dbCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Marks a row as synced after it has been sent to the server. The SQL copies each live
        /// column into its Backup column, so later Restore calls return to these values. It also
        /// stores the server AdAdvertID, display statuses and reject causes from the model, with
        /// LocalStatus 0.
        /// </summary>
        public int UpdateBackup(Models.SimpleAdvertModel entity)
        {
            // Backup assignments read the row's values as they were before this statement, since
            // SQL evaluates every right-hand side against the old row. Adding a field to the
            // backup means adding its pair here and in Restore.
            StringBuilder dbRow = new StringBuilder(@"CaptionBackup=Caption,Description1Backup=Description1,Description2Backup=Description2,DisplayUrlBackup=DisplayUrl,
                                                   TargetUrlBackup=TargetUrl,MDisplayUrlBackup=MDisplayUrl,MTargetUrlBackup=MTargetUrl,DeepLinkUrlBackup=DeepLinkUrl,StatusBackup=Status,AttributeBackup=Attribute,
                                                   AdAdvertID=@AdAdvertID,LocalStatus=@LocalStatus,LocalUpdateTime=@LocalUpdateTime,DisplayStatus=@DisplayStatus,MDisplayStatus=@MDisplayStatus,
                                                   RepeatBackup=Repeat,RejectCause=@RejectCause,MRejectCause=@MRejectCause ");
            string sql = $"UPDATE {TableName} SET {dbRow.ToString() } Where ID=@ID";

            dbCmd.CommandText = sql;
            dbCmd.Parameters.AddWithValue("@AdAdvertID", entity.AdAdvertID);
            dbCmd.Parameters.AddWithValue("@LocalStatus", 0);   //网络添加后,备份状态更新为0
            dbCmd.Parameters.AddWithValue("@LocalUpdateTime", DateTime.Now);
            dbCmd.Parameters.AddWithValue("@DisplayStatus", entity.DisplayStatus);
            dbCmd.Parameters.AddWithValue("@MDisplayStatus", entity.MDisplayStatus);
            dbCmd.Parameters.AddWithValue("@RejectCause", entity.RejectCause);   //网络添加后，备份原因更新为原因
            dbCmd.Parameters.AddWithValue("@MRejectCause", entity.MRejectCause);   //网络添加后，备份原因更新为原因
            dbCmd.Parameters.AddWithValue("@ID", entity.ID);
            return dbCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Gives every advert of one local group the server plan and group IDs, matching on
        /// AdGroupLocalID, so entity.ID must be the group's local ID. Returns the number of adverts
        /// changed.
        /// </summary>
        public int BatchUpdateAdGroupID(Models.SimpleGroupModel entity)
        {
            StringBuilder dbRow = new StringBuilder();
            dbRow.Append($"AdPlanID=@AdPlanID,AdGroupID=@AdGroupID,LocalUpdateTime=@LocalUpdateTime");
            string ss = dbRow.ToString();
            string sql = $"UPDATE {TableName} SET {ss} Where AdGroupLocalID=@ID";
            dbCmd.CommandText = sql;
            dbCmd.Parameters.AddWithValue("@AdPlanID", entity.AdPlanID);
            dbCmd.Parameters.AddWithValue("@AdGroupID", entity.AdGroupID);
            dbCmd.Parameters.AddWithValue("@LocalUpdateTime", DateTime.Now);
            dbCmd.Parameters.AddWithValue("@ID", entity.ID);
            return dbCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes the row with this local ID physically, with no LocalStatus marking, and returns
        /// the number of rows removed.
        /// </summary>
        public int Delete(long id)
        {
            dbCmd.CommandText = $"DELETE FROM {TableName} WHERE ID=@ID";
            dbCmd.Parameters.AddWithValue("@ID", id);
            return dbCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// 根据本地单元ids批量删除创意
        /// </summary>
        /// <param name="groupIds"></param>
        /// <returns>要删除的创意集合<local_advertId,local_groupId,local_planId,是否已物理删除></returns>
        public IEnumerable<Tuple<long, long, long, bool>> BulkDeleteByLocalGroupIds(IEnumerable<long> groupIds)
        {
            // Handles the adverts of the given local groups in two ways. Rows with LocalStatus 1
            // are reported with true and deleted at once. The other rows are reported with false,
            // unless already -1, and marked -1, which GetValidMaterialAmount, FindFirstExist and
            // Find then skip.
            var toDeleteIdeaIds = new List<Tuple<long, long, long, bool>>();

            //分割成的集合的大小
            int batchSize = 500;
            //批量查询操作
            CommonHelper.BatchProcess(groupIds, splitList =>
            {
                // IDs are read before the delete below, which would otherwise remove the rows that
                // must be reported. Dapper expands in @ids into one parameter per ID of the slice.
                string sql = $"Select ID,AdPlanLocalID,AdGroupLocalID FROM {TableName} WHERE AdGroupLocalID in @ids and  LocalStatus=1";
                var needDeleteAdvert = dbConnection.Query(sql, new
                {
                    ids = splitList
                });
                foreach (var item in needDeleteAdvert)
                {
                    // Tuple order is local advert ID, local group ID, local plan ID, physically
                    // deleted flag.
                    toDeleteIdeaIds.Add(new Tuple<long, long, long, bool>(item.ID, item.AdGroupLocalID, item.AdPlanLocalID, true));
                }

                sql = $"Delete  FROM {TableName} WHERE AdGroupLocalID in @ids and  LocalStatus=1";
                dbConnection.Execute(sql, new
                {
                    ids = splitList
                });

                // LocalStatus!=1 and LocalStatus!=-1 evaluates to NULL when LocalStatus is NULL,
                // so the explicit IS NULL test is what brings rows without a status into the
                // report.
                sql = $"Select ID,AdPlanLocalID,AdGroupLocalID FROM {TableName} WHERE AdGroupLocalID in @ids and ((LocalStatus!=1 and LocalStatus!=-1) or LocalStatus is null)";
                needDeleteAdvert = dbConnection.Query(sql, new
                {
                    ids = splitList
                });
                foreach (var item in needDeleteAdvert)
                {
                    toDeleteIdeaIds.Add(new Tuple<long, long, long, bool>(item.ID, item.AdGroupLocalID, item.AdPlanLocalID, false));
                }

                // Also matches rows already at -1, which stay -1. Rows at 1 were deleted above for
                // this slice, so the rows marked here are exactly those reported with false plus
                // those already marked.
                sql = $"Update {TableName} Set LocalStatus=-1 WHERE AdGroupLocalID in @ids and (LocalStatus!=1 or LocalStatus is null)";
                dbConnection.Execute(sql, new
                {
                    ids = splitList
                });
            }, batchSize);

            return toDeleteIdeaIds;
        }

        /// <summary>
        /// 判断ids集合中是否存在霸屏创意
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="isByPlan"></param>
        /// <returns></returns>
        public bool IsExistBaZhun(IEnumerable<long> ids, bool? isByPlan)
        {
            // Null or empty ids return false before any SQL is built, which keeps an empty in()
            // list out of the query.
            if (ids == null || ids.Count() == 0)
            {
                return false;
            }

            // isByPlan picks the column matched against ids: null means advert ID, true means plan
            // local ID, false means group local ID. Example: ids {5, 7} with isByPlan true counts
            // rows with attribute = 1 and AdPlanLocalID in(5,7), and the outer select turns any
            // count above 0 into 1. No LocalStatus filter applies, so rows marked -1 are counted
            // too.
            var sql = $@" select case when t.amount=0 then 0 else 1 end  as isExistBaZhun from
                                           ( select count(*) as amount from adadvert where attribute = 1 and {(isByPlan == null ? "ID" : isByPlan == true ? "AdPlanLocalID" : "AdGroupLocalID")} in({ids.Join(",")}) ) t";

            return dbConnection.QuerySingle<int>(sql) == 1;
        }

        /// <summary>
        /// Finds the best existing advert in a group with the same caption, descriptions and
        /// preference flag, skipping rows marked -1, or returns null when none matches. Among
        /// matches it prefers IsError NULL or 0 (SQLite sorts NULL first ascending), then rows that
        /// already have a server AdAdvertID, then the newest local ID.
        /// </summary>
        public Models.AdAdvert FindFirstExist(long groupLocalId, string caption, string desc1, string desc2, bool isBazhun)
        {
            // ifnull maps a NULL Description2 to an empty string and the parameter gets the same
            // treatment, so a null desc2 matches both NULL and empty values. Caption and
            // Description1 get no such mapping, so a null caption or desc1 matches no row.
            // LocalStatus!=-1 is NULL for a NULL status, so rows without a status are excluded as
            // well.
            string sql = @"select * from AdAdvert where AdGroupLocalID=@AdGroupLocalID And Caption=@Caption And Description1=@Description1 And ifnull(Description2,'')=@Description2 And Attribute=@Attribute And LocalStatus!=-1 order by IsError asc, AdAdvertID!=0 desc,ID desc  limit 1;";
            dbCmd.CommandText = sql;
            dbCmd.Parameters.AddWithValue("@AdGroupLocalID", groupLocalId);
            dbCmd.Parameters.AddWithValue("@Caption", caption);
            dbCmd.Parameters.AddWithValue("@Description1", desc1);
            dbCmd.Parameters.AddWithValue("@Description2", desc2 == null ? "" : desc2);
            // Attribute 1 selects the flag set by isBazhun and 0 the rest, so rows with any other
            // Attribute value never match.
            dbCmd.Parameters.AddWithValue("@Attribute", isBazhun ? 1 : 0);
            using (var reader = dbCmd.ExecuteReader())
            {
                return reader.Parse<Models.AdAdvert>().FirstOrDefault();
            }
        }

        /// <summary>
        /// Counts, per local group of the user, the adverts not marked -1, reading a NULL
        /// LocalStatus as 0 and counting it. A group whose adverts are all -1 still appears, with a
        /// count of 0, because every row is grouped and the CASE only decides what each row adds.
        /// </summary>
        public IEnumerable<Models.Dto.MaterilCount> GetValidMaterialAmount(long adUserId)
        {
            string query = @"select AdGroupLocalID as GroupLocalId, sum(case IFNULL(AdAdvert.[LocalStatus],0) when -1 then 0 else 1 end)  as MetrialCount
                            from AdAdvert
                            where AdAdvert.AdUserId = @AdUserId
                            group by AdAdvert.AdGroupLocalID ";

            return dbConnection.Query<Models.Dto.MaterilCount>(query, new { AdUserId = adUserId });
        }

        /// <summary>
        /// 根据userid获取创意
        /// </summary>
        /// <param name="adUserID"></param>
        /// <returns></returns>
        public IEnumerable<Models.AdAdvert> FindItems(long adUserID)
        {
            // Checks the user ID through CommonHelper.ValidateAdUserID, then delegates to the
            // options-based FindItems with an AdUserID filter.
            CommonHelper.ValidateAdUserID(adUserID);

            return FindItems(options =>
                options.Where($"{nameof(Models.AdAdvert.AdUserID)}=@AdUserID")
                .WithParameters(new { AdUserID = adUserID }));
        }

        /// <summary>
        /// 获取创意的ID、单元本地ID和计划本地ID列表
        /// </summary>
        /// <param name="adUserID"></param>
        /// <param name="adPlanId"></param>
        /// <param name="adGroupId"></param>
        /// <param name="tables"></param>
        /// <param name="order"></param>
        /// <param name="filters"></param>
        /// <returns></returns>
        public object GetItemsID(long? adUserID = null, long? adPlanId = null, long? adGroupId = null, IEnumerable<string> tables = null, Tuple<string, ListSortDirection> order = null, IEnumerable<string> filters = null)
        {
            // Returns three parallel lists, advert ID, local group ID and local plan ID, for the
            // adverts in scope. The scope is the group if given, else the plan, else the user.
            // tables and a table prefix in order.Item1 add joins, so filters and ordering can use
            // columns of those tables.
            StringBuilder sql = new StringBuilder(@"select AdAdvert.ID ,AdAdvert.AdGroupLocalID,AdAdvert.AdPlanLocalID from AdAdvert ");
            var tableSet = new HashSet<string>();
            // Names in tables are compared as given with the upper-case names below, so callers
            // must pass ADPLAN, ADGROUP, REPEATIDEABYGROUP or ADADVERTRPT. The set also keeps a
            // join from being added twice.
            if (tables != null) tableSet.UnionWith(tables);
            if (order != null)
            {
                // A prefix before the first dot names the table to join and is upper-cased to
                // match the checks below. Example: order ('AdPlan.Title', Descending) adds ADPLAN,
                // hence the AdPlan left join, and later ends the SQL with order by AdPlan.Title
                // desc.
                var position = order.Item1.IndexOf('.');
                if (position > 0)
                {
                    tableSet.Add(order.Item1.Substring(0, position).ToUpper());
                }
            }

            //添加表的连接
            foreach (var table in tableSet)
            {
                if (table == "ADPLAN") sql.Append(" left join AdPlan on AdPlan.[ID]=AdAdvert.[AdPlanLocalID] ");
                if (table == "ADGROUP") sql.Append(" left join AdGroup on AdGroup.[ID]=AdAdvert.[AdGroupLocalID] ");
                // Keeps only adverts whose Repeat value occurs more than once in their group
                // within the same scope. count(Repeat) skips NULLs, so adverts with a NULL Repeat
                // are never kept by this join.
                if (table == "REPEATIDEABYGROUP")
                {
                    string where = " where ";
                    if (adGroupId.HasValue)
                        where += " AdGroupLocalID =" + adGroupId.Value;
                    else if (adPlanId.HasValue)
                        where += " AdAdvert.AdPlanLocalID =" + adPlanId.Value;
                    else if (adUserID.HasValue)
                        where += " AdAdvert.AdUserID =" + adUserID.Value;
                    sql.AppendFormat($" inner join (select AdGroupLocalID,Repeat from AdAdvert {where} group by AdGroupLocalID,Repeat having count(Repeat) > 1) RepeatIdeaByGroup on RepeatIdeaByGroup.AdGroupLocalID=AdAdvert.AdGroupLocalID  and  RepeatIdeaByGroup.Repeat=AdAdvert.Repeat ");
                }
                if (table == "ADADVERTRPT") sql.Append(" left join AdAdvertRpt on AdAdvertRpt.AdAdvertID=AdAdvert.AdAdvertID ");
            }

            sql.Append("where");
            // Scope precedence matches GetItemsCountByUserId: a group ID overrides a plan ID,
            // which overrides a user ID.
            if (adGroupId.HasValue)
            {
                sql.AppendFormat(@" AdAdvert.AdGroupLocalID ={0} ", adGroupId.Value);
            }
            else if (adPlanId.HasValue)
            {
                sql.AppendFormat(@" AdAdvert.AdPlanLocalID ={0} ", adPlanId.Value);
            }
            else if (adUserID.HasValue)
            {
                sql.AppendFormat(@" AdAdvert.AdUserID ={0} ", adUserID.Value);
            }

            //添加过滤条件
            if (filters != null)
            {
                // Blank or whitespace entries are dropped and the rest are appended as raw SQL
                // joined with and, so each must be a complete condition such as AdAdvert.Status=1.
                if (filters.Count(b => !string.IsNullOrWhiteSpace(b)) > 0)
                {
                    sql.Append(" and ");
                    sql.Append(string.Join(" and ", filters.Where(b => !string.IsNullOrWhiteSpace(b))));
                }
            }

            //添加排序
            if (order != null)
            {
                // The column text from order.Item1 is appended as given, with Ascending mapped to
                // asc and Descending to desc.
                sql.AppendFormat(" order by {0} {1} ", order.Item1, (order.Item2 == ListSortDirection.Ascending) ? @"asc" : "desc");
            }

            //搜集
            List<long> idLst = new List<long>();
            List<long> groupLocalIDLst = new List<long>();
            List<long> planLocalIDLst = new List<long>();
            // The first delegate reads every row into the three lists. The second, also handed to
            // DBHelper.DoIgnoreInterrupt, clears all three together, so they keep equal lengths
            // either way.
            DBHelper.DoIgnoreInterrupt(delegate
            {
                using (SQLiteCommand cmd = dbConnection.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = sql.ToString();
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Columns 1 and 2 are read as Int64, so each listed advert needs
                            // non-null local group and plan IDs.
                            idLst.Add(reader.GetInt64(0));
                            groupLocalIDLst.Add(reader.GetInt64(1));
                            planLocalIDLst.Add(reader.GetInt64(2));
                        }
                        idLst.TrimExcess();
                        groupLocalIDLst.TrimExcess();
                        planLocalIDLst.TrimExcess();
                    }
                }
            },
            delegate
            {
                idLst.Clear();
                groupLocalIDLst.Clear();
                planLocalIDLst.Clear();
            });
            // The result is an anonymous type returned as object, so callers read IdLst,
            // GroupLocalIDLst and PlanLocalIDLst through reflection or dynamic.
            return new { IdLst = idLst, GroupLocalIDLst = groupLocalIDLst, PlanLocalIDLst = planLocalIDLst };
        }

        /// <summary>
        /// 根据userid获取创意数量
        /// </summary>
        /// <param name="adUserID"></param>
        /// <param name="adPlanId"></param>
        /// <param name="adGroupId"></param>
        /// <returns></returns>
        public long GetItemsCountByUserId(long? adUserID = null, long? adPlanId = null, long? adGroupId = null)
        {
            // Counts adverts in one scope, chosen as group over plan over user; for example
            // adPlanId 3 with no group gives where AdAdvert.AdPlanLocalID = 3. No LocalStatus
            // filter applies, so rows marked -1 are included.
            string sql = "select count(AdAdvert.ID)\n                                from AdAdvert \n                                where";
            if (adGroupId != null)
            {
                if (!sql.EndsWith("where")) { sql += " and "; }
                sql += " AdAdvert.AdGroupLocalID =" + adGroupId.Value;
            }
            else if (adPlanId != null)
            {
                if (!sql.EndsWith("where")) { sql += " and "; }
                sql += " AdAdvert.AdPlanLocalID = " + adPlanId.Value;
            }
            else if (adUserID != null)
            {
                sql += " AdAdvert.AdUserID =  " + adUserID.Value;
            }
            return dbConnection.QueryFirstOrDefault<long>(sql);
        }

        /// <summary>
        /// 获取创意的计划或者单元标题,并且判断创意是否公用
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public async Task<AdvertCommonModel> QueryCommonIdea(IList<long> ids, System.Threading.CancellationToken cancelToken)
        {
            // Scans the given adverts and reports, field by field, whether all of them share one
            // value, keeping that value where they do. The work runs on a thread-pool task and
            // stops early on cancellation or once no field is still shared. IsCancelled ends equal
            // to the token's state. With no ids or no matching rows every HasCommon flag stays
            // true and every value stays unset.
            return await Task.Run(() =>
            {
                // Every flag starts true and is only ever switched off, so a field stays common
                // until some row disagrees with the first row read.
                AdvertCommonModel commonModel = new AdvertCommonModel()
                {
                    HasCommonCaption = true,
                    HasCommonDescription1 = true,
                    HasCommonDescription2 = true,
                    HasCommonTargetUrl = true,
                    HasCommonDisplayUrl = true,
                    HasCommonMTargetUrl = true,
                    HasCommonMDisplayUrl = true,
                    HasCommonDeepLinkUrl = true,
                    HasCommonState = true,
                    HasCommonDisplayStatus = true,
                    HasCommonMDisplayStatus = true,
                    HasCommonAttribute = true,
                };
                // A token already cancelled skips all queries and returns the initial model with
                // IsCancelled true.
                if (!cancelToken.IsCancellationRequested)
                {
                    int idsLen = ids.Count;
                    using (var cmd = dbConnection.CreateCommand() as SQLiteCommand)
                    {
                        bool isFirst = true;
                        // IDs go in slices of 1000 per query. isFirst lives outside the loop, so
                        // rows in later slices are compared with the first row of the first slice.
                        for (int pie = 0; pie < idsLen; pie += 1000)
                        {
                            // Cancellation is checked before each slice, so a slice already
                            // running finishes reading its rows first.
                            if (cancelToken.IsCancellationRequested)
                            {
                                commonModel.IsCancelled = true;
                                break;
                            }
                            else
                            {
                                var idPiece = ids.Skip(pie).Take(1000);
                                DBHelper.DoIgnoreInterrupt(delegate
                                {
                                    // The IDs are longs joined with commas straight into the IN
                                    // list, and each slice replaces CommandText on the same
                                    // command.
                                    cmd.CommandText = $"select Caption,Description1,Description2,TargetUrl,DisplayUrl,MTargetUrl,MDisplayUrl,Status,DisplayStatus,MDisplayStatus,Attribute,DeepLinkUrl From AdAdvert " +
                                    $" Where id in ({idPiece.Join(",") })";
                                    using (var reader = cmd.ExecuteReader())
                                    {
                                        while (reader.Read())
                                        {
                                            // The first row read seeds every field. Example:
                                            // captions A, A and B over three rows keep Caption A
                                            // after the second row, then set it to null with
                                            // HasCommonCaption false at the third.
                                            if (isFirst)
                                            {
                                                isFirst = false;
                                                commonModel.Caption = DBHelper.SafeGetString(reader, 0);
                                                commonModel.Description1 = DBHelper.SafeGetString(reader, 1);
                                                commonModel.Description2 = DBHelper.SafeGetString(reader, 2);
                                                commonModel.TargetUrl = DBHelper.SafeGetString(reader, 3);
                                                commonModel.DisplayUrl = DBHelper.SafeGetString(reader, 4);
                                                commonModel.MTargetUrl = DBHelper.SafeGetString(reader, 5);
                                                commonModel.MDisplayUrl = DBHelper.SafeGetString(reader, 6);
                                                commonModel.Status = (EnableState?)DBHelper.SafeGetInt(reader, 7);
                                                commonModel.DisplayStatus = (IdeaDisplayStatus?)DBHelper.SafeGetInt(reader, 8);
                                                commonModel.MDisplayStatus = (IdeaMobileDisplayStatus?)DBHelper.SafeGetInt(reader, 9);
                                                commonModel.Attribute = (IdeaPreferenceType?)DBHelper.SafeGetInt(reader, 10);
                                                commonModel.DeepLinkUrl = DBHelper.SafeGetString(reader, 11);
                                            }
                                            else
                                            {
                                                if ((commonModel.HasCommonCaption) && commonModel.Caption != DBHelper.SafeGetString(reader, 0))
                                                {
                                                    commonModel.Caption = null;
                                                    commonModel.HasCommonCaption = false;
                                                }
                                                if (commonModel.HasCommonDescription1 && commonModel.Description1 != DBHelper.SafeGetString(reader, 1))
                                                {
                                                    commonModel.Description1 = null;
                                                    commonModel.HasCommonDescription1 = false;
                                                }
                                                if (commonModel.HasCommonDescription2 && commonModel.Description2 != DBHelper.SafeGetString(reader, 2))
                                                {
                                                    commonModel.Description2 = null;
                                                    commonModel.HasCommonDescription2 = false;
                                                }
                                                if (commonModel.HasCommonTargetUrl && commonModel.TargetUrl != DBHelper.SafeGetString(reader, 3))
                                                {
                                                    commonModel.TargetUrl = null;
                                                    commonModel.HasCommonTargetUrl = false;
                                                }
                                                if (commonModel.HasCommonDisplayUrl && commonModel.DisplayUrl != DBHelper.SafeGetString(reader, 4))
                                                {
                                                    commonModel.DisplayUrl = null;
                                                    commonModel.HasCommonDisplayUrl = false;
                                                }
                                                if (commonModel.HasCommonMTargetUrl && commonModel.MTargetUrl != DBHelper.SafeGetString(reader, 5))
                                                {
                                                    commonModel.MTargetUrl = null;
                                                    commonModel.HasCommonMTargetUrl = false;
                                                }
                                                if (commonModel.HasCommonMDisplayUrl && commonModel.MDisplayUrl != DBHelper.SafeGetString(reader, 6))
                                                {
                                                    commonModel.MDisplayUrl = null;
                                                    commonModel.HasCommonMDisplayUrl = false;
                                                }
                                                // Enum fields are compared by reading the new value
                                                // into the model and checking it against the saved
                                                // old one. When they differ, the field is nulled and
                                                // its flag cleared; when equal, the reassignment
                                                // changes nothing.
                                                if (commonModel.HasCommonState)
                                                {
                                                    var temp = commonModel.Status;
                                                    commonModel.Status = (EnableState?)DBHelper.SafeGetInt(reader, 7);
                                                    if (temp != commonModel.Status)
                                                    {
                                                        commonModel.Status = null;
                                                        commonModel.HasCommonState = false;
                                                    }
                                                }
                                                if (commonModel.HasCommonDisplayStatus)
                                                {
                                                    var temp = commonModel.DisplayStatus;
                                                    commonModel.DisplayStatus = (IdeaDisplayStatus?)DBHelper.SafeGetInt(reader, 8);
                                                    if (temp != commonModel.DisplayStatus)
                                                    {
                                                        commonModel.DisplayStatus = null;
                                                        commonModel.HasCommonDisplayStatus = false;
                                                    }
                                                }
                                                if (commonModel.HasCommonMDisplayStatus)
                                                {
                                                    var temp = commonModel.MDisplayStatus;
                                                    commonModel.MDisplayStatus = (IdeaMobileDisplayStatus?)DBHelper.SafeGetInt(reader, 9);
                                                    if (temp != commonModel.MDisplayStatus)
                                                    {
                                                        commonModel.MDisplayStatus = null;
                                                        commonModel.HasCommonMDisplayStatus = false;
                                                    }
                                                }
                                                if (commonModel.HasCommonAttribute)
                                                {
                                                    var temp = commonModel.Attribute;
                                                    commonModel.Attribute = (IdeaPreferenceType?)DBHelper.SafeGetInt(reader, 10);
                                                    if (temp != commonModel.Attribute)
                                                    {
                                                        commonModel.Attribute = null;
                                                        commonModel.HasCommonAttribute = false;
                                                    }
                                                }
                                                if (commonModel.HasCommonDeepLinkUrl && commonModel.DeepLinkUrl != DBHelper.SafeGetString(reader, 11))
                                                {
                                                    commonModel.DeepLinkUrl = null;
                                                    commonModel.HasCommonDeepLinkUrl = false;
                                                }
                                            }
                                        }
                                    }
                                },
                                delegate
                                {
                                    commonModel.IsCancelled = true;
                                });

                                // Once no flag is true no later row can change the result, so the
                                // remaining slices are skipped.
                                if (!(commonModel.HasCommonCaption || commonModel.HasCommonDescription1 || commonModel.HasCommonDescription2 ||
                                      commonModel.HasCommonTargetUrl || commonModel.HasCommonDisplayUrl || commonModel.HasCommonMTargetUrl || commonModel.HasCommonMDisplayUrl || commonModel.HasCommonState || commonModel.HasCommonDisplayStatus || commonModel.HasCommonMDisplayStatus || commonModel.HasCommonAttribute || commonModel.HasCommonDeepLinkUrl))
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                commonModel.IsCancelled = cancelToken.IsCancellationRequested;
                return commonModel;
            });
        }

        /// <summary>
        /// 根据创意Id列表获取简要创意列表
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="isKeepIdOrder"></param>
        /// <param name="isNeedQueryRpt"></param>
        /// <returns></returns>
        public ObservableCollection<Models.AdIdeaModel> FindItemsByIds(IEnumerable<long> ids, bool isKeepIdOrder = false, bool isNeedQueryRpt = false)
        {
            // Loads display models for the given advert IDs with plan and group titles, optionally
            // joined with AdAdvertRpt figures. By default rows come newest local ID first; with
            // isKeepIdOrder they follow the order of ids. Example: ids [9, 4, 7] return 9, 4, 7
            // with isKeepIdOrder and 9, 7, 4 without.
            int count = ids == null ? 0 : ids.Count();
            IEnumerable<Models.AdIdeaModel> newItems = null;

            // Placeholders: {0} adds the report columns and {1} the report join when
            // isNeedQueryRpt is set, {2} is the joined ID list, and {3} is the ordering, left
            // empty when the caller's order is kept.
            string sql = string.Format(@"select AdAdvert.ID,AdAdvert.AdPlanLocalID ,AdAdvert.AdGroupLocalID ,AdGroup.Title as GroupTitle,AdAdvert.AdPlanID ,AdPlan.Title as PlanTitle ,RejectCause,MRejectCause,
                                    AdPlan.Device,AdAdvert.AdGroupID ,AdAdvert.AdAdvertID ,AdAdvert.AdUserID ,AdAdvert.Caption,AdAdvert.CaptionBackup,AdAdvert.Description1,AdAdvert.Attribute,AdAdvert.AttributeBackup,
                                    AdAdvert.Description1Backup,AdAdvert.Description2,AdAdvert.Description2Backup,AdAdvert.TargetUrl ,AdAdvert.TargetUrlBackup ,AdAdvert.DisplayUrl ,AdAdvert.DeepLinkUrl,AdAdvert.DeepLinkUrlBackup,
                                    AdAdvert.DisplayUrlBackup ,AdAdvert.MTargetUrl ,AdAdvert.MTargetUrlBackup ,AdAdvert.MDisplayUrl ,AdAdvert.MDisplayUrlBackup ,AdAdvert.Status,AdAdvert.DisplayStatus,AdAdvert.MDisplayStatus,
                                    AdAdvert.StatusBackup ,AdAdvert.LocalStatus ,AdAdvert.IsError,AdAdvert.Errors,AdAdvert.LocalUpdateTime,AdAdvert.Repeat,AdAdvert.RepeatBackup {0}
                                from AdAdvert 
                                left join  AdGroup  on AdAdvert.AdGroupLocalID = AdGroup.ID
                                left join AdPlan on AdAdvert.AdPlanLocalID = AdPlan.ID
                                {1}
                                where AdAdvert.ID in ({2}) {3}",
                                isNeedQueryRpt ? ",AdAdvertRpt.TotalCost,AdAdvertRpt.Views,AdAdvertRpt.Clicks,AdAdvertRpt.Ctr,AdAdvertRpt.CPC " : string.Empty,
                                isNeedQueryRpt ? " left join AdAdvertRpt on AdAdvertRpt.AdAdvertID=AdAdvert.AdAdvertID " : string.Empty,
                                ids.Join(),
                                isKeepIdOrder ? string.Empty : "order by AdAdvert.ID desc");
            // Dapper's Query buffers by default, so the nested loops below can enumerate result
            // once per ID.
            var result = dbConnection.Query<Models.AdIdeaModel>(sql);
            if (isKeepIdOrder)
            {
                var list = new List<Models.AdIdeaModel>(count);
                foreach (var id in ids)
                {
                    // For each requested ID the first matching row is taken. IDs with no row are
                    // skipped, and an ID repeated in ids adds the same object again. The scan
                    // costs one pass over result per ID.
                    foreach (var item in result)
                    {
                        if (item.ID == id)
                        {
                            list.Add(item);
                            break;
                        }
                    }
                }
                newItems = list;
            }
            else
            {
                newItems = result;
            }
            return new ObservableCollection<Models.AdIdeaModel>(newItems);
        }

        /// <summary>
        /// 根据userid获取创意
        /// </summary>
        /// <param name="adUserID"></param>
        /// <returns></returns>
        public Task<IEnumerable<Models.AdAdvert>> FindItemsAsync(long adUserID)
        {
            // Async counterpart of FindItems(long), with the same user ID check.
            CommonHelper.ValidateAdUserID(adUserID);

            return FindItemsAsync(options =>
                options.Where($"{nameof(Models.AdAdvert.AdUserID)}=@AdUserID")
                .WithParameters(new { AdUserID = adUserID }));
        }

        /// <summary>
        /// 获取计划/组下的创意列表包含计划和组
        /// </summary>
        /// <param name="planLocalIDs"></param>
        /// <param name="groupLocalIDs"></param>
        /// <returns></returns>
        public IEnumerable<Models.AdModel> FindItems(IEnumerable<long> planLocalIDs, IEnumerable<long> groupLocalIDs)
        {
            //如果计划/组都为空或者长度为0
            if ((planLocalIDs == null || planLocalIDs.Count() == 0) && (groupLocalIDs == null || groupLocalIDs.Count() == 0))
            {
                // Returns null, not an empty list, when neither plan nor group IDs are given, so
                // callers must check for null.
                return null;
            }

            // p:计划表，g:组表，ad:创意表
            string[] fields = new string[]
            {
                   "p.ID as AdPlanLocalID", "p.AdPlanID", "p.Title as AdPlanTitle", "p.ExpAmt", "p.Device","p.Region","p.IsSearchLocation",
                    "p.Schedule", "p.Negativewords as AdPlanNegativewords", "p.ExactNegativewords as AdPlanExactNegativewords","p.MPercent as AdPlanMPercent",
                       "p.Status as AdPlanStatus","p.Status as AdPlanStatus","p.StartDate","p.EndDate",
                       "g.ID as AdGroupLocalID", "g.AdGroupID", "g.Title as AdGroupTitle","g.Price as AdGroupPrice", "g.Negativewords as AdGroupNegativewords","g.ExactNegativewords as AdGroupExactNegativewords","g.Status as AdGroupStatus",
                       "ad.ID as AdAdvertLocalID", "ad.AdAdvertID", "ad.Caption","ad.Description1", "ad.Description2","ad.DisplayUrl", "ad.TargetUrl", "ad.MDisplayUrl", "ad.MTargetUrl","ad.Status as AdAdvertStatus"
            };

            //根据计划id或者组id查询创意
            var sqlTemplate = @"Select {0} From AdPlan AS p 
                                   LEFT JOIN AdGroup AS g ON g.AdPlanLocalID = p.ID
                                   LEFT JOIN AdAdvert AS ad ON ad.AdGroupLocalID = g.ID
                                   where {1}
                                   ORDER BY p.ID DESC,g.ID DESC,ad.ID DESC";

            // Plan IDs are queried first, then group IDs, with results appended to one list. The
            // joins are LEFT JOINs from AdPlan, so a plan without groups or a group without
            // adverts still yields a row with the missing columns null.
            var result = new List<Models.AdModel>();

            if (planLocalIDs != null && planLocalIDs.Count() > 0)
            {
                StringBuilder sbWhereUpdate = new StringBuilder();
                // IDs are sorted descending and handed to CommonHelper.BatchProcess with a size of
                // 500. Dapper expands @PlanLocalIDs into one parameter per ID in each slice.
                var queryList = planLocalIDs.OrderByDescending(k => k);
                sbWhereUpdate.Append($"p.ID in @PlanLocalIDs");

                CommonHelper.BatchProcess(queryList, list =>
                {
                    //拼凑sql语句
                    var sql = string.Format(sqlTemplate, fields.Join(","), sbWhereUpdate.ToString());

                    result.AddRange(dbConnection.Query<Models.AdModel>(sql, new { PlanLocalIDs = list }));
                }, 500);
            }

            if (groupLocalIDs != null && groupLocalIDs.Count() > 0)
            {
                StringBuilder sbWhereUpdate = new StringBuilder();
                var queryList = groupLocalIDs.OrderByDescending(k => k);
                sbWhereUpdate.Append($"g.ID in @GroupLocalIDs");

                CommonHelper.BatchProcess(queryList, list =>
                {
                    //拼凑sql语句
                    var sql = string.Format(sqlTemplate, fields.Join(","), sbWhereUpdate.ToString());

                    result.AddRange(dbConnection.Query<Models.AdModel>(sql, new { GroupLocalIDs = list }));
                }, 500);

                // Repeated rows are merged only after group IDs are queried, as decided by
                // Models.AdModel's equality, since a group whose plan was also requested comes
                // back from both queries.
                result = result.Distinct().ToList();
            }

            return result;
        }

        /// <summary>
        /// 查询要进行同步本地创意集合数据
        /// </summary>
        /// <param name="adUserID">用户id</param>
        /// <param name="adPlanLocalIDs">计划本地id</param>
        /// <param name="adGroupLocalIDs">单元本地id</param>
        /// <param name="advertLocalIDs">创意本地id</param>
        /// <returns></returns>
        public List<Models.SimpleAdvertUpdateModel> FindUpdateItems(long adUserID, IList<long> adPlanLocalIDs, IList<long> adGroupLocalIDs, IList<long> advertLocalIDs)
        {
            //这些条件至少需要有一个
            if ((adPlanLocalIDs == null || adPlanLocalIDs.Count == 0) &&  //计划本地id，单元本地id,创意本地id 3个条件至少需要有一个条件不为空
                (adGroupLocalIDs == null || adGroupLocalIDs.Count == 0) && (advertLocalIDs == null || advertLocalIDs.Count == 0))
            {
                // Returns null when all three ID lists are empty. Otherwise only the first
                // non-empty list is used, in the order plan, group, advert, and the others are
                // ignored.
                return null;
            }

            List<Models.SimpleAdvertUpdateModel> result = new List<Models.SimpleAdvertUpdateModel>();
            // Only rows with LocalStatus -1, 1 or 2 are returned, so synced rows at 0 and rows
            // with a NULL status are left out.
            string operationFmt = "Select ID,AdGroupLocalID,LocalStatus,IsError From {0} Where {1} Order By AdGroupLocalID Asc";//获取需要同步的创意列表
            if (adPlanLocalIDs != null && adPlanLocalIDs.Count > 0)
            {
                // Formatting happens twice. The first Format inserts the table name and a clause
                // that still contains {0}, since text inside an argument is not parsed. The second
                // Format, inside the batch, fills that {0} with the slice's IDs. Example: slice
                // {3, 8} gives Where AdPlanLocalID in (3,8) And LocalStatus in(-1,1,2) Order By
                // AdGroupLocalID Asc.
                var sql = string.Format(operationFmt, TableName, "AdPlanLocalID in ({0}) And LocalStatus in(-1,1,2)");
                CommonHelper.BatchProcess(adPlanLocalIDs, splitList =>
                {
                    // Each batch query orders its own rows by AdGroupLocalID, so with several
                    // batches the combined list is sorted only within each batch.
                    result.AddRange(dbConnection.Query<Models.SimpleAdvertUpdateModel>(string.Format(sql, splitList.Join(","))));
                }, 20000);

                return result;
            }
            else if (adGroupLocalIDs != null && adGroupLocalIDs.Count > 0)
            {
                var sql = string.Format(operationFmt, TableName, "AdGroupLocalID in ({0}) And LocalStatus in(-1,1,2)");
                CommonHelper.BatchProcess(adGroupLocalIDs, splitList =>
                {
                    result.AddRange(dbConnection.Query<Models.SimpleAdvertUpdateModel>(string.Format(sql, splitList.Join(","))));
                }, 20000);

                return result;
            }
            else if (advertLocalIDs != null && advertLocalIDs.Count > 0)
            {
                var sql = string.Format(operationFmt, TableName, "ID in ({0}) And LocalStatus in(-1,1,2)");
                CommonHelper.BatchProcess(advertLocalIDs, splitList =>
                {
                    result.AddRange(dbConnection.Query<Models.SimpleAdvertUpdateModel>(string.Format(sql, splitList.Join(","))));
                }, 20000);

                return result;
            }

            return null;
        }

        public List<Models.AdAdvert> FindUpdateItems(IList<long> ids)
        {
            // Loads full rows for the given local IDs in one query, with no batching and no
            // LocalStatus filter.
            string sql = string.Format("Select * From {0} Where ID in({1})", TableName, ids.Join());

            return dbConnection.Query<Models.AdAdvert>(sql).ToList();
        }

        public List<object> FindErrors(IList<long> ids)
        {
            List<object> result = new List<object>();

            // Uses the same two-step formatting as FindUpdateItems and returns Dapper dynamic rows
            // with Caption, Errors and IsError for each ID found, in batches of 20000.
            var sqlFmt = string.Format("Select Caption,Errors,IsError From {0} Where {1}", TableName, "ID in ({0})");
            CommonHelper.BatchProcess(ids, splitList =>
            {
                result.AddRange(dbConnection.Query(string.Format(sqlFmt, splitList.Join(","))));
            }, 20000);

            return result;
        }

        /// <summary>
        /// 根据创意中的数据异步查询列表,AdVertModel中的不为null的KeyValue将合并共同查询条件
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public Task<IEnumerable<Models.AdAdvert>> FindItemsAsync(Models.AdAdvert entity)
        {
            //创意列表查询条件语句
            var sbWhereQueryListDynamic = new StringBuilder();
            // Always filters on AdUserID. It adds ID or AdAdvertID when non-zero and Caption when
            // non-empty, and Dapper binds each @name from the entity property of that name.
            // Example: an entity with AdUserID 12 and Caption X gives AdUserID=@AdUserID And
            // Caption=@Caption.
            sbWhereQueryListDynamic.Append(" AdUserID=@AdUserID");
            if (entity.ID != 0)
            {
                sbWhereQueryListDynamic.Append(" And ID=@ID");
            }
            if (entity.AdAdvertID != 0)
            {
                sbWhereQueryListDynamic.Append($" And AdAdvertID=@AdAdvertID");
            }
            if (!string.IsNullOrEmpty(entity.Caption))
            {
                sbWhereQueryListDynamic.Append(" And Caption=@Caption");
            }
            //根据用户id查询当前用户下的所有创意
            var sql = $"Select * From {TableName} Where {sbWhereQueryListDynamic.ToString()} Order By ID Desc";
            return dbConnection.QueryAsync<Models.AdAdvert>(sql, entity);
        }

        /// <summary>
        /// 根据创意中的AdUserID 获取创意Idea模型，包含计划名和组名称和计划的设备信息以及一定的创意信息
        /// </summary>
        /// <param name="model">AdModel中不为0的ID将合并共同查询条件</param>
        /// <returns></returns>
        public Task<IEnumerable<Models.AdIdeaModel>> FindItemsAsync(Models.AdModel model)
        {
            //计划多表联查字段
            string[] fields = new string[]
            {
                "p.Title as PlanTitle", "p.Device as Device","g.Title as GroupTitle","ad.*"        // 连表查询    p : 计划表   g : 组表  ad : 创意表
            };

            //创意查询条件集合
            var sbWhereQueryListDynamic = new StringBuilder("ad.AdUserID=@AdUserID");

            //创意本地id,组本地id,计划本地id条件同时存在
            if (model.AdPlanLocalID != 0)
            {
                // A non-zero plan local ID filters through the joined plan. The group, local
                // advert and server advert IDs below are added the same way, all combined with the
                // user filter.
                sbWhereQueryListDynamic.Append(" And p.ID=@AdPlanLocalID");
            }
            if (model.AdGroupLocalID != 0)
            {
                sbWhereQueryListDynamic.Append(" And g.ID=@AdGroupLocalID");
            }
            if (model.AdAdvertLocalID != 0)
            {
                sbWhereQueryListDynamic.Append(" And ad.ID=@AdAdvertLocalID");
            }
            if (model.AdAdvertID != 0) { sbWhereQueryListDynamic.Append(" And ad.AdAdvertID=@AdAdvertID"); }

            //创意列表查询语句
            var sql = $@"Select {fields.Join()} From AdPlan AS p 
                                        Inner JOIN AdGroup AS g ON g.AdPlanLocalID = p.ID
                                        Inner JOIN AdAdvert AS ad ON ad.AdGroupLocalID = g.ID
                                        where {sbWhereQueryListDynamic.ToString()}
                                        ORDER BY ad.ID DESC";

            // Inner joins return only adverts whose group and plan rows exist, with plan title,
            // device and group title added to every advert column, newest local ID first. Dapper
            // fills each @ value from the model property of that name.
            return dbConnection.QueryAsync<Models.AdIdeaModel>(sql, model);
        }

        /// <summary>
        /// 根据创意中的AdUserID 获取创意Idea模型，包含计划名和组名称和计划的设备信息以及一定的创意信息
        /// </summary>
        /// <param name="model">AdIdeaModel中不为空的单元本地id、创意id和标题将合并共同查询条件</param>
        /// <returns></returns>
        public Models.AdIdeaModel Find(Models.AdIdeaModel model)
        {
            //计划多表联查字段
            string[] fields = new string[]
            {
                "p.Title as PlanTitle", "p.Device as Device","g.Title as GroupTitle","ad.*"        // 联表查询    p : 计划表   g : 组表  ad : 创意表
            };

            //创意查询条件集合
            var values = new List<string>();

            // Finds one advert of the user that is not marked -1, narrowed by any set group local
            // ID, server advert ID and non-blank caption, using the shared command. Matches come
            // newest local ID first. It returns the first whose IsError is null or false,
            // otherwise the first match, and null when nothing matches.
            if (model.AdGroupLocalID != 0)
            {
                values.Add("g.ID=@AdGroupLocalID");
                dbCmd.Parameters.AddWithValue("@AdGroupLocalID", model.AdGroupLocalID);
            }
            if (model.AdAdvertID != 0)
            {
                values.Add("ad.AdAdvertID=@AdAdvertID");
                dbCmd.Parameters.AddWithValue("@AdAdvertID", model.AdAdvertID);
            }
            if (!string.IsNullOrWhiteSpace(model.Caption))
            {
                values.Add("ad.Caption=@Caption");
                dbCmd.Parameters.AddWithValue("@Caption", model.Caption);
            }
            values.Add("ad.AdUserID = @AdUserID");
            // LocalStatus!=-1 is NULL when the status is NULL, so rows without a status are not
            // returned.
            values.Add("ad.LocalStatus!=-1");

            //创意列表查询语句
            var sql = $@"Select {string.Join(",", fields)} From AdPlan AS p 
                                        Inner JOIN AdGroup AS g ON g.AdPlanLocalID = p.ID
                                        Inner JOIN AdAdvert AS ad ON ad.AdGroupLocalID = g.ID
                                        where {string.Join(" And ", values)}
                                        ORDER BY ad.ID DESC";
            dbCmd.CommandText = sql;
            dbCmd.Parameters.AddWithValue("@AdUserID", model.AdUserID);
            using (var reader = dbCmd.ExecuteReader())
            {
                // Every matching row is read before choosing, so a broad model, such as one with
                // only AdUserID set, reads all of the user's adverts.
                var items = reader.Parse<Models.AdIdeaModel>().ToList();
                if (items != null && items.Count() > 0)
                {
                    var adv = items.FirstOrDefault(p => p.AdAdvertID != 0 && (!p.IsError.HasValue || !p.IsError.Value) || (!p.IsError.HasValue || !p.IsError.Value));
                    if (adv != null)
                        return adv;

                    return items.FirstOrDefault();
                }
            }

            return null;
        }

        /// <summary>
        /// Disposes only the shared command made in the constructor and does not recreate it.
        /// </summary>
        public override void Dispose()
        {
            dbCmd?.Dispose();
        }
    }
}

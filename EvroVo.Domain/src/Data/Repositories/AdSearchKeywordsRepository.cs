/*
 * Reads and writes keyword rows of the AdSearchKeywords table in a SQLite database, using paired
 * Backup columns and a LocalStatus marker so that local edits can be tracked and undone. Rows
 * enter through the online bulk inserter, which copies each value into its Backup column and sets
 * LocalStatus 0, or through Insert and the local bulk inserter, which default or set LocalStatus
 * to 1. UpdatePart, UpdateExist and the bulk updater change rows afterwards; UpdateBackup and
 * UpdateTagBackup copy current values into the Backup columns; Restore copies Backup values back
 * and deletes LocalStatus 1 rows. BulkDeleteByGroupLocalIDs marks rows that carry an online ID
 * with LocalStatus -1 and removes the others, and FindExist, FindCountExist and Find skip -1 rows.
 * Several methods reuse one SQLiteCommand made in the constructor, while the bulk helpers and most
 * queries build their own commands or go through Dapper on the inherited connection.
 */
#region Using
using Dapper;
using NewLife;
using Dapper.FastCrud;
using EvroVo.Common.Utils;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
#endregion

namespace EvroVo.Domain.Data.Repositories
{
    /// <summary>
    /// Repository for the keyword table. It relies on RepositoryBase for the dbConnection field and
    /// for the option-based FindItems and FindItemsAsync overloads called below. It adds
    /// hand-written SQL for bulk inserts and updates, local edit tracking, duplicate checks, and
    /// joined queries against AdPlan, AdGroup and AdSearchKeywordsRpt.
    /// </summary>
    public class AdSearchKeywordsRepository : RepositoryBase<AdSearchKeywords>, IAdSearchKeywordsRepository
    {
        #region 成员
        /// <summary>
        /// 表名称
        /// </summary>
        public const string TableName = "AdSearchKeywords";

        /// <summary>
        /// 数据库连接指令
        /// </summary>
        private SQLiteCommand dbCmd;

        /// <summary>
        /// 构造函数
        /// </summary>
        public AdSearchKeywordsRepository(IDbConnection connection)
            : base(connection)
        {
            // Builds the single command reused by Insert, UpdatePart, UpdateExist, UpdateBackup,
            // BatchUpdateAdGroupID, Delete, UpdateTagBackup, FindExist, FindCountExist and Find.
            // Each of these sets CommandText before it runs, and Dispose releases the command. The
            // cast yields null when the connection does not create a SQLiteCommand.
            dbCmd = connection.CreateCommand() as SQLiteCommand;
        }
        #endregion

        #region 批量插入,修改
        /// <summary>
        /// 获取批量插入(本地)
        /// </summary>
        public IBulkInsert<AdSearchKeywords> GetBulkInsertByLocal()
        {
            // The LocalStatus column gets the literal 1, so every row from this inserter counts as
            // added locally and is deleted by Restore. LocalUpdateTime is formatted into the SQL
            // text once, when this method runs, so every row written through one inserter gets
            // that same timestamp. The trailing SELECT last_insert_rowid() returns the new row's
            // local ID.
            string sql = $@"INSERT INTO AdSearchKeywords
                        (AdPlanLocalID, AdGroupLocalID, AdPlanID, AdGroupID,AdSearchKeywordsID, AdUserID, Keyword, MatchType, Price,  
                        Url, MUrl, Status,  DisplayStatus, MDisplayStatus,  LocalStatus,Tag,TagStatus,DeepLinkUrl,
                        IsError,Errors,KeywordByteLength,LocalUpdateTime,UnpopularWordsTag)
                        VALUES(@AdPlanLocalID, @AdGroupLocalID, @AdPlanID, @AdGroupID,@AdSearchKeywordsID, @AdUserID, @Keyword, @MatchType, @Price,
                        @Url, @MUrl, @Status, @DisplayStatus, @MDisplayStatus, 1,@Tag,@TagStatus,@DeepLinkUrl,
                        @IsError,@Errors,@KeywordByteLength,'{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}',@UnpopularWordsTag);SELECT last_insert_rowid();";

            // A separate command is created instead of using dbCmd, so the inserter keeps its own
            // text and parameters and later calls on the shared command do not disturb it.
            SQLiteCommand cmd = dbConnection.CreateCommand() as SQLiteCommand;
            cmd.CommandText = sql;
            // The order of these Add calls fixes each parameter's position in the collection. The
            // indices in paramPartial below depend on that order, so a column must be added here
            // and in the filler at the same position.
            cmd.Parameters.Add(new SQLiteParameter("@AdPlanLocalID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdGroupLocalID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdPlanID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdGroupID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdSearchKeywordsID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdUserID"));
            cmd.Parameters.Add(new SQLiteParameter("@Keyword"));
            cmd.Parameters.Add(new SQLiteParameter("@MatchType"));
            cmd.Parameters.Add(new SQLiteParameter("@Price"));
            cmd.Parameters.Add(new SQLiteParameter("@Url"));
            cmd.Parameters.Add(new SQLiteParameter("@MUrl"));
            cmd.Parameters.Add(new SQLiteParameter("@Status"));
            cmd.Parameters.Add(new SQLiteParameter("@DisplayStatus"));
            cmd.Parameters.Add(new SQLiteParameter("@MDisplayStatus"));
            cmd.Parameters.Add(new SQLiteParameter("@Tag"));
            cmd.Parameters.Add(new SQLiteParameter("@TagStatus"));
            cmd.Parameters.Add(new SQLiteParameter("@DeepLinkUrl"));
            cmd.Parameters.Add(new SQLiteParameter("@IsError"));
            cmd.Parameters.Add(new SQLiteParameter("@Errors"));
            cmd.Parameters.Add(new SQLiteParameter("@KeywordByteLength"));
            cmd.Parameters.Add(new SQLiteParameter("@UnpopularWordsTag"));

            // Copies one entity into the prepared parameters by position before each row is
            // written. Index 0 is AdPlanLocalID and index 20 is UnpopularWordsTag, matching the
            // Add calls above.
            var paramPartial = new Action<SQLiteParameterCollection, AdSearchKeywords>((parameters, keyword) =>
             {
                 parameters[0].Value = keyword.AdPlanLocalID;
                 parameters[1].Value = keyword.AdGroupLocalID;
                 parameters[2].Value = keyword.AdPlanID;
                 parameters[3].Value = keyword.AdGroupID;
                 parameters[4].Value = keyword.AdSearchKeywordsID;
                 parameters[5].Value = keyword.AdUserID;
                 parameters[6].Value = keyword.Keyword;
                 parameters[7].Value = keyword.MatchType;
                 parameters[8].Value = keyword.Price;
                 // Null Url and MUrl are written as empty strings. Other nullable properties are
                 // passed through unchanged.
                 parameters[9].Value = keyword.Url ?? "";
                 parameters[10].Value = keyword.MUrl ?? "";
                 parameters[11].Value = keyword.Status;
                 parameters[12].Value = keyword.DisplayStatus;
                 parameters[13].Value = keyword.MDisplayStatus;
                 parameters[14].Value = keyword.Tag;
                 parameters[15].Value = keyword.TagStatus;
                 parameters[16].Value = keyword.DeepLinkUrl;
                 parameters[17].Value = keyword.IsError;
                 parameters[18].Value = keyword.Errors;
                 // KeywordByteLength is always recomputed from Keyword with GetUnicodeLength, so
                 // any value already on the entity is ignored.
                 parameters[19].Value = keyword.Keyword.GetUnicodeLength();
                 parameters[20].Value = keyword.UnpopularWordsTag;
             });

            // The builder receives the parameterised command and the per-entity filler. It uses
            // its default transaction setting, unlike the online inserter, which passes tran:
            // false.
            return DBBulkProcessor<AdSearchKeywords>.BuildBulkInserter(cmd, paramPartial);
        }

        /// <summary>
        /// 获取批量更新
        /// </summary>
        public IBulkUpdate<AdSearchKeywords> GetBulkUpdater(IEnumerable<string> updateFilds, IEnumerable<string> whereFields = null)
        {
            #region Sql
            // Builds the SET list from the requested column names. For example, updateFilds
            // [Price, Status] gives "UPDATE AdSearchKeywords Set  Price=@Price, Status=@Status,"
            // before the trailing comma is cut.
            StringBuilder tempSql = new StringBuilder($@"UPDATE AdSearchKeywords Set ");
            foreach (var field in updateFilds)
            {
                tempSql.Append($" {field}=@{field},");
            }
            // Drops the last character, which is the comma after the final field, when at least
            // one field was given.
            tempSql.Remove(tempSql.Length - 1, 1);
            tempSql.Append($" Where ");
            // When no key columns are given, rows are matched by the local primary key ID.
            if (whereFields == null || whereFields.Count() == 0)
                whereFields = new List<string> { "ID" };
            // Key columns are joined with "and". For example, [AdGroupLocalID, Keyword] gives "
            // AdGroupLocalID=@AdGroupLocalID  and  Keyword=@Keyword ".
            tempSql.Append(string.Join(" and ", whereFields.Select(filed => $" {filed}=@{filed} ")));
            #endregion

            #region Command
            var cmd = dbConnection.CreateCommand() as SQLiteCommand;
            cmd.CommandText = tempSql.ToString();
            // Maps each column name to its parameter's index in cmd.Parameters. Update fields take
            // 0 to n-1 in list order, and key fields follow. For example, [Price, Status] with the
            // default key gives Price 0, Status 1 and ID 2.
            Dictionary<string, int> paraIndexMap = new Dictionary<string, int>();
            for (int i = 0; i < updateFilds.Count(); i++)
            {
                cmd.Parameters.Add(new SQLiteParameter($"@{updateFilds.ElementAt(i)}"));
                paraIndexMap.Add(updateFilds.ElementAt(i), i);
            }
            // Key parameters are appended after the update parameters. A name that is in both
            // lists makes Dictionary.Add throw an ArgumentException, so the two lists must not
            // share a column.
            for (int i = 0; i < whereFields.Count(); i++)
            {
                cmd.Parameters.Add(new SQLiteParameter($"@{whereFields.ElementAt(i)}"));
                paraIndexMap.Add(whereFields.ElementAt(i), cmd.Parameters.Count - 1);
            }
            #endregion

            #region ParaAction
            // Sets the parameter of one named column from the entity. It looks up the position in
            // paraIndexMap and reads the property that matches the name, so it is called once per
            // column for each entity.
            var paramPartial = new Action<SQLiteParameterCollection, AdSearchKeywords, string>((Parameters, entity, filed) =>
           {
               switch (filed)
               {
                   case "ID": Parameters[paraIndexMap[filed]].Value = entity.ID; break;
                   case "AdSearchKeywordsID": Parameters[paraIndexMap[filed]].Value = entity.AdSearchKeywordsID; break;
                   case "AdGroupID": Parameters[paraIndexMap[filed]].Value = entity.AdGroupID; break;
                   case "AdGroupLocalID": Parameters[paraIndexMap[filed]].Value = entity.AdGroupLocalID; break;
                   case "AdPlanID": Parameters[paraIndexMap[filed]].Value = entity.AdPlanID; break;
                   case "AdPlanLocalID": Parameters[paraIndexMap[filed]].Value = entity.AdPlanLocalID; break;
                   case "AdUserID": Parameters[paraIndexMap[filed]].Value = entity.AdUserID; break;
                   case "Keyword": Parameters[paraIndexMap[filed]].Value = entity.Keyword; break;
                   // As in the inserters, the byte length comes from the current Keyword, not from
                   // the entity's KeywordByteLength property.
                   case "KeywordByteLength": Parameters[paraIndexMap[filed]].Value = entity.Keyword.GetUnicodeLength(); break;
                   case "KeywordBackup": Parameters[paraIndexMap[filed]].Value = entity.KeywordBackup; break;
                   case "MatchType": Parameters[paraIndexMap[filed]].Value = entity.MatchType; break;
                   case "MatchTypeBackup": Parameters[paraIndexMap[filed]].Value = entity.MatchTypeBackup; break;
                   case "Price": Parameters[paraIndexMap[filed]].Value = entity.Price; break;
                   case "PriceBackup": Parameters[paraIndexMap[filed]].Value = entity.PriceBackup; break;
                   case "Url": Parameters[paraIndexMap[filed]].Value = entity.Url; break;
                   case "UrlBackup": Parameters[paraIndexMap[filed]].Value = entity.UrlBackup; break;
                   case "MUrl": Parameters[paraIndexMap[filed]].Value = entity.MUrl; break;
                   case "MUrlBackup": Parameters[paraIndexMap[filed]].Value = entity.MUrlBackup; break;
                   case "DeepLinkUrl": Parameters[paraIndexMap[filed]].Value = entity.DeepLinkUrl; break;
                   case "DeepLinkUrlBackup": Parameters[paraIndexMap[filed]].Value = entity.DeepLinkUrlBackup; break;
                   case "Score": Parameters[paraIndexMap[filed]].Value = entity.Score; break;
                   case "MScore": Parameters[paraIndexMap[filed]].Value = entity.MScore; break;
                   case "MinPrice": Parameters[paraIndexMap[filed]].Value = entity.MinPrice; break;
                   case "LeftPrice": Parameters[paraIndexMap[filed]].Value = entity.LeftPrice; break;
                   case "Left3Price": Parameters[paraIndexMap[filed]].Value = entity.Left3Price; break;
                   case "Status": Parameters[paraIndexMap[filed]].Value = entity.Status; break;
                   case "StatusBackup": Parameters[paraIndexMap[filed]].Value = entity.StatusBackup; break;
                   case "Tag": Parameters[paraIndexMap[filed]].Value = entity.Tag; break;
                   case "TagBackup": Parameters[paraIndexMap[filed]].Value = entity.TagBackup; break;
                   case "TagStatus": Parameters[paraIndexMap[filed]].Value = entity.TagStatus; break;
                   case "DisplayStatus": Parameters[paraIndexMap[filed]].Value = entity.DisplayStatus; break;
                   case "MDisplayStatus": Parameters[paraIndexMap[filed]].Value = entity.MDisplayStatus; break;
                   case "LocalStatus": Parameters[paraIndexMap[filed]].Value = entity.LocalStatus; break;
                   case "IsError": Parameters[paraIndexMap[filed]].Value = entity.IsError; break;
                   case "Errors": Parameters[paraIndexMap[filed]].Value = entity.Errors; break;
                   case "IsWildcard": Parameters[paraIndexMap[filed]].Value = entity.IsWildcard; break;
                   case "WildcardCause": Parameters[paraIndexMap[filed]].Value = entity.WildcardCause; break;
                   case "RejectCause": Parameters[paraIndexMap[filed]].Value = entity.RejectCause; break;
                   case "MRejectCause": Parameters[paraIndexMap[filed]].Value = entity.MRejectCause; break;
                   case "LocalUpdateTime": Parameters[paraIndexMap[filed]].Value = entity.LocalUpdateTime; break;
                   case "UnpopularWordsTag": Parameters[paraIndexMap[filed]].Value = entity.UnpopularWordsTag; break;
                   case "UnpopularWordsTagBackup": Parameters[paraIndexMap[filed]].Value = entity.UnpopularWordsTagBackup; break;
                   // A name with no case here leaves its parameter's value unchanged. Every column
                   // passed in updateFilds or whereFields therefore needs a case above.
                   default: break;
               }
           });
            #endregion

            // The builder receives the command, the per-column filler and both name lists.
            return DBBulkProcessor<AdSearchKeywords>.BuildBulkUpdater(cmd, paramPartial, updateFilds, whereFields);
        }

        /// <summary>
        /// 获取批量插入(线上)
        /// </summary>
        public IBulkInsert<AdSearchKeywords> GetBulkInsertByOnline()
        {
            // Each Backup column receives the same parameter as its current column (for example
            // @Keyword twice), so a row loaded from online starts with identical current and
            // backup values. Restore would then leave it unchanged. LocalStatus is fixed at 0,
            // IsError at 0 and Errors at null. The timestamp is formatted once when the inserter
            // is built. No row ID is selected back.
            string sql = $@"INSERT INTO AdSearchKeywords
                        (AdPlanLocalID, AdGroupLocalID, AdPlanID, AdGroupID, AdSearchKeywordsID, AdUserID, Keyword, KeywordBackup, MatchType, MatchTypeBackup, Price, PriceBackup, 
                        Url, UrlBackup, MUrl, MUrlBackup, Score, MScore, MinPrice, LeftPrice, Left3Price, Status, StatusBackup, DisplayStatus, MDisplayStatus,RejectCause,MRejectCause,IsWildcard,WildcardCause,LocalStatus,Tag,TagBackup,DeepLinkUrl,DeepLinkUrlBackup,
                        IsError,Errors,KeywordByteLength,LocalUpdateTime,UnpopularWordsTag,UnpopularWordsTagBackup)
                        VALUES(@AdPlanLocalID, @AdGroupLocalID, @AdPlanID, @AdGroupID, @AdSearchKeywordsID, @AdUserID, @Keyword,@Keyword, @MatchType, @MatchType, @Price, @Price,
                        @Url,@Url, @MUrl, @MUrl, @Score, @MScore, @MinPrice, @LeftPrice, @Left3Price, @Status, @Status, @DisplayStatus, @MDisplayStatus,@RejectCause,@MRejectCause,@IsWildcard,@WildcardCause, 0,@Tag,@Tag,@DeepLinkUrl,@DeepLinkUrl,
                        0,null,@KeywordByteLength,'{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}', @UnpopularWordsTag,@UnpopularWordsTag);";

            // A separate command, as in the local inserter, so the bulk insert keeps its own text
            // and parameters apart from dbCmd.
            SQLiteCommand cmd = dbConnection.CreateCommand() as SQLiteCommand;
            cmd.CommandText = sql;
            // This Add order differs from the local inserter: AdSearchKeywordsID is at index 0 and
            // AdPlanLocalID at index 1. The filler below uses the same order, and SQLite binds the
            // values to the SQL by parameter name.
            cmd.Parameters.Add(new SQLiteParameter("@AdSearchKeywordsID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdPlanLocalID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdGroupLocalID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdPlanID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdGroupID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdUserID"));
            cmd.Parameters.Add(new SQLiteParameter("@Keyword"));
            cmd.Parameters.Add(new SQLiteParameter("@MatchType"));
            cmd.Parameters.Add(new SQLiteParameter("@Price"));
            cmd.Parameters.Add(new SQLiteParameter("@Url"));
            cmd.Parameters.Add(new SQLiteParameter("@MUrl"));
            cmd.Parameters.Add(new SQLiteParameter("@Score"));
            cmd.Parameters.Add(new SQLiteParameter("@MScore"));
            cmd.Parameters.Add(new SQLiteParameter("@MinPrice"));
            cmd.Parameters.Add(new SQLiteParameter("@LeftPrice"));
            cmd.Parameters.Add(new SQLiteParameter("@Left3Price"));
            cmd.Parameters.Add(new SQLiteParameter("@Status"));
            cmd.Parameters.Add(new SQLiteParameter("@DisplayStatus"));
            cmd.Parameters.Add(new SQLiteParameter("@MDisplayStatus"));
            cmd.Parameters.Add(new SQLiteParameter("@RejectCause"));
            cmd.Parameters.Add(new SQLiteParameter("@MRejectCause"));
            cmd.Parameters.Add(new SQLiteParameter("@IsWildcard"));
            cmd.Parameters.Add(new SQLiteParameter("@WildcardCause"));
            cmd.Parameters.Add(new SQLiteParameter("@Tag"));
            cmd.Parameters.Add(new SQLiteParameter("@DeepLinkUrl"));
            cmd.Parameters.Add(new SQLiteParameter("@KeywordByteLength"));
            cmd.Parameters.Add(new SQLiteParameter("@UnpopularWordsTag"));

            // Fills the 27 parameters by position for each entity; index 25 is the recomputed byte
            // length and index 26 is UnpopularWordsTag.
            var paramPartial = new Action<SQLiteParameterCollection, AdSearchKeywords>((parameters, keyword) =>
            {
                parameters[0].Value = keyword.AdSearchKeywordsID;
                parameters[1].Value = keyword.AdPlanLocalID;
                parameters[2].Value = keyword.AdGroupLocalID;
                parameters[3].Value = keyword.AdPlanID;
                parameters[4].Value = keyword.AdGroupID;
                parameters[5].Value = keyword.AdUserID;
                parameters[6].Value = keyword.Keyword;
                parameters[7].Value = keyword.MatchType;
                parameters[8].Value = keyword.Price;
                // Url and MUrl are written as given here, including null, unlike the local
                // inserter, which turns null into an empty string.
                parameters[9].Value = keyword.Url;
                parameters[10].Value = keyword.MUrl;
                parameters[11].Value = keyword.Score;
                parameters[12].Value = keyword.MScore;
                parameters[13].Value = keyword.MinPrice;
                parameters[14].Value = keyword.LeftPrice;
                parameters[15].Value = keyword.Left3Price;
                parameters[16].Value = keyword.Status;
                parameters[17].Value = keyword.DisplayStatus;
                parameters[18].Value = keyword.MDisplayStatus;
                parameters[19].Value = keyword.RejectCause;
                parameters[20].Value = keyword.MRejectCause;
                parameters[21].Value = keyword.IsWildcard;
                parameters[22].Value = keyword.WildcardCause;
                parameters[23].Value = keyword.Tag;
                parameters[24].Value = keyword.DeepLinkUrl;
                parameters[25].Value = keyword.Keyword.GetUnicodeLength();
                parameters[26].Value = keyword.UnpopularWordsTag;
            });

            // tran: false is passed to the builder, whereas the local inserter relies on the
            // builder's default.
            return DBBulkProcessor<AdSearchKeywords>.BuildBulkInserter(cmd, paramPartial, tran: false);
        }
        #endregion

        #region 功能
        /// <summary>
        /// 还原
        /// </summary>
        public void Restore(long userId)
        {
            // Restore undoes local edits for one user. Rows that were edited (2), marked deleted
            // (-1) or retagged (TagStatus 1) but not added locally get their values copied back from the
            // Backup columns and return to the online state (LocalStatus 0) with errors cleared.
            // KeywordBackup and UnpopularWordsTagBackup are not copied back.
            string updateSql = @"update AdSearchKeywords set IsError=0,Errors=null,LocalStatus=0,Price=PriceBackup,Status=StatusBackup,MatchType=MatchTypeBackup,Url=UrlBackup,MUrl=MUrlBackup,DeepLinkUrl=DeepLinkUrlBackup,Tag=TagBackup,TagStatus=0
                        where AdUserID = @AdUserID and (LocalStatus in (-1, 2) or (TagStatus=1 and IFNULL(LocalStatus,0)!=1))";
            // One command runs both statements. The @AdUserID parameter is added once and serves
            // the update and the delete, because only CommandText changes between them.
            using (var cmd = dbConnection.CreateCommand())
            {
                cmd.CommandText = updateSql;
                // IFNULL in the update's WHERE treats a null LocalStatus as 0, so retagged rows
                // with no LocalStatus are restored as well. Rows with LocalStatus 1 are left to
                // the delete below.
                cmd.Parameters.Add(new SQLiteParameter("@AdUserID", userId));
                cmd.ExecuteNonQuery();

                // Rows with LocalStatus 1 have no backup state to return to, so they are removed
                // outright for this user.
                updateSql = "delete from AdSearchKeywords where AdUserID=@AdUserID and LocalStatus=1";
                cmd.CommandText = updateSql;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 插入
        /// </summary>
        public void Insert(AdSearchKeywords entity)
        {
            #region 默认值
            if (entity.MatchType == null)
            {
                if (Global.CurrentUser.IsRefine)
                    entity.MatchType = 0;
                else
                    entity.MatchType = 0;
            }
            // Fills in defaults for a new row. Status 1, LocalStatus 1, Price 0 and TagStatus 0
            // are used, and Url, MUrl, DeepLinkUrl and Tag become empty strings, so those columns
            // are never written as null by this method. A LocalStatus the caller set is kept.
            if (entity.Status == null)
                entity.Status = 1;
            if (entity.LocalStatus == null)
                entity.LocalStatus = 1;
            if (entity.Price == null)
                entity.Price = 0;
            if (entity.Url == null)
                entity.Url = "";
            if (entity.MUrl == null)
                entity.MUrl = "";
            if (entity.DeepLinkUrl == null)
                entity.DeepLinkUrl = "";
            if (entity.Tag == null)
                entity.Tag = "";
            if (entity.TagStatus == null)
                entity.TagStatus = 0;
            #endregion

            #region 默认操作
            // These two values are always overwritten, whatever the caller passed: the byte length
            // from Keyword and the local time of the insert.
            entity.KeywordByteLength = entity.Keyword.GetUnicodeLength();
            entity.LocalUpdateTime = DateTime.Now;
            #endregion

            #region Sql
            // The statement ends with SELECT last_insert_rowid(), so ExecuteScalar below returns
            // the local ID SQLite assigned to the new row.
            string sql = $@"INSERT INTO AdSearchKeywords
                            (AdPlanLocalID, AdGroupLocalID, AdPlanID, AdGroupID,AdSearchKeywordsID,AdUserID, Keyword,KeywordByteLength, MatchType, Price,  
                            Url, MUrl,DeepLinkUrl, Status,  DisplayStatus, MDisplayStatus,  LocalStatus,
                            IsError,Errors,LocalUpdateTime,RejectCause,MRejectCause,IsWildcard,WildcardCause,Tag,TagStatus,UnpopularWordsTag)
                            VALUES(@AdPlanLocalID,@AdGroupLocalID, @AdPlanID,@AdGroupID,@AdSearchKeywordsID,@AdUserID,@Keyword,@KeywordByteLength, @MatchType, @Price,
                            @Url, @MUrl,@DeepLinkUrl, @Status, @DisplayStatus, @MDisplayStatus, @LocalStatus,
                            @IsError,@Errors,@LocalUpdateTime,@RejectCause,@MRejectCause,@IsWildcard,@WildcardCause,@Tag,@TagStatus,@UnpopularWordsTag);SELECT last_insert_rowid();
            ";
            dbCmd.CommandText = sql;
            #endregion

            #region Parameters
            // AddWithValue passes each property as it is, so null properties such as Errors or
            // RejectCause are bound as given.
            dbCmd.Parameters.AddWithValue("@AdPlanLocalID", entity.AdPlanLocalID);
            dbCmd.Parameters.AddWithValue("@AdGroupLocalID", entity.AdGroupLocalID);
            dbCmd.Parameters.AddWithValue("@AdPlanID", entity.AdPlanID);
            dbCmd.Parameters.AddWithValue("@AdGroupID", entity.AdGroupID);
            dbCmd.Parameters.AddWithValue("@AdSearchKeywordsID", entity.AdSearchKeywordsID);
            dbCmd.Parameters.AddWithValue("@AdUserID", entity.AdUserID);
            dbCmd.Parameters.AddWithValue("@Keyword", entity.Keyword);
            dbCmd.Parameters.AddWithValue("@KeywordByteLength", entity.KeywordByteLength);
            dbCmd.Parameters.AddWithValue("@MatchType", entity.MatchType);
            dbCmd.Parameters.AddWithValue("@Price", entity.Price);
            dbCmd.Parameters.AddWithValue("@Url", entity.Url);
            dbCmd.Parameters.AddWithValue("@MUrl", entity.MUrl);
            dbCmd.Parameters.AddWithValue("@DeepLinkUrl", entity.DeepLinkUrl);
            dbCmd.Parameters.AddWithValue("@Status", entity.Status);
            dbCmd.Parameters.AddWithValue("@DisplayStatus", entity.DisplayStatus);
            dbCmd.Parameters.AddWithValue("@MDisplayStatus", entity.MDisplayStatus);
            dbCmd.Parameters.AddWithValue("@LocalStatus", entity.LocalStatus);
            dbCmd.Parameters.AddWithValue("@IsError", entity.IsError);
            dbCmd.Parameters.AddWithValue("@Errors", entity.Errors);
            dbCmd.Parameters.AddWithValue("@LocalUpdateTime", entity.LocalUpdateTime);
            dbCmd.Parameters.AddWithValue("@RejectCause", entity.RejectCause);
            dbCmd.Parameters.AddWithValue("@MRejectCause", entity.MRejectCause);
            dbCmd.Parameters.AddWithValue("@IsWildcard", entity.IsWildcard);
            dbCmd.Parameters.AddWithValue("@WildcardCause", entity.WildcardCause);
            dbCmd.Parameters.AddWithValue("@Tag", entity.Tag);
            dbCmd.Parameters.AddWithValue("@TagStatus", entity.TagStatus);
            dbCmd.Parameters.AddWithValue("@UnpopularWordsTag", entity.UnpopularWordsTag);
            #endregion

            // When a row ID comes back, it is written to entity.ID with NewLife's ToLong, so the
            // caller's object then refers to the stored row. When ExecuteScalar returns null, ID
            // is left unchanged.
            string id = dbCmd.ExecuteScalar()?.ToString();
            if (id != null)
                entity.ID = id.ToLong();
        }

        /// <summary>
        /// 部分更新
        /// </summary>
        public int UpdatePart(AdSearchKeywords entity)
        {
            // The entity's LocalUpdateTime is set to now before the SQL is built, so the caller's
            // object matches what is stored.
            entity.LocalUpdateTime = DateTime.Now;

            #region 拼接Sql
            var tempSql = new StringBuilder();
            // Only properties that are not null are written. An empty string is not null and
            // therefore overwrites the column. For example, an entity with only Price = 5 and
            // Status = 0 set yields
            // "Price=@Price,Status=@Status,LocalUpdateTime=@LocalUpdateTime".
            if (entity.Keyword != null)
            {
                tempSql.Append("Keyword=@Keyword,");
                dbCmd.Parameters.AddWithValue("@Keyword", entity.Keyword);
                // KeywordByteLength is rewritten only together with Keyword, from the new keyword
                // text.
                tempSql.Append("KeywordByteLength=@KeywordByteLength,");
                dbCmd.Parameters.AddWithValue("@KeywordByteLength", entity.Keyword.GetUnicodeLength());
            }
            if (entity.Price != null)
            {
                tempSql.Append("Price=@Price,");
                dbCmd.Parameters.AddWithValue("@Price", entity.Price);
            }
            if (entity.Status != null)
            {
                tempSql.Append("Status=@Status,");
                dbCmd.Parameters.AddWithValue("@Status", entity.Status);
            }
            if (entity.MatchType != null)
            {
                tempSql.Append("MatchType=@MatchType,");
                dbCmd.Parameters.AddWithValue("@MatchType", entity.MatchType);
            }
            if (entity.Url != null)
            {
                tempSql.Append("Url=@Url,");
                dbCmd.Parameters.AddWithValue("@Url", entity.Url);
            }
            if (entity.MUrl != null)
            {
                tempSql.Append("MUrl=@MUrl,");
                dbCmd.Parameters.AddWithValue("@MUrl", entity.MUrl);
            }
            if (entity.DeepLinkUrl != null)
            {
                tempSql.Append("DeepLinkUrl=@DeepLinkUrl,");
                dbCmd.Parameters.AddWithValue("@DeepLinkUrl", entity.DeepLinkUrl);
            }
            if (entity.LocalStatus != null)
            {
                tempSql.Append("LocalStatus=@LocalStatus,");
                dbCmd.Parameters.AddWithValue("@LocalStatus", entity.LocalStatus);
            }
            if (entity.IsError != null)
            {
                tempSql.Append("IsError=@IsError,");
                dbCmd.Parameters.AddWithValue("@IsError", entity.IsError);
            }
            if (entity.Errors != null)
            {
                tempSql.Append("Errors=@Errors,");
                dbCmd.Parameters.AddWithValue("@Errors", entity.Errors);
            }
            if (entity.Tag != null)
            {
                tempSql.Append("Tag=@Tag,");
                dbCmd.Parameters.AddWithValue("@Tag", entity.Tag);
            }
            if (entity.TagStatus != null)
            {
                tempSql.Append("TagStatus=@TagStatus,");
                dbCmd.Parameters.AddWithValue("@TagStatus", entity.TagStatus);
            }
            if (entity.UnpopularWordsTag != null)
            {
                tempSql.Append("UnpopularWordsTag=@UnpopularWordsTag,");
                dbCmd.Parameters.AddWithValue("@UnpopularWordsTag", entity.UnpopularWordsTag);
            }
            // LocalUpdateTime is always appended last without a comma. The SET list is never
            // empty, and the commas added after earlier columns always lead into it.
            tempSql.Append("LocalUpdateTime=@LocalUpdateTime");
            dbCmd.Parameters.AddWithValue("@LocalUpdateTime", entity.LocalUpdateTime);
            dbCmd.Parameters.AddWithValue("@ID", entity.ID);

            var sqlSet = tempSql.ToString();
            // The finished statement looks like "UPDATE AdSearchKeywords SET
            // Price=@Price,LocalUpdateTime=@LocalUpdateTime Where ID=@ID", matched by the local
            // primary key.
            var sql = $"UPDATE {TableName} SET {sqlSet} Where ID=@ID";
            #endregion

            dbCmd.CommandText = sql;
            // Returns the number of rows changed, which is 0 when no row has the given ID.
            return dbCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// 更新,添加剔词重复
        /// </summary>
        public AdSearchKeywords UpdateExist(AdSearchKeywords entity, bool isAddError = false)
        {
            // Continues only when exactly one other non-deleted row in the same group has the same
            // keyword. With no match, or with two or more, nothing is changed and null is
            // returned.
            if (this.FindCountExist(entity) != 1)
                return null;

            // Loads that single matching row, whose Errors text is the one edited below.
            var existEntity = this.FindExist(entity);

            // The fixed duplicate message that is added to or removed from the matching row's
            // Errors text.
            string repeatTip = "该关键词与推广组中另一关键词相同";
            // isAddError true adds the message and false removes it. Both branches return null
            // when there is nothing to change, so a non-null result always means the row was
            // updated.
            if (isAddError)
            {
                // The row already has the message and IsError is set, so adding it again is
                // skipped.
                if (existEntity.IsError != null && existEntity.IsError.Value && !string.IsNullOrWhiteSpace(existEntity.Errors) && existEntity.Errors.Contains(repeatTip))
                    return null;
                else
                    existEntity.Errors = !string.IsNullOrWhiteSpace(existEntity.Errors) ? existEntity.Errors + "\r\n" + repeatTip : repeatTip;
            }
            else
            {
                // Removal only happens when the row is flagged as an error and the message is
                // present; otherwise null is returned.
                if (existEntity.IsError != null && existEntity.IsError.Value && !string.IsNullOrWhiteSpace(existEntity.Errors) && existEntity.Errors.Contains(repeatTip))
                    existEntity.Errors = existEntity.Errors.Replace("\r\n" + repeatTip, "").Replace(repeatTip + "\r\n", "").Replace(repeatTip, "");
                else
                    return null;
            }
            // IsError follows whether any error text remains. When the message was the only text,
            // Errors becomes an empty string and IsError false.
            existEntity.IsError = !string.IsNullOrWhiteSpace(existEntity.Errors);
            existEntity.LocalUpdateTime = DateTime.Now;
            // Only the error columns and LocalUpdateTime are written, by local ID, for the
            // existing row. The entity passed in is not stored.
            string sql = $"UPDATE {TableName} SET IsError=@IsError,Errors=@Errors,LocalUpdateTime=@LocalUpdateTime Where ID=@ID";
            dbCmd.CommandText = sql;
            dbCmd.Parameters.AddWithValue("@ID", existEntity.ID);
            dbCmd.Parameters.AddWithValue("@LocalUpdateTime", existEntity.LocalUpdateTime);
            dbCmd.Parameters.AddWithValue("@IsError", existEntity.IsError);
            dbCmd.Parameters.AddWithValue("@Errors", existEntity.Errors);
            dbCmd.ExecuteNonQuery();
            // Returns the updated existing row, not the entity that was passed in.
            return existEntity;
        }

        /// <summary>
        /// 更新Backup
        /// </summary>
        public int UpdateBackup(SimpleKeywordModel entity)
        {
            // Copies the current keyword, price, match type, URLs, status and UnpopularWordsTag
            // into their Backup columns. SQLite evaluates the right-hand sides against the row's
            // values before the update, so the backups receive the values the row had. Tag is not
            // copied here; UpdateTagBackup handles it. After this, Restore would return the row to
            // these values.
            var sql = $@"UPDATE {TableName} SET KeywordBackup=Keyword,PriceBackup=Price,MatchTypeBackup=MatchType,UrlBackup=Url,MUrlBackup=MUrl,DeepLinkUrlBackup=DeepLinkUrl, StatusBackup=Status,UnpopularWordsTagBackup=UnpopularWordsTag,
                                                   AdSearchKeywordsID=@AdSearchKeywordsID,LocalStatus=@LocalStatus,LocalUpdateTime=@LocalUpdateTime,DisplayStatus=@DisplayStatus,
                                                   MDisplayStatus=@MDisplayStatus,RejectCause=@RejectCause,MRejectCause=@MRejectCause,IsWildcard=@IsWildcard,WildcardCause=@WildcardCause
                                                   Where ID=@ID";
            dbCmd.CommandText = sql;
            dbCmd.Parameters.AddWithValue("@AdSearchKeywordsID", entity.AdSearchKeywordsID);
            // LocalStatus becomes 0, which takes the row out of the -1, 1 and 2 sets that Restore
            // and FindUpdateItems select.
            dbCmd.Parameters.AddWithValue("@LocalStatus", 0);
            dbCmd.Parameters.AddWithValue("@LocalUpdateTime", DateTime.Now);
            dbCmd.Parameters.AddWithValue("@DisplayStatus", entity.DisplayStatus);
            dbCmd.Parameters.AddWithValue("@MDisplayStatus", entity.MDisplayStatus);
            dbCmd.Parameters.AddWithValue("@RejectCause", entity.RejectCause);
            dbCmd.Parameters.AddWithValue("@MRejectCause", entity.MRejectCause);
            dbCmd.Parameters.AddWithValue("@IsWildcard", entity.IsWildcard);
            dbCmd.Parameters.AddWithValue("@WildcardCause", entity.WildcardCause);
            dbCmd.Parameters.AddWithValue("@ID", entity.ID);
            return dbCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// 更新
        /// </summary>
        public int BatchUpdateAdGroupID(SimpleGroupModel entity)
        {
            #region Sql
            var tempSql = new StringBuilder();
            // Writes the online plan and group IDs to every keyword in one group.
            tempSql.Append("AdPlanID=@AdPlanID,AdGroupID=@AdGroupID,LocalUpdateTime=@LocalUpdateTime");

            var sqlSet = tempSql.ToString();
            // entity.ID is matched against AdGroupLocalID, so it must be the group's local ID, not
            // a keyword ID. The return value is the count of keywords changed.
            var sql = $"UPDATE {TableName} SET {sqlSet} Where AdGroupLocalID=@ID";
            #endregion

            dbCmd.CommandText = sql;
            dbCmd.Parameters.AddWithValue("@AdPlanID", entity.AdPlanID);
            dbCmd.Parameters.AddWithValue("@AdGroupID", entity.AdGroupID);
            dbCmd.Parameters.AddWithValue("@LocalUpdateTime", DateTime.Now);
            dbCmd.Parameters.AddWithValue("@ID", entity.ID);
            return dbCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// 删除
        /// </summary>
        public int Delete(long id)
        {
            // Removes the row outright by local ID, with no LocalStatus marking and no backup.
            dbCmd.CommandText = $"DELETE FROM {TableName} WHERE ID=@ID";
            dbCmd.Parameters.AddWithValue("@ID", id);
            return dbCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// 删除
        /// </summary>
        public Tuple<IEnumerable<AdSearchKeywords>, IEnumerable<AdSearchKeywords>> BulkDeleteByGroupLocalIDs(IEnumerable<long> groupLocalIDs)
        {
            // The two lists collect, across all batches, the rows marked as deleted and the rows
            // removed. The caller receives them as Item1 and Item2 of the tuple.
            List<AdSearchKeywords> markResult = new List<AdSearchKeywords>();
            List<AdSearchKeywords> deleteResult = new List<AdSearchKeywords>();
            // The group IDs are processed with a batch size of 500. Each batch's IDs are joined as
            // numbers into the IN lists below.
            CommonHelper.BatchProcess(groupLocalIDs.ToList(), (splitList) =>
            {
                string joinGroupLocalIDs = string.Join(",", splitList);
                // Rows that carry an online ID are only marked, so they stay in the table with
                // LocalStatus -1. Rows already marked are skipped, so they are not reported twice.
                string markWhere = $" AdGroupLocalID in({joinGroupLocalIDs}) AND AdSearchKeywordsID!=0 AND LocalStatus!=-1 ";
                // Rows with online ID 0 exist only locally and are removed.
                string deleteWhere = $" AdGroupLocalID in({joinGroupLocalIDs}) AND AdSearchKeywordsID=0";

                string markSelect = $"Select ID,AdGroupLocalID,AdPlanLocalID From {TableName} Where {markWhere}";
                string markUpdate = $"Update {TableName} Set LocalStatus=-1,LocalUpdateTime='{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}' Where {markWhere}";
                string deleteSelect = $"Select ID,AdGroupLocalID,AdPlanLocalID From {TableName} Where {deleteWhere}";
                string deleteSql = $"Delete From {TableName} Where {deleteWhere}";

                // The SELECTs must run before the UPDATE and DELETE. Afterwards, marked rows no
                // longer satisfy LocalStatus!=-1 and deleted rows are gone, so nothing would be
                // reported. Only ID, AdGroupLocalID and AdPlanLocalID are filled on the returned
                // objects.
                markResult.AddRange(dbConnection.Query<AdSearchKeywords>(markSelect));
                deleteResult.AddRange(dbConnection.Query<AdSearchKeywords>(deleteSelect));

                // The marking update stamps LocalUpdateTime with the text time formatted when that
                // batch's SQL was built.
                dbConnection.Execute(markUpdate);
                dbConnection.Execute(deleteSql);
            }
            , 500);

            return new Tuple<IEnumerable<AdSearchKeywords>, IEnumerable<AdSearchKeywords>>(markResult, deleteResult);
        }

        public int UpdateTagBackup(SimpleTagBindModel entity)
        {
            var tempSql = new StringBuilder();
            // Sets Tag and TagBackup to the same value, so a later Restore leaves this tag
            // unchanged. TagStatus is taken from the model.
            tempSql.Append("TagStatus=@TagStatus,Tag=@Tag,TagBackup=@Tag,LocalUpdateTime=@LocalUpdateTime");

            var sqlSet = tempSql.ToString();
            var sql = $"UPDATE {TableName} SET {sqlSet} Where ID=@ID";
            dbCmd.CommandText = sql;
            dbCmd.Parameters.AddWithValue("@TagStatus", entity.TagStatus);
            dbCmd.Parameters.AddWithValue("@Tag", entity.Tag);
            dbCmd.Parameters.AddWithValue("@LocalUpdateTime", DateTime.Now);
            dbCmd.Parameters.AddWithValue("@ID", entity.ID);
            return dbCmd.ExecuteNonQuery();
        }
        #endregion

        #region 查询
        public IEnumerable<AdSearchKeywordsModel> FindItemsByIdsForCompute(IEnumerable<long> ids)
        {
            // Joins each keyword to its group to return the group's price as AdGroupPrice next to
            // the keyword's own price and settings. Rows are matched by local keyword ID.
            var sql = $@"Select g.Price as AdGroupPrice,Keyword,k.Price,k.Status,k.DisplayStatus,k.MDisplayStatus,k.MatchType,k.Url,k.MUrl,k.Tag,k.DeepLinkUrl
                                         From AdSearchKeywords as k Inner Join  AdGroup as g On k.AdGroupLocalID=g.ID 
                                         Where k.ID in ({string.Join(",", ids)})";
            return dbConnection.Query<AdSearchKeywordsModel>(sql);
        }

        public IEnumerable<MaterilCount> GetValidMaterialAmount(long adUserId)
        {
            // Counts, per group of one user, the keyword rows whose LocalStatus is not -1, with
            // null counted as 0. For example, a group with statuses 0, null, -1 and 2 yields 3.
            var sql = @"select AdGroupLocalID as GroupLocalId, sum(case IFNULL(AdSearchKeywords.[LocalStatus],0) when -1 then 0 else 1 end) as MetrialCount
                        from AdSearchKeywords 
                        where AdSearchKeywords.AdUserId = @AdUserId 
                        group by AdSearchKeywords.AdGroupLocalID ";
            return dbConnection.Query<MaterilCount>(sql, new { AdUserId = adUserId });
        }

        public IEnumerable<AdSearchKeywords> FindItems(long adUserID)
        {
            // The ID is checked by CommonHelper.ValidateAdUserID first. The base FindItems then
            // runs a parameterised WHERE on AdUserID.
            CommonHelper.ValidateAdUserID(adUserID);
            return this.FindItems(options => options.Where($"{nameof(AdSearchKeywords.AdUserID)}=@AdUserID")
                                                    .WithParameters(new { AdUserID = adUserID }));
        }

        public Task<IEnumerable<AdSearchKeywords>> FindItemsAsync(long adUserID)
        {
            CommonHelper.ValidateAdUserID(adUserID);
            // Async form of the same user-scoped query, with the same ID check done before the
            // task starts.
            return this.FindItemsAsync(options => options.Where($"{nameof(AdSearchKeywords.AdUserID)}=@AdUserID")
                                                     .WithParameters(new { AdUserID = adUserID }));
        }

        public IEnumerable<AdModel> FindItems(IEnumerable<long> planLocalIDs, IEnumerable<long> groupLocalIDs)
        {
            // Returns null, not an empty list, when neither ID list has any entries.
            if ((planLocalIDs == null || planLocalIDs.Count() == 0) && (groupLocalIDs == null || groupLocalIDs.Count() == 0))
                return null;
            var fields = new string[] {
                "p.ID as AdPlanLocalID", "p.AdPlanID", "p.Title as AdPlanTitle", "p.ExpAmt", "p.Device", "p.Region","p.IsSearchLocation","p.Schedule", "p.Negativewords as AdPlanNegativewords", "p.ExactNegativewords as AdPlanExactNegativewords", "p.MPercent as AdPlanMPercent", "p.Status as AdPlanStatus", "p.Status as AdPlanStatus", "p.StartDate", "p.EndDate",
                "g.ID as AdGroupLocalID", "g.AdGroupID", "g.Title as AdGroupTitle", "g.Price as AdGroupPrice", "g.Negativewords as AdGroupNegativewords", "g.ExactNegativewords as AdGroupExactNegativewords", "g.Status as AdGroupStatus",
                "k.ID as AdSearchKeywordsLocalID","k.AdSearchKeywordsID", "k.Keyword",  "k.MatchType", "k.Price as KeywordPrice",  "k.Url as KeywordUrl", "k.MUrl as KeywordMUrl", "k.Score", "k.MScore", "k.Status as KeywordStatus" };
            // The LEFT JOINs keep plans without groups and groups without keywords. Such rows come
            // back with null group or keyword columns. Results are ordered by plan, group and
            // keyword local ID, all descending.
            var sqlTemplate = @"Select {0} From AdPlan AS p 
                                   LEFT JOIN AdGroup AS g ON g.AdPlanLocalID = p.ID
                                   LEFT JOIN AdSearchKeywords AS k ON k.AdGroupLocalID = g.ID
                                   where {1}
                                   ORDER BY p.ID DESC,g.ID DESC,k.ID DESC";
            var result = new List<AdModel>();
            if (planLocalIDs != null && planLocalIDs.Count() > 0)
            {
                StringBuilder sql = new StringBuilder();
                var ids = planLocalIDs.OrderByDescending(k => k);
                // Dapper expands "in @PlanLocalIDs" from the list into one parameter per ID. The
                // IDs are sorted descending and queried with a batch size of 500.
                sql.Append("p.ID in @PlanLocalIDs");
                CommonHelper.BatchProcess(ids, (list) =>
               {
                   string tempSql = string.Format(sqlTemplate, string.Join(",", fields), sql.ToString());
                   result.AddRange(dbConnection.Query<AdModel>(tempSql, new { PlanLocalIDs = list }));
               }
                , 500);
            }

            if (groupLocalIDs != null && groupLocalIDs.Count() > 0)
            {
                StringBuilder sql = new StringBuilder();
                var ids = groupLocalIDs.OrderByDescending(k => k);
                // Group IDs go through the same template with a g.ID filter. Their rows are
                // appended to the same result list after any plan rows.
                sql.Append("g.ID in @GroupLocalIDs");
                CommonHelper.BatchProcess(ids, (list) =>
                {
                    string tempSql = string.Format(sqlTemplate, string.Join(",", fields), sql.ToString());
                    result.AddRange(dbConnection.Query<AdModel>(tempSql, new { GroupLocalIDs = list }));
                }
                , 500);
                result = result.Distinct().ToList();
            }

            return result;
        }

        /// <summary>
        /// 获取关键词标题
        /// </summary>
        public IEnumerable<string> SelectAllKeywordTitleByUser(long userId)
        {
            // userId is a long, so only its digits reach the SQL text. The count query decides how
            // the keyword query is run.
            var sqlCount = "select count(*) from AdSearchKeywords where AdUserID=" + userId.ToString();
            var selectSql = "select AdSearchKeywords.Keyword from AdSearchKeywords where AdUserID=" + userId.ToString();
            var totalCount = dbConnection.QueryFirstOrDefault<long>(sqlCount);
            // More than 2000 keywords go to DBHelper.QueryByMultiTask with the total count.
            // Smaller sets run as one Dapper query through SafeQueryIgnoreInterrupt.
            if (totalCount > 2000)
                return DBHelper.QueryByMultiTask<string>(Models.DBRepositoryType.MaterialData, userId, selectSql, totalCount);
            else
                return DBHelper.SafeQueryIgnoreInterrupt(() => dbConnection.Query<string>(selectSql));
        }

        /// <summary>
        /// 查询所有
        /// </summary>
        public IEnumerable<AdSearchKeywordsModel> FindItems(long total, AdModel model, CancellationToken cancellationToken, Action<long> stepCallback = null)
        {
            var fields = new string[] { "p.Title as AdPlanTitle", "p.ExpAmt as AdPlanExpAmt", "p.Device as AdPlanDevice", "p.MPercent" , "g.Title as AdGroupTitle", "g.Price as AdGroupPrice" ,
                "k.ID","k.AdPlanLocalID","k.AdGroupLocalID","k.AdPlanID","k.AdGroupID","k.AdSearchKeywordsID","k.AdUserID","k.Keyword","k.KeywordBackup","k.MatchType","k.MatchTypeBackup","k.Price","k.PriceBackup",
                "k.Url","k.UrlBackup","k.MUrl","k.MUrlBackup","k.Score","k.MScore","k.MinPrice","k.LeftPrice","k.Left3Price","k.DisplayStatus","k.MDisplayStatus","k.Status","k.StatusBackup",
                "k.LocalStatus","k.IsError","k.Errors","k.LocalUpdateTime","k.UnpopularWordsTag"};

            var condition = new List<string>();
            // The narrowest non-zero scope wins: group, then plan, then user. For example,
            // AdGroupLocalID 0 and AdPlanLocalID 7 gives "p.ID=7", and AdUserID is then not used.
            if (model.AdGroupLocalID != 0)
                condition.Add($"g.ID={model.AdGroupLocalID}");
            else if (model.AdPlanLocalID != 0)
                condition.Add($"p.ID={model.AdPlanLocalID}");
            else
                condition.Add($"k.AdUserID={model.AdUserID}");

            // The INNER JOINs drop keywords whose group or plan row is missing. Newest local IDs
            // come first.
            var sql = string.Format(@"Select {0} From AdPlan AS p 
                                        Inner JOIN AdGroup AS g ON g.AdPlanLocalID = p.ID
                                        Inner JOIN AdSearchKeywords AS k ON k.AdGroupLocalID = g.ID
                                        where {1}
                                        ORDER BY k.ID DESC", string.Join(",", fields), string.Join(" And ", condition));
            // Cancellation is checked once before any query runs. A cancelled call returns null
            // rather than an empty sequence.
            if (cancellationToken.IsCancellationRequested)
                return null;

            #region 暂时先不窗口
            // total comes from the caller, for example from FindCount. Above 20000, the query goes
            // to DBHelper.QueryByMultiTask along with the token and progress callback.
            if (total > 20000)
                return DBHelper.QueryByMultiTask<AdSearchKeywordsModel>(Models.DBRepositoryType.MaterialData, model.AdUserID, sql, total, cancellationToken, stepCallback);
            #endregion
            // Smaller sets run as a single query. The token travels inside the CommandDefinition,
            // and stepCallback goes to QueryWithProgress.
            return dbConnection.QueryWithProgress<AdSearchKeywordsModel>(new CommandDefinition(sql, null, null, null, null, CommandFlags.None, cancellationToken), stepCallback);
        }

        /// <summary>
        /// 查询所有
        /// </summary>
        public long FindCount(AdModel model)
        {
            var condition = new List<string>();
            // Same scope precedence as the joined FindItems (group, then plan, then user), applied
            // to the keyword table's own columns without joins.
            if (model.AdGroupLocalID != 0)
                condition.Add($"AdGroupLocalID={model.AdGroupLocalID}");
            else if (model.AdPlanLocalID != 0)
                condition.Add($"AdPlanLocalID={model.AdPlanLocalID}");
            else
                condition.Add($"AdUserID={model.AdUserID}");

            var sql = string.Format(@"Select Count(ID) From AdSearchKeywords where {0}", string.Join(" And ", condition));
            return dbConnection.QueryFirstOrDefault<long>(sql);
        }

        public Task<IEnumerable<AdSearchKeywords>> FindItemsAsync(AdSearchKeywords entity)
        {
            #region 拼接Sql
            StringBuilder tempSql = new StringBuilder();
            // AdUserID is always a filter. ID, AdPlanLocalID and AdSearchKeywordsID are added only
            // when non-zero, and Keyword only when not null. Dapper binds each @name from the
            // entity's property of the same name.
            tempSql.Append($" AdUserID=@AdUserID");
            if (entity.ID != 0)
                tempSql.Append($" And ID=@ID");
            if (entity.AdPlanLocalID != 0)
                tempSql.Append($" And AdPlanLocalID=@AdPlanLocalID");
            if (entity.AdSearchKeywordsID != 0)
                tempSql.Append($" And AdSearchKeywordsID=@AdSearchKeywordsID");
            if (entity.Keyword != null)
                tempSql.Append($" And Keyword=@Keyword");

            var sqlWhere = tempSql.ToString();
            var sql = $"Select * From {TableName} Where {sqlWhere} Order By ID Desc";
            #endregion

            return dbConnection.QueryAsync<AdSearchKeywords>(sql, entity);
        }

        /// <summary>
        /// 根据IDS查找
        /// </summary>
        public IEnumerable<AdSearchKeywordsModel> FindItemsByIds(IEnumerable<long> ids, bool isKeepIdOrder = false, bool isNeedQueryRpt = false)
        {
            // Selects every keyword column (k.*) plus plan and group fields taken from the INNER
            // JOINs.
            var fields = new List<string> { "p.Title as AdPlanTitle", "p.ExpAmt as AdPlanExpAmt", "p.Device as AdPlanDevice", "p.MPercent", "g.Title as AdGroupTitle", "g.Price as AdGroupPrice",
            "k.*"};
            string rptTable = "";
            if (isNeedQueryRpt)
            {
                // With report data requested, the LEFT JOIN on the online ID adds cost, views,
                // clicks, CTR and CPC. Keywords without a report row get nulls.
                fields.AddRange(new string[] { "r.TotalCost", " r.Views", " r.Clicks", "r.Ctr", "r.CPC" });
                rptTable = "Left Join AdSearchKeywordsRpt as r on r.AdSearchKeywordsID=k.AdSearchKeywordsID";
            }

            // Results are collected in a ConcurrentBag. Its enumeration order does not follow the
            // order of ids, which is why the reordering step below exists. The IDs go to
            // BatchTaskProcess with a batch size of 20000.
            ConcurrentBag<AdSearchKeywordsModel> result = new ConcurrentBag<AdSearchKeywordsModel>();
            CommonHelper.BatchTaskProcess(ids.ToList(), 20000,
                (list) =>
                {
                    var sql = string.Format(@"Select {0} From AdPlan AS p 
                                        Inner JOIN AdGroup AS g ON g.AdPlanLocalID = p.ID
                                        Inner JOIN AdSearchKeywords AS k ON k.AdGroupLocalID = g.ID
                                        {1}
                                        where k.ID in({2})", string.Join(",", fields), rptTable, string.Join(",", list));
                    var items = dbConnection.Query<AdSearchKeywordsModel>(sql);
                    if (items != null)
                    {
                        foreach (var item in items)
                            result.Add(item);
                    }
                }
                , 20);

            // Rebuilds the list in the order of ids by scanning the results for each ID. For
            // example, ids [9, 3, 5] return rows 9, 3 and 5 in that order. An ID with no row is
            // skipped, and a repeated ID adds the same object again.
            if (isKeepIdOrder && result.Count > 0)
            {
                List<AdSearchKeywordsModel> tempResult = new List<AdSearchKeywordsModel>(result.Count);
                foreach (long id in ids)
                {
                    foreach (var model in result)
                    {
                        if (id == model.ID)
                        {
                            tempResult.Add(model);
                            break;
                        }
                    }
                }
                return tempResult;
            }
            else
                return result;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public List<SimpleKeywordUpdateModel> FindUpdateItems(long adUserID, IList<long> adPlanLocalIDs, IList<long> adGroupLocalIDs, IList<long> wordIDs)
        {
            // Returns null when all three ID lists are empty. Otherwise only the first non-empty
            // list is used, in the order plan, group, word, and the method returns right after it.
            if ((adPlanLocalIDs == null || adPlanLocalIDs.Count == 0) && (adGroupLocalIDs == null || adGroupLocalIDs.Count == 0) && (wordIDs == null || wordIDs.Count == 0))
                return null;

            List<SimpleKeywordUpdateModel> result = new List<SimpleKeywordUpdateModel>();
            // The doubled braces leave a literal {0} in the text, so the string can be formatted
            // twice: once with the scope condition and again per batch with the ID list.
            var tempSql = $"Select ID,AdGroupLocalID,LocalStatus,TagStatus,IsError From {TableName} Where {{0}} Order By AdGroupLocalID Asc";
            if (adPlanLocalIDs != null && adPlanLocalIDs.Count > 0)
            {
                // After the first Format, the text reads "...Where AdPlanLocalID in ({0}) And
                // (LocalStatus in(-1,1,2) Or TagStatus=1) Order By...". Each batch then fills {0}
                // with, for example, "4,5,6".
                string sql = string.Format(tempSql, $"AdPlanLocalID in ({{0}}) And (LocalStatus in(-1,1,2) Or TagStatus=1)");
                // Selects only rows with pending local changes, meaning LocalStatus -1, 1 or 2 or
                // TagStatus 1. The IDs are processed with a batch size of 20000, and each batch is
                // ordered by group.
                CommonHelper.BatchProcess(adPlanLocalIDs, (splitList) => { result.AddRange(dbConnection.Query<SimpleKeywordUpdateModel>(string.Format(sql, string.Join(",", splitList)))); }, batchSize: 20000);
                return result;
            }
            if (adGroupLocalIDs != null && adGroupLocalIDs.Count > 0)
            {
                string sql = string.Format(tempSql, $"AdGroupLocalID in ({{0}}) And (LocalStatus in(-1,1,2) Or TagStatus=1)");
                CommonHelper.BatchProcess(adGroupLocalIDs, (splitList) => { result.AddRange(dbConnection.Query<SimpleKeywordUpdateModel>(string.Format(sql, string.Join(",", splitList)))); }, batchSize: 20000);
                return result;
            }
            if (wordIDs != null && wordIDs.Count > 0)
            {
                string sql = string.Format(tempSql, $"ID in ({{0}}) And (LocalStatus in(-1,1,2) Or TagStatus=1)");
                CommonHelper.BatchProcess(wordIDs, (splitList) => { result.AddRange(dbConnection.Query<SimpleKeywordUpdateModel>(string.Format(sql, string.Join(",", splitList)))); }, batchSize: 20000);
                return result;
            }

            return null;
        }

        /// <summary>
        /// 查找更新的项
        /// </summary>
        public List<AdSearchKeywords> FindUpdateItems(IList<long> ids)
        {
            // Loads full rows by local ID in one query, with no batching.
            string sql = string.Format($"Select * From {TableName} Where ID in({{0}})", string.Join(",", ids));
            return dbConnection.Query<AdSearchKeywords>(sql).ToList();
        }

        /// <summary>
        /// 查找错误
        /// </summary>
        public List<object> FindErrors(IList<long> wordIDs)
        {
            List<object> result = new List<object>();
            var tempSql = $"Select Keyword,Errors,IsError From {TableName} Where {{0}}";
            // Returns Keyword, Errors and IsError for each ID as untyped Dapper rows. The IDs are
            // processed with a batch size of 20000.
            CommonHelper.BatchProcess(wordIDs, (splitList) => { result.AddRange(dbConnection.Query<object>(string.Format(tempSql, $"ID in ({string.Join(",", splitList)})"))); }, batchSize: 20000);
            return result;
        }

        /// <summary>
        /// 根据IDS查询Tag
        /// </summary>
        public Dictionary<long, object> FindTags(IEnumerable<long> ids)
        {
            // The dictionary is keyed by the local ID that was asked for, since local-only rows
            // all share the online AdSearchKeywordsID 0.
            string tempSql = $"Select ID,AdSearchKeywordsID,Tag,Keyword,AdGroupLocalID,AdPlanLocalID From {TableName} Where {{0}}";
            var datas = dbConnection.Query<dynamic>(string.Format(tempSql, $"ID in ({string.Join(",", ids)})"));
            Dictionary<long, dynamic> keywordTag = new Dictionary<long, dynamic>();
            if (datas != null && datas.Count() > 0)
            {
                foreach (var item in datas)
                {
                    // Dictionary.Add throws on a repeated key, so each ID in the result must be
                    // distinct.
                    keywordTag.Add(item.ID, item);
                }
            }

            return keywordTag;
        }

        /// <summary>
        /// 查询Keyword
        /// </summary>
        public AdSearchKeywords FindExist(AdSearchKeywords entity)
        {
            AdSearchKeywords item = null;
            if (string.IsNullOrWhiteSpace(entity.Keyword))
                return item;

            #region 拼接Sql
            // Looks for another row in the same group with exactly the same keyword text, ignoring
            // rows marked -1. A row whose LocalStatus is NULL also fails the SQL comparison
            // LocalStatus!=-1 and is not found.
            StringBuilder tempSql = new StringBuilder($" AdGroupLocalID=@AdGroupLocalID And Keyword=@Keyword And LocalStatus!=-1");
            if (entity.ID != 0)
            {
                // A non-zero entity.ID excludes the entity's own row, so an existing keyword does
                // not match itself.
                tempSql.AppendFormat($" And ID!=@ID");
                dbCmd.Parameters.AddWithValue("@ID", entity.ID);
            }

            var sqlWhere = tempSql.ToString();
            var sql = $"Select * From {TableName} Where {sqlWhere} Order By ID Desc";
            #endregion

            dbCmd.CommandText = sql;
            dbCmd.Parameters.AddWithValue("@AdGroupLocalID", entity.AdGroupLocalID);
            dbCmd.Parameters.AddWithValue("@Keyword", entity.Keyword);
            // Of all matches, only the one with the highest local ID is returned, through the
            // reader's Parse extension. Null is returned when none match or when the keyword is
            // blank.
            using (var reader = dbCmd.ExecuteReader())
            {
                item = reader.Parse<AdSearchKeywords>().FirstOrDefault();
            }

            return item;
        }

        /// <summary>
        /// 查询Keyword
        /// </summary>
        public long FindCountExist(AdSearchKeywords entity, bool checkDelete = false)
        {
            long count = 0;
            // A blank or whitespace keyword counts as 0 matches, without querying.
            if (string.IsNullOrWhiteSpace(entity.Keyword))
                return count;

            #region 拼接Sql
            StringBuilder tempSql = new StringBuilder($"AdGroupLocalID = @AdGroupLocalID AND Keyword = @Keyword");
            // checkDelete true also counts rows marked -1. The default leaves them out, as
            // FindExist does.
            if (!checkDelete)
                tempSql.Append(" AND LocalStatus != -1");
            if (entity.ID != 0)
                tempSql.Append(" AND ID != @ID");

            var sqlWhere = tempSql.ToString();
            var sql = $"SELECT COUNT(*) FROM {TableName} WHERE {sqlWhere}";
            #endregion

            dbCmd.CommandText = sql;
            // The shared command's parameters are cleared before this method's own are added.
            dbCmd.Parameters.Clear();
            dbCmd.Parameters.AddWithValue("@AdGroupLocalID", entity.AdGroupLocalID);
            dbCmd.Parameters.AddWithValue("@Keyword", entity.Keyword);
            if (entity.ID != 0)
                dbCmd.Parameters.AddWithValue("@ID", entity.ID);

            // COUNT(*) always yields a value. The null check only guards ExecuteScalar, and the
            // result is converted with Convert.ToInt64.
            var result = dbCmd.ExecuteScalar();
            if (result == null)
                return 0;
            return Convert.ToInt64(result);
        }

        /// <summary>
        /// 是否存在
        /// </summary>
        public bool Exist(AdSearchKeywords entity, bool checkDelete = false)
        {
            // True when at least one other matching row exists, with the same deleted-row rule as
            // FindCountExist.
            var total = FindCountExist(entity,checkDelete);
            return total > 0;
        }

        /// <summary>
        /// 查询Keyword
        /// </summary>
        public AdSearchKeywordsModel Find(AdSearchKeywordsModel model)
        {
            var fields = new string[] { "p.Title as AdPlanTitle", "p.ExpAmt as AdPlanExpAmt", "p.Device as AdPlanDevice", "p.Status as AdPlanStatus", "g.Title as AdGroupTitle", "g.Price as AdGroupPrice" ,
            "k.*"};

            var condition = new List<string>();
            // Each non-zero or non-blank field of the model adds a filter: online ID, group local
            // ID, or exact keyword. The user filter and the LocalStatus!=-1 filter are always
            // added.
            if (model.AdSearchKeywordsID != 0)
            {
                condition.Add($"k.{nameof(model.AdSearchKeywordsID)}=@AdSearchKeywordsID");
                dbCmd.Parameters.AddWithValue($"@{nameof(model.AdSearchKeywordsID)}", model.AdSearchKeywordsID);
            }
            if (model.AdGroupLocalID != 0)
            {
                condition.Add($"g.ID=@{nameof(model.AdGroupLocalID)}");
                dbCmd.Parameters.AddWithValue($"@{nameof(model.AdGroupLocalID)}", model.AdGroupLocalID);
            }
            if (!string.IsNullOrWhiteSpace(model.Keyword))
            {
                condition.Add($"k.{nameof(model.Keyword)}=@{nameof(model.Keyword)}");
                dbCmd.Parameters.AddWithValue($"@{nameof(model.Keyword)}", model.Keyword);
            }
            condition.Add($"k.AdUserID = @AdUserID");
            condition.Add($"k.LocalStatus!=-1 "); //过滤本地已删除

            // Sorting by online ID descending puts rows that have one before local-only rows,
            // whose online ID is 0. Ties fall back to the newest local ID.
            var sql = string.Format(@"Select {0} From AdPlan AS p 
                                        Inner JOIN AdGroup AS g ON g.AdPlanLocalID = p.ID
                                        Inner JOIN AdSearchKeywords AS k ON k.AdGroupLocalID = g.ID
                                        where {1}
                                        ORDER BY k.AdSearchKeywordsID Desc,k.ID DESC", string.Join(",", fields), string.Join(" And ", condition));

            dbCmd.CommandText = sql;
            dbCmd.Parameters.AddWithValue($"@AdUserID", model.AdUserID);
            using (var reader = dbCmd.ExecuteReader())
            {
                var items = reader.Parse<AdSearchKeywordsModel>().ToList();
                if (items != null && items.Count > 0)
                {
                    // Prefers the first row without an error. For example, if the first row has
                    // IsError true and the second has IsError null, the second is returned. When
                    // every row is flagged, the first row is returned.
                    var item = items.FirstOrDefault(p => p.IsError == null || p.IsError.Value == false);
                    if (item != null)
                        return item;
                    else
                        return items.FirstOrDefault();
                }
            }

            return null;
        }

        /// <summary>
        /// 查询Keyword
        /// </summary>
        public IEnumerable<long> FindAllID(long? adUserID = null, long? adPlanId = null, long? adGroupId = null, IEnumerable<string> tables = null, Tuple<string, ListSortDirection> order = null, IEnumerable<string> filters = null)
        {
            #region 构造Sql
            HashSet<string> tableSet = new HashSet<string>();
            if (tables != null)
                tableSet.UnionWith(tables);
            List<string> condition = new List<string>()
            {
            };

            StringBuilder tempOrder = new StringBuilder();
            // The scope below checks the group first, then the plan, then the user. With all three
            // null, adUserID.Value throws InvalidOperationException, so at least one of them must
            // be given.
            string sqlTables = "AdSearchKeywords as k";

            //条件
            if (adGroupId != null)
                condition.Add($"k.AdGroupLocalID={adGroupId.Value}");
            else if (adPlanId != null)
                condition.Add($"k.AdPlanLocalID={adPlanId.Value}");
            else
                condition.Add($"k.AdUserID={adUserID.Value}");

            // Each non-blank filter is inserted as raw SQL and joined with And. A filter that
            // names p., g., r. or rp. columns needs the matching key ("P", "G", "R", "RP") in
            // tables, or the ORDER BY must name that alias.
            if (filters != null)
            {
                foreach (var filter in filters)
                {
                    if (!string.IsNullOrWhiteSpace(filter))
                        condition.Add(filter);
                }
            }

            if (order != null)
            {
                // The alias before the dot is upper-cased and added to the join set. For example,
                // "g.Price" adds "G", so the group join is present for the sort. Keys passed in
                // tables are used as given and must already be upper case to match the switch
                // below.
                if (order.Item1.IndexOf('.') > 0)
                    tableSet.Add(order.Item1.Substring(0, order.Item1.IndexOf('.')).ToUpper());
                switch (order.Item1)
                {
                    // Sorts by the price in effect: the keyword's own price, or the group price
                    // when the keyword price is 0. For example, k.Price 0 with g.Price 1.5 sorts
                    // as 1.5.
                    case "g.Price":
                        tempOrder.Append($"Order By case when k.Price=0 then g.Price else k.Price end {(order.Item2 == ListSortDirection.Ascending ? "asc" : "desc")}"); break;
                    // The sort key is 0 when the price in effect reaches MinPrice, and MinPrice
                    // itself otherwise. For example, price in effect 1.5 with MinPrice 2 sorts as
                    // 2, and price in effect 3 sorts as 0. The two branches below do the same
                    // against LeftPrice and Left3Price.
                    case "g.MinPrice":
                        tempOrder.Append($"Order By CASE WHEN k.Price=0 THEN CASE WHEN g.Price>=k.MinPrice THEN 0 ELSE k.MinPrice END ELSE CASE WHEN k.Price>=k.MinPrice THEN 0 ELSE k.MinPrice END END {(order.Item2 == ListSortDirection.Ascending ? "asc" : "desc")}"); break;
                    case "g.LeftPrice":
                        tempOrder.Append($"Order By CASE WHEN k.Price=0 THEN CASE WHEN g.Price>=k.LeftPrice THEN 0 ELSE k.LeftPrice END ELSE CASE WHEN k.Price>=k.LeftPrice THEN 0 ELSE k.LeftPrice END END {(order.Item2 == ListSortDirection.Ascending ? "asc" : "desc")}"); break;
                    case "g.Left3Price":
                        tempOrder.Append($"Order By CASE WHEN k.Price=0 THEN CASE WHEN g.Price>=k.Left3Price THEN 0 ELSE k.Left3Price END ELSE CASE WHEN k.Price>=k.Left3Price THEN 0 ELSE k.Left3Price END END {(order.Item2 == ListSortDirection.Ascending ? "asc" : "desc")}"); break;
                    default:
                        // Any other column is used in the ORDER BY as given, with asc or desc.
                        tempOrder.Append($"Order By {order.Item1} {(order.Item2 == ListSortDirection.Ascending ? "asc" : "desc")}");break;
                     
                }
            }

            // The HashSet makes sure each join is added at most once. A key that matches no case
            // adds nothing. The continue statements move on to the next key.
            if (tableSet.Count > 0)
            {
                foreach (var table in tableSet)
                {
                    switch (table)
                    {
                        case "P":
                            {
                                sqlTables += " Inner Join AdPlan as p on k.AdPlanLocalID = p.ID"; continue;
                            }
                        case "G":
                            {
                                sqlTables += " Inner Join AdGroup as g on k.AdGroupLocalID = g.ID"; continue;
                            }
                        case "R":
                            {
                                // A LEFT JOIN on the online ID, so keywords without report rows
                                // stay in the result.
                                sqlTables += " Left Join AdSearchKeywordsRpt as r on r.AdSearchKeywordsID=k.AdSearchKeywordsID"; continue;
                            }
                        case "RP":
                            {
                                // The duplicate subquery repeats the main scope (group, then plan,
                                // then user) with unqualified column names, because it reads
                                // AdSearchKeywords without an alias.
                                string sql = " Where ";
                                if (adGroupId != null)
                                    sql += $"AdGroupLocalID={adGroupId.Value}";
                                else if (adPlanId != null)
                                    sql += $"AdPlanLocalID={adPlanId.Value}";
                                else
                                    sql += $"AdUserID={adUserID.Value}";

                                // The global setting decides how duplicates are grouped. Item1
                                // decides whether MatchType must also match, and Item2 sets the
                                // column duplicates are grouped by; an unknown value falls back to
                                // the group.
                                var repeatKeywordSettingModel = Global.RepeatKeywordConfig;
                                var mathType = repeatKeywordSettingModel.Item1;
                                var byWhere = repeatKeywordSettingModel.Item2;
                                string groupOnField = string.Empty;
                                switch (byWhere)
                                {
                                    case RepeatKeywordByWhere.Group:
                                        groupOnField = $"AdGroupLocalID";
                                        break;
                                    case RepeatKeywordByWhere.Plan:
                                        groupOnField = $"AdPlanLocalID";
                                        break;
                                    case RepeatKeywordByWhere.Account:
                                        groupOnField = $"AdUserID";
                                        break;
                                    default: groupOnField = $"AdGroupLocalID"; break;
                                }

                                // With CompleteEqual, MatchType joins the GROUP BY and the join
                                // condition, so the same keyword in two match types is not a
                                // duplicate.
                                string matchType = mathType == RepeatKeywordMathType.CompleteEqual ? ",MatchType " : string.Empty;
                                // The INNER JOIN keeps only keywords that occur more than once in
                                // their group key. For example, grouping by group, two rows
                                // "shoes" in group 4 are both kept, and a single "boots" is
                                // dropped.
                                sqlTables += $@" Inner Join (
                                                        SELECT {groupOnField},Keyword{matchType}
                                                        FROM AdSearchKeywords {sql} 
                                                        GROUP BY {groupOnField},Keyword{matchType} 
                                                        HAVING count(Keyword)>1 
                                                    ) AS rp on rp.{groupOnField}=k.{groupOnField} and rp.Keyword=k.Keyword {(mathType == RepeatKeywordMathType.CompleteEqual ? " and rp.MatchType=k.MatchType " : string.Empty)}";
                                continue;
                            }
                    }
                }
            }

            // The final query selects only local IDs. For example, a group scope of 4 with order
            // g.Price ascending gives "Select k.ID From AdSearchKeywords as k Inner Join AdGroup
            // as g ... Where k.AdGroupLocalID=4 Order By case when ... asc".
            var sql1 = $@"Select k.ID From {sqlTables} Where {string.Join(" And ", condition)} {tempOrder.ToString()}";
            #endregion
            return DBHelper.SafeQueryIgnoreInterrupt(() => dbConnection.Query<long>(sql1));
        }

        /// <summary>
        /// 查询Keyword
        /// </summary>
        public IEnumerable<RankingModel> FindRankingsByIds(IEnumerable<long> ids)
        {
            // LocalStatus is selected twice, the second time under the alias LocalStatus2, so both
            // RankingModel properties are filled from the same column.
            var fields = new string[] { "p.Title as AdPlanTitle", "p.ExpAmt as AdPlanExpAmt", "p.Device as AdPlanDevice", "p.MPercent as AdPlanMPercent" ,  "g.Title as AdGroupTitle", "g.Price as AdGroupPrice" ,
            "k.ID","k.AdPlanLocalID","k.AdGroupLocalID","k.AdPlanID","k.AdGroupID","k.AdSearchKeywordsID","k.AdUserID","k.Keyword","k.KeywordBackup","k.MatchType","k.MatchTypeBackup",
            "k.Price","k.PriceBackup","k.Url","k.UrlBackup","k.MUrl","k.MUrlBackup","k.Score","k.MScore","k.MinPrice","k.LeftPrice","k.Left3Price","k.DisplayStatus","k.MDisplayStatus",
            "k.Status","k.StatusBackup","k.LocalStatus","k.LocalStatus as LocalStatus2","k.IsError","k.Errors","k.LocalUpdateTime","k.RejectCause","k.UnpopularWordsTag"};

            // Rows are matched by online keyword ID (AdSearchKeywordsID), not by local ID, and
            // returned newest local ID first.
            var sql = string.Format(@"Select {0} From AdPlan AS p 
                                        Inner JOIN AdGroup AS g ON g.AdPlanLocalID = p.ID
                                        Inner JOIN AdSearchKeywords AS k ON k.AdGroupLocalID = g.ID
                                        where k.AdSearchKeywordsID in({1})
                                        ORDER BY k.ID DESC", string.Join(",", fields), string.Join(",", ids));
            return dbConnection.Query<RankingModel>(sql);
        }

        public int UpdateDisplayStatus(long id, int? displayStatus)
        {
            // A null status is written as the SQL literal null. The status, ID and the current
            // time as "yyyy-MM-dd HH:mm:ss" text are placed straight into the statement. For
            // example, id 12 and null status give "...SET DisplayStatus=null,...Where ID=12".
            string sql = $"UPDATE {TableName} SET DisplayStatus={(displayStatus == null ? "null" : displayStatus.Value.ToString())},LocalUpdateTime='{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}' Where ID={id}";
            return dbConnection.Execute(sql);
        }

        /// <summary>
        /// 查询Keyword
        /// </summary>
        public IEnumerable<RankingModel> FindOnlines(long adUserID, long adPlanLocalID = 0, long adGroupLocalID = 0)
        {
            var fields = new string[] { "p.Title as AdPlanTitle", "g.Title as AdGroupTitle", "k.ID","k.AdPlanLocalID","k.AdGroupLocalID","k.AdPlanID","k.AdGroupID","k.AdSearchKeywordsID","k.AdUserID","k.Keyword"
                ,"k.Score","k.MScore"};

            // Leaves out rows with LocalStatus 1 at keyword level. The joins below do the same for
            // groups and plans. Unlike the other scoped queries here, the plan ID is checked
            // before the group ID.
            var condition = new List<string>() { "k.LocalStatus!=1" };
            if (adPlanLocalID != 0)
                condition.Add($"k.AdPlanLocalID={adPlanLocalID}");
            else if (adGroupLocalID != 0)
                condition.Add($"k.AdGroupLocalID={adGroupLocalID}");
            else
                condition.Add($"k.AdUserID={adUserID}");
            // The INNER JOINs also drop keywords whose group or plan is missing or has LocalStatus
            // 1. Only titles, IDs, keyword text and scores are returned.
            var sql = string.Format(@"Select {0} From AdSearchKeywords AS k
                                        Inner JOIN AdGroup AS g ON g.ID=k.AdGroupLocalID And g.LocalStatus!=1
                                        Inner JOIN AdPlan AS p ON p.ID=g.AdPlanLocalID And p.LocalStatus!=1
                                        where {1}
                                        ORDER BY k.ID DESC", string.Join(",", fields), string.Join(" And ", condition));
            return dbConnection.Query<RankingModel>(sql);
        }
        #endregion

        #region 资源管理与释放 
        public override void Dispose()
        {
            // Releases the shared command made in the constructor.
            if (dbCmd != null)
                dbCmd.Dispose();
        }
        #endregion
    }
}

/*
 * Reads and writes AdGroup rows in a SQLite database, and runs lookups and counts that join the
 * AdPlan, AdSearchKeywords, AdAdvert and group report tables. The SQL treats most editable columns
 * as pairs: a current value and a Backup copy. Restore copies Backup values back over the current
 * ones, while UpdateBackup and UpdatePicBackup copy current values into the Backup columns.
 * LocalStatus, IsError and Errors record the local edit and error state of each row. Many
 * single-row writes and the duplicate-title checks share one SQLiteCommand created in the
 * constructor, while most reads go through Dapper on the connection. Long ID lists are split into
 * batches or fixed-size chunks before they are placed in IN lists.
 */
using Dapper;
using NewLife;
using Dapper.FastCrud;
using EvroVo.Common;
using Utils = EvroVo.Common.Utils;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;
using Lannemex.Weldetro;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace EvroVo.Domain.Data.Repositories
{
    /// <summary>
    /// dbConnection and the option-based FindItems and FindItemsAsync overloads come from
    /// RepositoryBase&lt;AdGroup&gt;. The explicit ISelectRepository implementation near the end
    /// forwards to FindItemsByIds with both flags left false.
    /// </summary>
    public class AdGroupRepository : RepositoryBase<AdGroup>, IAdGroupRepository, ISelectRepository<AdGroupModel>
    {
        /// <summary>
        /// Most SQL built here names the table through this constant. The bulk statements, Restore,
        /// IsHasGoodsPlan and FindAllID spell AdGroup or adgroup out literally, so renaming the
        /// table means changing those strings as well.
        /// </summary>
        public const string TableName = "AdGroup";
        /// <summary>
        /// This one command is reused by Insert, UpdatePart, UpdateExist, UpdateBackup,
        /// UpdatePicBackup, BatchUpdateAdPlanID, Delete, FindCountExist, FindExist and Find. Each
        /// of them sets CommandText and adds its parameters through AddWithValue on this same
        /// instance, so those calls on one repository have to run one after another.
        /// </summary>
        SQLiteCommand dbCmd;

        public AdGroupRepository(IDbConnection connection) : base(connection)
        {
            // The `as` cast gives null when the connection does not create SQLiteCommand objects.
            // Every method that uses dbCmd would then throw NullReferenceException.
            dbCmd = connection.CreateCommand() as SQLiteCommand;
        }


        public IBulkUpdate<AdGroup> GetBulkUpdater(IEnumerable<string> updateFilds, IEnumerable<string> whereFields = null)
        {
            // A null or empty list of update fields returns null instead of an updater, so callers
            // have to check the result.
            if (updateFilds == null || updateFilds.Count() == 0) return null;

            var sql = new StringBuilder("UPDATE AdGroup Set ");
            foreach (var filed in updateFilds)
            {
                // Field names go into the SQL text unchanged. They must be real column names, and
                // they must also match a case in the setter below or their parameter is never
                // filled.
                sql.Append(string.Format(" {0}=@{0},", filed));
            }
            // Removes the comma left after the last "field=@field" pair.
            sql.Remove(sql.Length - 1, 1);
            sql.Append(" Where ");
            if (whereFields == null || whereFields.Count() == 0)
            {
                // With no where fields given, rows are matched on the local ID alone.
                whereFields = new string[] { "ID" };
            }
            // The where fields are joined with " and ". For example, ["AdPlanLocalID","Title"]
            // becomes " AdPlanLocalID=@AdPlanLocalID  and  Title=@Title ".
            sql.Append(whereFields.Select(filed =>
            {
                return string.Format(" {0}=@{0} ", filed);
            }).Join(" and "));

            // The updater gets a command of its own rather than the shared dbCmd, so its
            // parameters never mix with those of the single-row methods.
            var cmd = dbConnection.CreateCommand() as SQLiteCommand;
            cmd.CommandText = sql.ToString();

            // Maps each field name to the position of its parameter. Update fields take positions
            // 0 to n-1 and where fields follow them. A name that appears twice, within one list or
            // across both lists, makes Dictionary.Add throw ArgumentException. So a column used in
            // the WHERE clause cannot also be updated through this updater.
            var paraIndexMap = new Dictionary<string, int>();
            for (var i = 0; i < updateFilds.Count(); i++)
            {
                cmd.Parameters.Add(new SQLiteParameter(string.Format("@{0}", updateFilds.ElementAt(i))));
                paraIndexMap.Add(updateFilds.ElementAt(i), i);
            }
            for (var i = 0; i < whereFields.Count(); i++)
            {
                cmd.Parameters.Add(new SQLiteParameter(string.Format("@{0}", whereFields.ElementAt(i))));
                // The parameter was just added, so Count - 1 is its position. Because the update
                // fields were added first, this continues the numbering after them.
                paraIndexMap.Add(whereFields.ElementAt(i), cmd.Parameters.Count - 1);
            }

            // Given the parameter collection, an entity and one field name, sets that field's
            // parameter to the entity's value. A name with no case falls to default and leaves the
            // parameter's previous value in place. Adding a column that bulk updates must carry
            // therefore needs a new case here.
            var action = new Action<SQLiteParameterCollection, AdGroup, string>((Parameters, entity, filed) =>
            {
                switch (filed)
                {
                    case nameof(AdGroup.ID): Parameters[paraIndexMap[filed]].Value = entity.ID; break;
                    case nameof(AdGroup.AdPlanLocalID): Parameters[paraIndexMap[filed]].Value = entity.AdPlanLocalID; break;
                    case nameof(AdGroup.AdPlanID): Parameters[paraIndexMap[filed]].Value = entity.AdPlanID; break;
                    case nameof(AdGroup.AdGroupID): Parameters[paraIndexMap[filed]].Value = entity.AdGroupID; break;
                    case nameof(AdGroup.AdUserID): Parameters[paraIndexMap[filed]].Value = entity.AdUserID; break;
                    case nameof(AdGroup.Title): Parameters[paraIndexMap[filed]].Value = entity.Title; break;
                    case nameof(AdGroup.TitleBackup): Parameters[paraIndexMap[filed]].Value = entity.TitleBackup; break;
                    case nameof(AdGroup.Price): Parameters[paraIndexMap[filed]].Value = entity.Price; break;
                    case nameof(AdGroup.PriceBackup): Parameters[paraIndexMap[filed]].Value = entity.PriceBackup; break;
                    case nameof(AdGroup.Negativewords): Parameters[paraIndexMap[filed]].Value = entity.Negativewords; break;
                    case nameof(AdGroup.NegativewordsBackup): Parameters[paraIndexMap[filed]].Value = entity.NegativewordsBackup; break;
                    case nameof(AdGroup.ExactNegativewords): Parameters[paraIndexMap[filed]].Value = entity.ExactNegativewords; break;
                    case nameof(AdGroup.ExactNegativewordsBackup): Parameters[paraIndexMap[filed]].Value = entity.ExactNegativewordsBackup; break;
                    case nameof(AdGroup.Picture): Parameters[paraIndexMap[filed]].Value = entity.Picture; break;
                    case nameof(AdGroup.PictureBackup): Parameters[paraIndexMap[filed]].Value = entity.PictureBackup; break;
                    case nameof(AdGroup.PictureStatus): Parameters[paraIndexMap[filed]].Value = entity.PictureStatus; break;
                    case nameof(AdGroup.IndustryTags): Parameters[paraIndexMap[filed]].Value = entity.IndustryTags; break;
                    case nameof(AdGroup.IndustryTagsBackup): Parameters[paraIndexMap[filed]].Value = entity.IndustryTagsBackup; break;
                    case nameof(AdGroup.Status): Parameters[paraIndexMap[filed]].Value = entity.Status; break;
                    case nameof(AdGroup.StatusBackup): Parameters[paraIndexMap[filed]].Value = entity.StatusBackup; break;
                    case nameof(AdGroup.DisplayStatus): Parameters[paraIndexMap[filed]].Value = entity.DisplayStatus; break;
                    case nameof(AdGroup.LocalStatus): Parameters[paraIndexMap[filed]].Value = entity.LocalStatus; break;
                    case nameof(AdGroup.IsError): Parameters[paraIndexMap[filed]].Value = entity.IsError; break;
                    case nameof(AdGroup.Errors): Parameters[paraIndexMap[filed]].Value = entity.Errors; break;
                    case nameof(AdGroup.LocalUpdateTime): Parameters[paraIndexMap[filed]].Value = entity.LocalUpdateTime; break;
                    case nameof(AdGroup.PicAmount): Parameters[paraIndexMap[filed]].Value = entity.PicAmount; break;
                    case nameof(AdGroup.PicAmountBackup): Parameters[paraIndexMap[filed]].Value = entity.PicAmountBackup; break;
                    case nameof(AdGroup.PicStatusCode): Parameters[paraIndexMap[filed]].Value = entity.PicStatusCode; break;
                    case nameof(AdGroup.PicStatusCodeBackup): Parameters[paraIndexMap[filed]].Value = entity.PicStatusCodeBackup; break;
                    default: break;
                }
            });

            // The command, the setter and both field lists are handed to DBBulkProcessor, which
            // builds the returned updater.
            return DBBulkProcessor<AdGroup>.BuildBulkUpdater(cmd, action, updateFilds, whereFields);
        }

        /// <summary>
        /// Builds a reusable inserter for rows taken from the online side. Each Backup column is
        /// bound to the same parameter as its current column, so inserted rows start with Backup
        /// equal to the current value.
        /// </summary>
        public IBulkInsert<AdGroup> GetBulkInsertByOnline()
        {
            // LocalStatus is written as 0 and IsError as 0, with Errors left null. The timestamp
            // is formatted once, when this method runs, and embedded as text, so every row
            // inserted through the returned inserter gets that same LocalUpdateTime. The trailing
            // SELECT last_insert_rowid() yields the new row's ID.
            var sql = $@"INSERT INTO AdGroup
                        (AdPlanLocalID, AdPlanID, AdGroupID, AdUserID, Title, TitleBackup,Price,PriceBackup,Negativewords,NegativewordsBackup,
                        ExactNegativewords,ExactNegativewordsBackup,Picture,PictureBackup,Status,StatusBackup,DisplayStatus,PicAmount,PicAmountBackup,PicStatusCode,PicStatusCodeBackup,PictureStatus,IndustryTags,IndustryTagsBackup,
                        LocalStatus,IsError,Errors,LocalUpdateTime)
                        VALUES(@AdPlanLocalID, @AdPlanID, @AdGroupID, @AdUserID, @Title,@Title, @Price, @Price, @Negativewords, @Negativewords,
                        @ExactNegativewords,@ExactNegativewords,@Picture,@Picture,@Status,@Status,@DisplayStatus,@PicAmount,@PicAmount,@PicStatusCode,@PicStatusCode,@PictureStatus,@IndustryTags,@IndustryTags,
                        0,0,null,'{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}');SELECT last_insert_rowid();";

            var cmd = dbConnection.CreateCommand() as SQLiteCommand;
            cmd.CommandText = sql;
            // Parameters bind by name in the SQL, so a name used twice, such as @Title, needs only
            // one parameter. The setter below assigns them by position, though, so the order of
            // these Add calls and the indexes in the setter must stay in step.
            cmd.Parameters.Add(new SQLiteParameter("@AdPlanLocalID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdPlanID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdGroupID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdUserID"));
            cmd.Parameters.Add(new SQLiteParameter("@Title"));
            cmd.Parameters.Add(new SQLiteParameter("@Price"));
            cmd.Parameters.Add(new SQLiteParameter("@Negativewords"));
            cmd.Parameters.Add(new SQLiteParameter("@ExactNegativewords"));
            cmd.Parameters.Add(new SQLiteParameter("@Picture"));
            cmd.Parameters.Add(new SQLiteParameter("@Status"));
            cmd.Parameters.Add(new SQLiteParameter("@DisplayStatus"));
            cmd.Parameters.Add(new SQLiteParameter("@PicAmount"));
            cmd.Parameters.Add(new SQLiteParameter("@PicStatusCode"));
            cmd.Parameters.Add(new SQLiteParameter("@PictureStatus"));
            cmd.Parameters.Add(new SQLiteParameter("@IndustryTags"));
            // Copies the entity's values into the parameters by position. For example,
            // parameters[4] is @Title, which feeds both Title and TitleBackup in the statement
            // above.
            var action = new Action<SQLiteParameterCollection, AdGroup>((parameters, group) =>
            {
                parameters[0].Value = group.AdPlanLocalID;
                parameters[1].Value = group.AdPlanID;
                parameters[2].Value = group.AdGroupID;
                parameters[3].Value = group.AdUserID;
                parameters[4].Value = group.Title;
                parameters[5].Value = group.Price;
                parameters[6].Value = group.Negativewords;
                parameters[7].Value = group.ExactNegativewords;
                parameters[8].Value = group.Picture;
                parameters[9].Value = group.Status;
                parameters[10].Value = group.DisplayStatus;
                parameters[11].Value = group.PicAmount;
                parameters[12].Value = group.PicStatusCode;
                parameters[13].Value = group.PictureStatus;
                parameters[14].Value = group.IndustryTags;
            });
            // The command and setter go to DBBulkProcessor. The true flag is passed through
            // unchanged.
            return DBBulkProcessor<AdGroup>.BuildBulkInserter(cmd, action, true);
        }


        /// <summary>
        /// Builds a reusable inserter for rows created locally. Only current columns are written,
        /// and LocalStatus is the literal 1. IsError and Errors come from the entity. Backup
        /// columns are not listed, so they take the table's column defaults. The timestamp is
        /// embedded once, as in the online inserter.
        /// </summary>
        public IBulkInsert<AdGroup> GetBulkInsertByLocal()
        {
            var sql = $@"INSERT INTO AdGroup
                        (AdPlanLocalID, AdPlanID, AdGroupID,AdUserID, Title, Price,Negativewords, ExactNegativewords,Picture,Status,DisplayStatus,PicAmount,PicStatusCode,PictureStatus,IndustryTags,
                        LocalStatus,IsError,Errors,LocalUpdateTime)
                        VALUES(@AdPlanLocalID, @AdPlanID,@AdGroupID, @AdUserID, @Title, @Price,  @Negativewords, @ExactNegativewords,@Picture,@Status,@DisplayStatus,@PicAmount,@PicStatusCode,@PictureStatus,@IndustryTags,
                        1,@IsError,@Errors,'{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}');SELECT last_insert_rowid();";

            var cmd = dbConnection.CreateCommand() as SQLiteCommand;
            cmd.CommandText = sql;
            cmd.Parameters.Add(new SQLiteParameter("@AdPlanLocalID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdPlanID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdGroupID"));
            cmd.Parameters.Add(new SQLiteParameter("@AdUserID"));
            cmd.Parameters.Add(new SQLiteParameter("@Title"));
            cmd.Parameters.Add(new SQLiteParameter("@Price"));
            cmd.Parameters.Add(new SQLiteParameter("@Negativewords"));
            cmd.Parameters.Add(new SQLiteParameter("@ExactNegativewords"));
            cmd.Parameters.Add(new SQLiteParameter("@Picture"));
            cmd.Parameters.Add(new SQLiteParameter("@Status"));
            cmd.Parameters.Add(new SQLiteParameter("@DisplayStatus"));
            // @IsError and @Errors sit between @DisplayStatus and @PicAmount. From position 11
            // onward the indexes therefore differ from the online inserter's: PicAmount is 13 here
            // but 11 there.
            cmd.Parameters.Add(new SQLiteParameter("@IsError"));
            cmd.Parameters.Add(new SQLiteParameter("@Errors"));
            cmd.Parameters.Add(new SQLiteParameter("@PicAmount"));
            cmd.Parameters.Add(new SQLiteParameter("@PicStatusCode"));
            cmd.Parameters.Add(new SQLiteParameter("@PictureStatus"));
            cmd.Parameters.Add(new SQLiteParameter("@IndustryTags"));
            var action = new Action<SQLiteParameterCollection, AdGroup>((parameters, group) =>
            {
                parameters[0].Value = group.AdPlanLocalID;
                parameters[1].Value = group.AdPlanID;
                parameters[2].Value = group.AdGroupID;
                parameters[3].Value = group.AdUserID;
                parameters[4].Value = group.Title;
                parameters[5].Value = group.Price;
                parameters[6].Value = group.Negativewords;
                parameters[7].Value = group.ExactNegativewords;
                parameters[8].Value = group.Picture;
                parameters[9].Value = group.Status;
                parameters[10].Value = group.DisplayStatus;
                parameters[11].Value = group.IsError;
                parameters[12].Value = group.Errors;
                parameters[13].Value = group.PicAmount;
                parameters[14].Value = group.PicStatusCode;
                parameters[15].Value = group.PictureStatus;
                parameters[16].Value = group.IndustryTags;
            });
            return DBBulkProcessor<AdGroup>.BuildBulkInserter(cmd, action, true);
        }

        public void Restore(long userId)
        {
            // Only rows with LocalStatus -1 or 2, or with PictureStatus 1 but not added locally, are
            // touched. Rows already at 0 keep their values, and PictureStatus goes back to 0 together
            // with the picture fields.
            string sql = $@"update AdGroup set IsError=0,Errors=null,LocalStatus=0,Title=TitleBackup,Status=StatusBackup,Price=PriceBackup,Negativewords=NegativewordsBackup,ExactNegativewords=ExactNegativewordsBackup,
                        IndustryTags=IndustryTagsBackup,Picture=PictureBackup,PictureStatus=0,PicAmount=PicAmountBackup,PicStatusCode=PicStatusCodeBackup
                        where AdUserID = @AdUserID and (LocalStatus in (-1, 2) or (PictureStatus=1 and IFNULL(LocalStatus,0)!=1))";

            // One command runs both statements. The @AdUserID parameter added here stays attached
            // to it, so the DELETE below binds the same user.
            using (var command = dbConnection.CreateCommand())
            {
                command.CommandText = sql;
                command.Parameters.Add(new SQLiteParameter("@AdUserID", userId));
                command.ExecuteNonQuery();

                // LocalStatus 1 rows are kept out of the UPDATE's filter above, so they are
                // removed here instead of being restored from Backup columns.
                sql = $"delete from AdGroup where AdUserID=@AdUserID and LocalStatus=1";
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Inserts one row through the shared command and writes the new row ID back to entity.ID.
        /// Price (0.30), Status (1) and LocalStatus (LocalStatus.Add) are filled in only when they
        /// are null, so values the caller set win. The passed entity is changed in place.
        /// </summary>
        public void Insert(AdGroup entity)
        {
            if (!entity.Price.HasValue) { entity.Price = 0.30M; }
            if (!entity.Status.HasValue) { entity.Status = 1; }
            if (!entity.LocalStatus.HasValue) { entity.LocalStatus = (int)LocalStatus.Add; }
            entity.LocalUpdateTime = DateTime.Now;
            // No Backup column is written, so a row inserted here has empty or default backups
            // until UpdateBackup copies its current values.
            var sql = $@"INSERT INTO AdGroup
                            (AdPlanLocalID, AdPlanID,AdGroupID, AdUserID, Title, Price,Negativewords, ExactNegativewords,IndustryTags,Picture,Status,DisplayStatus,PicAmount,PicStatusCode,PictureStatus,
                            LocalStatus,IsError,Errors,LocalUpdateTime)
                            VALUES(@AdPlanLocalID,@AdPlanID,@AdGroupID ,@AdUserID,@Title,@Price,@Negativewords, @ExactNegativewords,@IndustryTags,@Picture,@Status,@DisplayStatus,@PicAmount,@PicStatusCode,@PictureStatus,
                            @LocalStatus,@IsError,@Errors,@LocalUpdateTime);SELECT last_insert_rowid();";
            dbCmd.CommandText = sql;
            dbCmd.Parameters.AddWithValue("@AdPlanLocalID", entity.AdPlanLocalID);
            dbCmd.Parameters.AddWithValue("@AdPlanID", entity.AdPlanID);
            dbCmd.Parameters.AddWithValue("@AdGroupID", entity.AdGroupID);
            dbCmd.Parameters.AddWithValue("@AdUserID", entity.AdUserID);
            dbCmd.Parameters.AddWithValue("@Title", entity.Title);
            dbCmd.Parameters.AddWithValue("@Price", entity.Price);
            dbCmd.Parameters.AddWithValue("@Negativewords", entity.Negativewords);
            dbCmd.Parameters.AddWithValue("@ExactNegativewords", entity.ExactNegativewords);
            dbCmd.Parameters.AddWithValue("@IndustryTags", entity.IndustryTags);
            dbCmd.Parameters.AddWithValue("@Picture", entity.Picture);
            dbCmd.Parameters.AddWithValue("@Status", entity.Status);
            dbCmd.Parameters.AddWithValue("@DisplayStatus", entity.DisplayStatus);
            dbCmd.Parameters.AddWithValue("@LocalStatus", entity.LocalStatus);
            dbCmd.Parameters.AddWithValue("@IsError", entity.IsError);
            dbCmd.Parameters.AddWithValue("@Errors", entity.Errors);
            dbCmd.Parameters.AddWithValue("@LocalUpdateTime", entity.LocalUpdateTime);
            dbCmd.Parameters.AddWithValue("@PicAmount", entity.PicAmount);
            dbCmd.Parameters.AddWithValue("@PicStatusCode", entity.PicStatusCode);
            dbCmd.Parameters.AddWithValue("@PictureStatus", entity.PictureStatus);

            // ExecuteScalar yields the value of the trailing SELECT last_insert_rowid(). When it
            // returns null, entity.ID is left as it was.
            var obj = dbCmd.ExecuteScalar();
            if (obj != null)
            {
                entity.ID = obj.ToLong();
            }
        }

        public int UpdatePart(AdGroup entity)
        {
            entity.LocalUpdateTime = DateTime.Now;
            StringBuilder builder = new StringBuilder();

            if (entity.Title != null)
            {
                builder.Append("Title=@Title,");
                dbCmd.Parameters.AddWithValue("@Title", entity.Title);
            }
            if (entity.Picture != null)
            {
                builder.Append("Picture=@Picture,");
                dbCmd.Parameters.AddWithValue("@Picture", entity.Picture);
            }
            if (entity.Price.HasValue)
            {
                builder.Append("Price=@Price,");
                dbCmd.Parameters.AddWithValue("@Price", entity.Price);
            }
            if (entity.Status.HasValue)
            {
                builder.Append("Status=@Status,");
                dbCmd.Parameters.AddWithValue("@Status", entity.Status);
            }
            if (entity.Negativewords != null)
            {
                builder.Append("Negativewords=@Negativewords,");
                dbCmd.Parameters.AddWithValue("@Negativewords", entity.Negativewords);
            }
            if (entity.ExactNegativewords != null)
            {
                builder.Append("ExactNegativewords=@ExactNegativewords,");
                dbCmd.Parameters.AddWithValue("@ExactNegativewords", entity.ExactNegativewords);
            }
            if (entity.IndustryTags != null)
            {
                builder.Append("IndustryTags=@IndustryTags,");
                dbCmd.Parameters.AddWithValue("@IndustryTags", entity.IndustryTags);
            }
            if (entity.LocalStatus.HasValue)
            {
                builder.Append("LocalStatus=@LocalStatus,");
                dbCmd.Parameters.AddWithValue("@LocalStatus", entity.LocalStatus);
            }
            if (entity.IsError.HasValue)
            {
                builder.Append("IsError=@IsError,");
                dbCmd.Parameters.AddWithValue("@IsError", entity.IsError);
            }
            if (entity.Errors != null)
            {
                builder.Append("Errors=@Errors,");
                dbCmd.Parameters.AddWithValue("@Errors", entity.Errors);
            }
            if (entity.PicAmount.HasValue)
            {
                builder.Append("PicAmount=@PicAmount,");
                dbCmd.Parameters.AddWithValue("@PicAmount", entity.PicAmount);
            }
            if (entity.PicStatusCode.HasValue)
            {
                builder.Append("PicStatusCode=@PicStatusCode,");
                dbCmd.Parameters.AddWithValue("@PicStatusCode", entity.PicStatusCode);
            }
            // LocalUpdateTime is always appended last and without a comma. So the SET list is
            // never empty and never ends in a comma, even when no other field is set.
            builder.Append("LocalUpdateTime=@LocalUpdateTime");
            dbCmd.Parameters.AddWithValue("@LocalUpdateTime", entity.LocalUpdateTime);
            // Rows are matched on entity.ID. An ID that does not exist changes nothing, and the
            // method returns 0.
            dbCmd.Parameters.AddWithValue("@ID", entity.ID);

            var parameterStr = builder.ToString();

            var sql = $"UPDATE {TableName} SET {parameterStr} Where ID=@ID";
            dbCmd.CommandText = sql;
            return dbCmd.ExecuteNonQuery();
        }


        /// <summary>
        /// Adds or removes the duplicate-name message on the other group in the same plan that has
        /// the same title. It returns that other row after writing it, or null when no single match
        /// exists or its error text would not change.
        /// </summary>
        public AdGroup UpdateExist(AdGroup entity, bool isAddError = false)
        {
            if (FindCountExist(entity) != 1)//只有一起重复组时才行，多个重复组手工处理
            {
                return null;
            }

            // FindExist applies the same filter as FindCountExist, which excludes entity.ID
            // itself. With a count of exactly 1 it returns that one other row.
            var existEntity = FindExist(entity);
            var errorMes = "推广组名称已存在，不允许重复";
            if (isAddError)
            {
                // The message is already recorded, so nothing is added twice.
                if (existEntity.IsError.HasValue && existEntity.IsError.Value && !string.IsNullOrWhiteSpace(existEntity.Errors) && existEntity.Errors.Contains(errorMes))
                {
                    return null;
                }
                // Appends the message on a new line. For example, Errors "X" becomes "X\r\nM",
                // where M is errorMes. Null or blank Errors become just M.
                existEntity.Errors = !string.IsNullOrWhiteSpace(existEntity.Errors) ? existEntity.Errors + "\r\n" + errorMes : errorMes;
            }
            else
            {
                // There is no recorded message to remove, so the row is left untouched.
                if (!existEntity.IsError.HasValue || !existEntity.IsError.Value || string.IsNullOrWhiteSpace(existEntity.Errors) || !existEntity.Errors.Contains(errorMes))
                {
                    return null;
                }
                // Removes the message together with its line break. The form with a leading break
                // is tried first, then the form with a trailing break, then the message on its
                // own. For example, "X\r\nM\r\nY" becomes "X\r\nY", and "M\r\nY" becomes "Y".
                existEntity.Errors = existEntity.Errors.Replace("\r\n" + errorMes, "").Replace(errorMes + "\r\n", "").Replace(errorMes, "");
            }

            // IsError follows from whether any text is left. An Errors value that was only M
            // becomes "", which sets IsError to false.
            existEntity.IsError = !string.IsNullOrWhiteSpace(existEntity.Errors);
            existEntity.LocalUpdateTime = DateTime.Now;
            // Only the error fields and the timestamp are written. LocalStatus and the edited
            // values of the other row stay as they are.
            var sql = $"UPDATE {TableName} SET IsError=@IsError,Errors=@Errors,LocalUpdateTime=@LocalUpdateTime Where ID=@ID";
            dbCmd.CommandText = sql;
            dbCmd.Parameters.AddWithValue("@ID", existEntity.ID);
            dbCmd.Parameters.AddWithValue("@LocalUpdateTime", existEntity.LocalUpdateTime);
            dbCmd.Parameters.AddWithValue("@IsError", existEntity.IsError);
            dbCmd.Parameters.AddWithValue("@Errors", existEntity.Errors);
            dbCmd.ExecuteNonQuery();
            return existEntity;

        }

        /// <summary>
        /// Copies the stored current values into their Backup columns. It also stores the online
        /// AdGroupID and DisplayStatus and sets LocalStatus to Normal, then returns the number of
        /// rows changed. In SQLite the right side of each SET item reads the row as it was before
        /// the UPDATE, so the order of the assignments does not matter. Picture columns are not
        /// included here; UpdatePicBackup handles them.
        /// </summary>
        public int UpdateBackup(SimpleGroupModel entity)
        {
            StringBuilder builder = new StringBuilder(@"TitleBackup=Title,PriceBackup=Price,NegativewordsBackup=Negativewords,ExactNegativewordsBackup=ExactNegativewords,PicAmountBackup=PicAmount,PicStatusCodeBackup=PicStatusCode,IndustryTagsBackup=IndustryTags,
                                                   StatusBackup=Status,AdGroupID=@AdGroupID,LocalStatus=@LocalStatus,LocalUpdateTime=@LocalUpdateTime,DisplayStatus=@DisplayStatus");

            var parameterStr = builder.ToString();

            var sql = $"UPDATE {TableName} SET {parameterStr} Where ID=@ID";
            dbCmd.CommandText = sql;

            dbCmd.Parameters.AddWithValue("@AdGroupID", entity.AdGroupID);
            dbCmd.Parameters.AddWithValue("@LocalStatus", (int)LocalStatus.Normal);
            dbCmd.Parameters.AddWithValue("@LocalUpdateTime", DateTime.Now);
            dbCmd.Parameters.AddWithValue("@DisplayStatus", entity.DisplayStatus);
            dbCmd.Parameters.AddWithValue("@ID", entity.ID);

            return dbCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Sets Picture and PictureBackup to the same new value, and likewise PicStatusCode and
        /// PicStatusCodeBackup. PicAmountBackup copies the stored PicAmount, and PicAmount itself
        /// is left unchanged. PictureStatus is taken from the model.
        /// </summary>
        public int UpdatePicBackup(SimplePicModel entity)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("PictureStatus=@PictureStatus,Picture=@Picture,PictureBackup=@Picture,PicStatusCodeBackup=@PicStatusCode,PicStatusCode=@PicStatusCode,PicAmountBackup=PicAmount,LocalUpdateTime=@LocalUpdateTime");

            var parameterStr = builder.ToString();

            var sql = $"UPDATE {TableName} SET {parameterStr} Where ID=@ID";
            dbCmd.CommandText = sql;

            dbCmd.Parameters.AddWithValue("@Picture", entity.Picture);
            dbCmd.Parameters.AddWithValue("@PictureStatus", entity.PictureStatus);
            dbCmd.Parameters.AddWithValue("@PicStatusCode", entity.PicStatusCode);
            dbCmd.Parameters.AddWithValue("@LocalUpdateTime", DateTime.Now);
            dbCmd.Parameters.AddWithValue("@ID", entity.ID);

            return dbCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// The argument is a plan. Its local ID is matched against AdPlanLocalID, so every group of
        /// that plan receives the plan's AdPlanID. The plan entity's LocalUpdateTime is changed as
        /// a side effect, and the return value is the number of groups updated.
        /// </summary>
        public int BatchUpdateAdPlanID(AdPlan entity)
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("AdPlanID=@AdPlanID,LocalUpdateTime=@LocalUpdateTime");
            entity.LocalUpdateTime = DateTime.Now;

            var parameterStr = builder.ToString();

            var sql = $"UPDATE {TableName} SET {parameterStr} Where AdPlanLocalID=@ID";
            dbCmd.CommandText = sql;

            dbCmd.Parameters.AddWithValue("@AdPlanID", entity.AdPlanID);
            dbCmd.Parameters.AddWithValue("@ID", entity.ID);
            dbCmd.Parameters.AddWithValue("@LocalUpdateTime", entity.LocalUpdateTime);

            return dbCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Deletes a group with its keywords, adverts and AdZenmeNia rows. Returns the IDs of the
        /// deleted keywords, or null when the group had none.
        /// </summary>
        public List<long> Delete(long id)
        {
            // The list stays null unless the select returns at least one keyword ID.
            List<long> keywordIdList = null;
            //删除推广组

            var sqlAdPlan = $"DELETE FROM {TableName} WHERE ID={id}";
            // id is a long, so the interpolated SQL contains only digits.
            var sqlSelectKeyword = $"Select ID FROM {AdSearchKeywordsRepository.TableName} WHERE AdGroupLocalID={id}";
            var sqlDeleteKeyword = $"DELETE FROM {AdSearchKeywordsRepository.TableName} WHERE AdGroupLocalID={id}";
            var sqlDeleteAdvert = $"DELETE FROM {AdAdvertRepository.TableName} WHERE AdGroupLocalID={id}";
            var sqlDeleteZenmenia = $"DELETE FROM {AdZenmeNiaRepository.TableName} WHERE AdGroupLocalID={id}";


            // The keyword IDs must be read before the keyword DELETE below runs, or the list would
            // always come back empty. The using block closes the reader before the shared command
            // is reused.
            dbCmd.CommandText = sqlSelectKeyword;
            using (var reader = dbCmd.ExecuteReader())
            {
                var keywordIdResult = reader.Parse<long>().ToList();
                if (keywordIdResult != null && keywordIdResult.Count > 0)
                {
                    keywordIdList = keywordIdResult;
                }
            }

            dbCmd.CommandText = sqlAdPlan;
            dbCmd.ExecuteNonQuery();

            dbCmd.CommandText = sqlDeleteKeyword;
            dbCmd.ExecuteNonQuery();

            dbCmd.CommandText = sqlDeleteAdvert;
            dbCmd.ExecuteNonQuery();

            dbCmd.CommandText = sqlDeleteZenmenia;
            dbCmd.ExecuteNonQuery();

            return keywordIdList;
        }

        /// <summary>
        /// Loads the ID, Title and Status of the given groups, then fills in their keyword and
        /// advert counts from two grouped queries. The counts are matched back to the groups
        /// through dictionaries keyed on the local group ID.
        /// </summary>
        public IEnumerable<GroupStatistics> GetGroupMaterilCount(IEnumerable<long> groupIds)
        {
            // Dapper expands "in @GroupIds" into one parameter per element of the sequence.
            var keyWordSql = @"select adGroup.ID,adGroup.Title,adGroup.Status
                                from adGroup 
                                where adGroup.ID in  @GroupIds 
                                order by ID desc";

            var groupResult = dbConnection.Query<GroupStatistics>(keyWordSql, new { GroupIds = groupIds });


            // Each keyword counts 1 unless its LocalStatus is -1, and a null status is treated as
            // 0, so it counts. For example, statuses -1, null and 2 give 0 + 1 + 1 = 2.
            var countSql = @"select AdGroupLocalID as GroupLocalId, sum(case IFNULL(AdSearchKeywords.[LocalStatus],0) when -1 then 0 else 1 end) as MetrialCount
                            from AdSearchKeywords
                            where AdGroupLocalID in @GroupIds
                            group by AdGroupLocalID";
            // GROUP BY yields one row per group, so ToDictionary never meets a duplicate key.
            var keywordGroup = dbConnection.Query<MaterilCount>(countSql, new { GroupIds = groupIds }).ToDictionary(b => b.GroupLocalId);

            countSql = @"select AdGroupLocalID as GroupLocalId, sum(case IFNULL(AdAdvert.[LocalStatus],0) when -1 then 0 else 1 end)  as MetrialCount
                            from AdAdvert
                            where AdGroupLocalID in @GroupIds
                            group by AdGroupLocalID";
            var ideaGroup = dbConnection.Query<MaterilCount>(countSql, new { GroupIds = groupIds }).ToDictionary(b => b.GroupLocalId);

            // Groups with no keyword or no advert rows are absent from the dictionaries, so they
            // keep the default values of ValidKeywordAmount or ValidIdeaAmount.
            foreach (var groupStat in groupResult)
            {
                if (keywordGroup.ContainsKey(groupStat.ID))
                {
                    groupStat.ValidKeywordAmount = keywordGroup[groupStat.ID].MetrialCount;
                }
                if (ideaGroup.ContainsKey(groupStat.ID))
                {
                    groupStat.ValidIdeaAmount = ideaGroup[groupStat.ID].MetrialCount;
                }
            }
            // Dapper's Query buffers its results by default, so the objects changed in the loop
            // above are the ones returned.
            return groupResult;
        }

        /// <summary>
        /// Returns all groups of one user through the base class's option-based query, after
        /// CommonHelper.ValidateAdUserID has checked the ID.
        /// </summary>
        public IEnumerable<AdGroup> FindItems(long adUserID)
        {
            Utils.CommonHelper.ValidateAdUserID(adUserID);

            return FindItems(options =>
            {
                options.Where($"{nameof(AdGroup.AdUserID)}=@AdUserID")
                    .WithParameters(new { AdUserID = adUserID });
            });
        }

        /// <summary>
        /// Returns one row per plan and group pair of a user, with only IDs and titles. When key is
        /// given, rows are kept only if the plan title or the group title contains it.
        /// </summary>
        public IEnumerable<AdModel> FindItems(long adUserID, string key)
        {
            var fields = new string[]{
                $"p.ID as {nameof(AdModel.AdPlanLocalID)}",
                $"p.Title as {nameof(AdModel.AdPlanTitle)}",
                $"g.ID as {nameof(AdModel.AdGroupLocalID)}",
                $"g.Title as {nameof(AdModel.AdGroupTitle)}"
            };

            var condition = $"p.{nameof(AdGroup.AdUserID)}=@AdUserID";
            if (!string.IsNullOrEmpty(key))
            {
                // The key is wrapped in % signs but is not escaped here. Any % or _ it contains
                // therefore acts as a wildcard unless it is already preceded by the '/' escape
                // character.
                key = $"%{key}%";
                condition += $" and (p.Title like @Key ESCAPE '/' or g.Title like @Key  ESCAPE '/') ";
            }
            // LEFT JOIN keeps plans that have no groups, as one row each with null group columns.
            // Rows are ordered newest plan first, then newest group within each plan.
            var sql = $@"Select {fields.Join(",")} From {AdPlanRepository.TableName} AS p 
                                        LEFT JOIN {TableName} AS g ON g.AdPlanLocalID = p.ID
                                        where {condition}
                                        ORDER BY p.ID DESC,g.ID DESC";
            return dbConnection.Query<AdModel>(sql, new { AdUserID = adUserID, Key = key });
        }


        /// <summary>
        /// Returns plan and group columns for export, selected either by one plan or by a list of
        /// group IDs.
        /// </summary>
        public IEnumerable<AdModel> FindItemsForExport(long? planID, List<long> groupIDs)
        {
            var fields = new string[]{
                $"p.ID as {nameof(AdModel.AdPlanLocalID)}",
                "p.AdPlanID",
                $"p.Title as {nameof(AdModel.AdPlanTitle)}",
                $"p.ExpAmt",
                $"p.Device",
                $"p.Region",
                $"p.IsSearchLocation",
                $"p.Schedule",
                $"p.MobileHighQualitySwitch as MobileHighQualitySwitch",
                $"p.MobileHighQualityPremium as MobileHighQualityPremium",
                $"p.Negativewords as {nameof(AdModel.AdPlanNegativewords)} ",
                $"p.ExactNegativewords as {nameof(AdModel.AdPlanExactNegativewords)}",
                $"p.MPercent as {nameof(AdModel.AdPlanMPercent)}",
                $"p.Status as {nameof(AdModel.AdPlanStatus)}",
                $"p.StartDate",
                $"p.EndDate",
                $"p.PlanServiceRatio",
                $"p.AdPlanAreaRatio",

                $"g.ID as {nameof(AdModel.AdGroupLocalID)}",
                $"g.AdGroupID",
                $"g.Title as {nameof(AdModel.AdGroupTitle)}",
                $"g.Price as {nameof(AdModel.AdGroupPrice)}",
                $"g.Negativewords as {nameof(AdModel.AdGroupNegativewords)}",
                $"g.ExactNegativewords as {nameof(AdModel.AdGroupExactNegativewords)}",
                $"g.Status as {nameof(AdModel.AdGroupStatus)}",
                $"g.IndustryTags as {nameof(AdModel.AdGroupIndustryTags)}",
            };
            var condition = "";
            // A plan ID takes precedence; when it is given, groupIDs is ignored.
            if (planID.HasValue)
            {
                condition = $"p.ID=" + planID;
            }
            else
            {
                condition = $"g.ID in (" + groupIDs.Join(",") + ")";
            }
            var sql = $@"Select {fields.Join(",")} From {AdPlanRepository.TableName} AS p 
                                        LEFT JOIN {TableName} AS g ON g.AdPlanLocalID = p.ID
                                        where {condition}
                                        ORDER BY p.ID DESC,g.ID DESC";
            // All values are already in the SQL text, so no parameter object is passed.
            return dbConnection.Query<AdModel>(sql, null);
        }

        /// <summary>
        /// Returns the groups of one plan through the base class's option-based query.
        /// </summary>
        public IEnumerable<AdGroup> FindItemsByAdPlanLocalID(long adPlanLocalID)
        {

            return FindItems(options =>
            {
                options.Where($"{nameof(AdGroup.AdPlanLocalID)}=@AdPlanLocalID")
                    .WithParameters(new { AdPlanLocalID = adPlanLocalID });
            });
        }

        /// <summary>
        /// Returns dynamic rows of (id, KeywordsAmount). COUNT ignores the NULLs produced by the
        /// LEFT JOIN, so a group with no keywords gets 0.
        /// </summary>
        public IEnumerable<object> GetSubKeywordsCount(IEnumerable<long> adGroupLocalIDs)
        {
            var sql = @"select adgroup.id,count(AdSearchKeywords.id) as KeywordsAmount
                            from adgroup
                            left join AdSearchKeywords on adgroup.id = AdSearchKeywords.AdGroupLocalID
                            where adgroup.id in (" + string.Join(",", adGroupLocalIDs) + @")
                            group by adgroup.id";
            return dbConnection.Query(sql);
        }
        /// <summary>
        /// Returns dynamic rows of (id, IdeasAmount) with the same LEFT JOIN counting, so a group
        /// with no adverts gets 0.
        /// </summary>
        public IEnumerable<object> GetSubIdeasCount(IEnumerable<long> adGroupLocalIDs)
        {
            var sql = @"select adgroup.id,count(AdAdvert.id) as IdeasAmount
                            from adgroup
                            left join AdAdvert on adgroup.id = AdAdvert.AdGroupLocalID
                            where adgroup.id in (" + string.Join(",", adGroupLocalIDs) + @")
                            group by adgroup.id";
            return dbConnection.Query(sql);
        }
        /// <summary>
        /// The conditions on AdAdvert sit in WHERE, which drops groups that have no matching
        /// advert. Those groups are missing from the result rather than reported with 0, unlike the
        /// two methods above.
        /// </summary>
        public IEnumerable<object> GetSubValidIdeasCount(IEnumerable<long> adGroupLocalIDs)
        {
            var sql = @"select adgroup.id,count(AdAdvert.id) as IdeasAmount
                            from adgroup
                            left join AdAdvert on adgroup.id = AdAdvert.AdGroupLocalID
                            where adgroup.id in (" + string.Join(",", adGroupLocalIDs) + @")
                            and AdAdvert.StatusBackup=1 and AdAdvert.DisplayStatus=1
                            group by adgroup.id";
            return dbConnection.Query(sql);
        }

        /// <summary>
        /// Asynchronous form of FindItemsByAdPlanLocalID, using the same filter through the base
        /// class.
        /// </summary>
        public Task<IEnumerable<AdGroup>> FindItemsByAdPlanLocalIDAsync(long adPlanLocalID)
        {
            return FindItemsAsync(options =>
            {
                options.Where($"{nameof(AdGroup.AdPlanLocalID)}=@AdPlanLocalID")
                    .WithParameters(new { AdPlanLocalID = adPlanLocalID });
            });
        }

        public Task<IEnumerable<AdGroup>> FindItemsAsync(AdGroup entity)
        {

            StringBuilder builder = new StringBuilder();

            builder.Append(" AdUserID=@AdUserID");
            if (entity.ID != 0)
            {
                builder.Append(" And ID=@ID");
            }
            if (entity.AdPlanLocalID != 0)
            {
                builder.Append(" And AdPlanLocalID=@AdPlanLocalID");
            }
            if (entity.AdGroupID != 0)
            {
                builder.Append(" And AdGroupID=@AdGroupID");
            }
            if (entity.Title != null)
            {
                builder.Append(" And Title=@Title");
            }

            var sql = $"Select * From {TableName} Where {builder.ToString()} Order By ID Desc";
            return dbConnection.QueryAsync<AdGroup>(sql, entity);
        }


        /// <summary>
        /// Returns groups with a few plan columns, filtered by the non-empty fields of the model.
        /// The INNER JOIN drops any group whose plan row is missing. The cancellation token and the
        /// step callback go to QueryWithProgress.
        /// </summary>
        public IEnumerable<AdGroupModel> FindItems(AdModel model, CancellationToken cancellationToken, Action<long> stepCallback = null)
        {
            var fields = new string[]{
                $"p.Title as {nameof(AdGroupModel.AdPlanTitle)}",
                $"p.ExpAmt as {nameof(AdGroupModel.AdPlanExpAmt)}",
                $"p.Device as {nameof(AdGroupModel.AdPlanDevice)}",
                $"g.*"
            };

            StringBuilder builder = new StringBuilder($"g.{nameof(AdGroupModel.AdUserID)}=@AdUserID");
            if (model.AdPlanLocalID != 0)
            {
                builder.Append(" And p.ID=@AdPlanLocalID");
            }
            if (model.AdGroupLocalID != 0)
            {
                builder.Append(" And g.ID=@AdGroupLocalID");
            }
            if (model.AdGroupID != 0)
            {
                builder.Append(" And g.AdGroupID=@AdGroupID");
            }
            if (model.AdGroupTitle != null)
            {
                builder.Append(" And g.Title=@AdGroupTitle");
            }

            var sql = $@"Select {fields.Join(",")} From {AdPlanRepository.TableName} AS p 
                                        Inner JOIN {TableName} AS g ON g.AdPlanLocalID = p.ID
                                        where {builder.ToString()}
                                        ORDER BY g.ID DESC";


            // When cancellation was already requested, the method returns null rather than an
            // empty sequence, so callers must handle null.
            if (cancellationToken.IsCancellationRequested) return null;
            return dbConnection.QueryWithProgress<AdGroupModel>(new CommandDefinition(sql, model, cancellationToken: cancellationToken), stepCallback);
        }

        /// <summary>
        /// Counts with the same filters as the AdModel FindItems, but on AdGroup alone. A group
        /// whose plan row is missing is counted here even though that query would not return it.
        /// </summary>
        public long FindCount(AdModel model)
        {
            StringBuilder builder = new StringBuilder($"{nameof(AdGroup.AdUserID)}=@AdUserID");

            if (model.AdPlanLocalID != 0)
            {
                builder.Append($" And {nameof(AdGroup.AdPlanLocalID)}=@AdPlanLocalID");
            }
            if (model.AdGroupLocalID != 0)
            {
                builder.Append($" And {nameof(AdGroup.ID)}=@AdGroupLocalID");
            }
            if (model.AdGroupID != 0)
            {
                builder.Append($" And {nameof(AdGroup.AdGroupID)}=@AdGroupID");
            }
            if (model.AdGroupTitle != null)
            {
                builder.Append($" And {nameof(AdGroup.Title)}=@AdGroupTitle");
            }
            var sql = $"Select Count({nameof(AdGroup.ID)}) From {TableName} where {builder.ToString()}";
            return dbConnection.QueryFirstOrDefault<long>(sql, model);
        }



        /// <summary>
        /// Loads groups with plan columns by local ID in batches, optionally adding report columns
        /// and optionally putting the rows back into the order of ids.
        /// </summary>
        public IEnumerable<AdGroupModel> FindItemsByIds(IEnumerable<long> ids, bool isKeepIdOrder = false, bool isNeedQueryRpt = false)
        {

            var fields = new List<string>(){
                $"p.Title as {nameof(AdGroupModel.AdPlanTitle)}",
                $"p.ExpAmt as {nameof(AdGroupModel.AdPlanExpAmt)}",
                $"p.Device as {nameof(AdGroupModel.AdPlanDevice)}",
                $"p.Status as {nameof(AdGroupModel.AdPlanStatus)}",
                $"p.StatusBackup as {nameof(AdGroupModel.AdPlanStatusBackup)}",
                $"p.Type as {nameof(AdGroupModel.AdPlanType)}",
                $"g.*"
            };
            var rptTable = "";
            if (isNeedQueryRpt)
            {
                // Report values come from a LEFT JOIN on AdGroupID, so groups without a report row
                // get nulls in these columns.
                fields.AddRange(new string[] { "r.TotalCost", " r.Views", " r.Clicks", "r.Ctr", "r.CPC" });
                rptTable = $"Left Join {AdGroupRptRepository.TableName} as r on r.{nameof(AdGroupRpt.AdGroupID)}=g.{nameof(AdGroup.AdGroupID)}";
            }

            List<AdGroupModel> result = new List<AdGroupModel>();
            //分批查询
            Utils.CommonHelper.BatchProcess<long>(ids, (list) =>
            {
                var sql = $@"Select {fields.Join(",")} From {AdPlanRepository.TableName} AS p 
                                        Inner JOIN {TableName} AS g ON g.AdPlanLocalID = p.ID
                                        {rptTable}
                                        where g.ID in ({list.Join(",")})";

                result.AddRange(dbConnection.Query<AdGroupModel>(sql, null));
            });
            // Rebuilds the list in the order of ids by scanning the results for each ID. For
            // example, ids [7,3,9] with query rows [9,7] give [7,9]: IDs not found are dropped,
            // and an ID listed twice adds the same object twice.
            if (isKeepIdOrder && (result.Count > 0))
            {
                var tempRes = new List<AdGroupModel>(result.Count);
                foreach (var id in ids)
                {
                    foreach (var res in result)
                    {
                        if (id == res.ID)
                        {
                            tempRes.Add(res);
                            break;
                        }
                    }
                }
                return tempRes;
            }
            return result;
        }

        /// <summary>
        /// A lighter form of FindItemsByIds that adds only the plan Type to the group columns, with
        /// no reordering and no report join.
        /// </summary>
        public IEnumerable<AdGroupModel> FindItemsByIdsForCompute(IEnumerable<long> ids)
        {

            var fields = new List<string>(){
                $"p.Type as {nameof(AdGroupModel.AdPlanType)}",
                $"g.*"
            };

            List<AdGroupModel> result = new List<AdGroupModel>();
            //分批查询
            Utils.CommonHelper.BatchProcess<long>(ids, (list) =>
            {
                var sql = $@"Select {fields.Join(",")} From {AdPlanRepository.TableName} AS p 
                                        Inner JOIN {TableName} AS g ON g.AdPlanLocalID = p.ID
                                        where g.ID in ({list.Join(",")})";

                result.AddRange(dbConnection.Query<AdGroupModel>(sql, null));
            });
            return result;
        }


        /// <summary>
        /// Maps local group IDs to their AdGroupID values. IDs with no row are simply absent, and
        /// the result order is not tied to the order of ids.
        /// </summary>
        public IEnumerable<long> FindOnlineIds(IEnumerable<long> ids)
        {
            var sql = $@"Select {nameof(AdGroup.AdGroupID)} From  {TableName} 
                                             Where ID in ({ids.Join(",")})";
            return dbConnection.Query<long>(sql, null);
        }

        /// <summary>
        /// Returns the rows that still need syncing: LocalStatus is Error, Add or Update, or
        /// PictureStatus is Modify. Plan IDs take precedence, and group IDs are used only when no
        /// plan IDs are given. When both lists are null or empty the method returns null. The
        /// adUserID argument does not enter the query.
        /// </summary>
        public List<SimpleGroupUpdateModel> FindUpdateItems(long adUserID, IList<long> adPlanLocalIDs, IList<long> adGroupLocalIDs)
        {
            if ((adPlanLocalIDs == null || adPlanLocalIDs.Count == 0) && (adGroupLocalIDs == null || adGroupLocalIDs.Count == 0))
            {
                return null;
            }
            List<SimpleGroupUpdateModel> result = new List<SimpleGroupUpdateModel>();
            var sqlTemplate = @"Select ID,AdPlanLocalID,LocalStatus,PictureStatus,IsError From {0} Where {1} Order By ID Asc";

            if (adPlanLocalIDs != null && adPlanLocalIDs.Count() > 0)
            {
                // The doubled braces leave a literal {0} in whereInfo. string.Format does not
                // re-parse its arguments, so {0} survives the template step and is filled per
                // batch below. For example, a batch [4,5] gives "AdPlanLocalID in (4,5) And
                // (...)".
                var whereInfo = $"{nameof(AdGroup.AdPlanLocalID)} in ({{0}}) And ({nameof(AdGroup.LocalStatus)} in({ (int)LocalStatus.Error},{(int)LocalStatus.Add},{(int)LocalStatus.Update}) Or {nameof(AdGroup.PictureStatus)}={(int)PictureStatus.Modify})";
                var sql = string.Format(sqlTemplate, TableName, whereInfo);
                Utils.CommonHelper.BatchProcess<long>(adPlanLocalIDs, (splitList) =>
                {
                    result.AddRange(dbConnection.Query<SimpleGroupUpdateModel>(string.Format(sql, splitList.Join(",")), null));
                });
                return result;
            }

            if (adGroupLocalIDs != null && adGroupLocalIDs.Count() > 0)
            {
                var whereInfo = $"{nameof(AdGroup.ID)} in ({{0}}) And ({nameof(AdGroup.LocalStatus)} in({ (int)LocalStatus.Error},{(int)LocalStatus.Add},{(int)LocalStatus.Update}) Or {nameof(AdGroup.PictureStatus)}={(int)PictureStatus.Modify})";

                var sql = string.Format(sqlTemplate, TableName, whereInfo);
                Utils.CommonHelper.BatchProcess<long>(adGroupLocalIDs, (splitList) =>
                {
                    result.AddRange(dbConnection.Query<SimpleGroupUpdateModel>(string.Format(sql, splitList.Join(",")), null));
                });
                return result;
            }

            return result;
        }

        /// <summary>
        /// Loads full rows for all given IDs in one statement, without batching.
        /// </summary>
        public List<AdGroup> FindUpdateItems(IList<long> ids)
        {
            var sql = string.Format(@"Select * From {0} Where ID in({1})", TableName, ids.Join(","));
            return dbConnection.Query<AdGroup>(sql, null).ToList();

        }

        /// <summary>
        /// Returns dynamic rows with Title, Errors and IsError for the given IDs, queried in
        /// batches.
        /// </summary>
        public List<object> FindErrors(IList<long> ids)
        {
            var result = new List<object>();

            var sqlTemplate = $@"Select {nameof(AdGroup.Title)},{nameof(AdGroup.Errors)},{nameof(AdGroup.IsError)} From {TableName} Where {nameof(AdGroup.ID)} in ({{0}})";
            Utils.CommonHelper.BatchProcess<long>(ids, (splitList) =>
            {
                result.AddRange(dbConnection.Query<dynamic>(string.Format(sqlTemplate, splitList.Join(",")), null));
            });
            return result;
        }

        /// <summary>
        /// Returns dynamic rows with the ID, Title, Picture, AdGroupID and AdPlanLocalID of the
        /// given groups, queried in batches.
        /// </summary>
        public List<object> FindPics(IEnumerable<long> ids)
        {
            var result = new List<dynamic>();
            var sqlTemplate = $@"Select {nameof(AdGroup.ID)},{nameof(AdGroup.Title)},{nameof(AdGroup.Picture)},{nameof(AdGroup.AdGroupID)},{nameof(AdGroup.AdPlanLocalID)} From {TableName} Where {nameof(AdGroup.ID)} in ({{0}})";
            Utils.CommonHelper.BatchProcess<long>(ids, (splitList) =>
            {
                result.AddRange(dbConnection.Query<dynamic>(string.Format(sqlTemplate, splitList.Join(",")), null));
            });
            return result;
        }

        /// <summary>
        /// Counts other groups in the same plan that have the same title and a LocalStatus other
        /// than -1. A blank title returns 0 without querying. A non-zero entity.ID excludes the row
        /// itself, so an entity that is already saved does not count as its own duplicate.
        /// </summary>
        public long FindCountExist(AdGroup entity)
        {
            long result = 0;
            if (string.IsNullOrWhiteSpace(entity.Title)) { return result; }
            // In SQL, NULL != -1 is not true, so rows whose LocalStatus is NULL are not counted
            // either.
            StringBuilder builder = new StringBuilder($" {nameof(AdGroup.AdPlanLocalID)}=@AdPlanLocalID And {nameof(AdGroup.Title)}=@Title And {nameof(AdGroup.LocalStatus)}!=-1 ");
            if (entity.ID != 0)
            {
                builder.Append($" And {nameof(AdGroup.ID)}!=@ID");
                dbCmd.Parameters.AddWithValue("@ID", entity.ID);
            }

            var sql = $"Select Count({nameof(AdGroup.ID)}) From {TableName} Where {builder.ToString()}";
            dbCmd.CommandText = sql;
            dbCmd.Parameters.AddWithValue("@AdPlanLocalID", entity.AdPlanLocalID);
            dbCmd.Parameters.AddWithValue("@Title", entity.Title);

            var obj = dbCmd.ExecuteScalar();
            if (obj == null) { return result; }
            result = obj.ToLong();
            return result;
        }

        /// <summary>
        /// Runs the same filter as FindCountExist but returns the first full matching row, or null
        /// when the title is blank or nothing matches.
        /// </summary>
        public AdGroup FindExist(AdGroup entity)
        {
            AdGroup result = null;
            if (string.IsNullOrWhiteSpace(entity.Title)) { return result; }
            StringBuilder builder = new StringBuilder($" {nameof(AdGroup.AdPlanLocalID)}=@AdPlanLocalID And {nameof(AdGroup.Title)}=@Title And {nameof(AdGroup.LocalStatus)}!=-1 ");
            if (entity.ID != 0)
            {
                builder.Append($" And {nameof(AdGroup.ID)}!=@ID");
                dbCmd.Parameters.AddWithValue("@ID", entity.ID);
            }
            var sql = $"Select * From {TableName} Where {builder.ToString()}";
            dbCmd.CommandText = sql;
            dbCmd.Parameters.AddWithValue("@AdPlanLocalID", entity.AdPlanLocalID);
            dbCmd.Parameters.AddWithValue("@Title", entity.Title);
            using (var reader = dbCmd.ExecuteReader())
            {
                result = reader.Parse<AdGroup>().FirstOrDefault();
            }
            return result;
        }


        /// <summary>
        /// True when FindCountExist finds at least one other group with the same title in the same
        /// plan.
        /// </summary>
        public bool Exist(AdGroup entity)
        {

            var count = FindCountExist(entity);
            return count > 0;
        }

        /// <summary>
        /// Finds one group of a user, joined with plan columns, filtered by whichever plan and
        /// group fields of the model are set. Rows with LocalStatus Delete are excluded.
        /// </summary>
        public AdGroupModel Find(AdGroupModel model)
        {
            var fields = new string[]{
                $"p.Title as {nameof(AdGroupModel.AdPlanTitle)}",
                $"p.ExpAmt as {nameof(AdGroupModel.AdPlanExpAmt)}",
                $"p.Device as {nameof(AdGroupModel.AdPlanDevice)}",
                $"p.Status as {nameof(AdGroupModel.AdPlanStatus)}",
                $"p.StatusBackup as {nameof(AdGroupModel.AdPlanStatusBackup)}",
                $"p.Type as {nameof(AdGroupModel.AdPlanType)}",
                $"g.*"
            };
            List<string> wheres = new List<string>();
            if (model.AdPlanLocalID != 0)
            {
                wheres.Add("p.ID=@AdPlanLocalID");
                dbCmd.Parameters.AddWithValue("@AdPlanLocalID", model.AdPlanLocalID);
            }
            if (model.AdPlanID != 0)
            {
                wheres.Add($"p.{ nameof(AdGroupModel.AdPlanID)}=@AdPlanID");
                dbCmd.Parameters.AddWithValue("@AdPlanID", model.AdPlanID);
            }
            if (!string.IsNullOrWhiteSpace(model.AdPlanTitle))
            {
                wheres.Add("p.Title=@AdPlanTitle");
                dbCmd.Parameters.AddWithValue("@AdPlanTitle", model.AdPlanTitle);
            }
            if (model.ID != 0)
            {
                wheres.Add($"g.{ nameof(AdGroupModel.ID)}=@ID");
                dbCmd.Parameters.AddWithValue("@ID", model.ID);
            }
            if (model.AdGroupID != 0)
            {
                wheres.Add($"g.{ nameof(AdGroupModel.AdGroupID)}=@AdGroupID");
                dbCmd.Parameters.AddWithValue("@AdGroupID", model.AdGroupID);
            }
            if (!string.IsNullOrWhiteSpace(model.Title))
            {
                wheres.Add($"g.{ nameof(AdGroupModel.Title)}=@Title");
                dbCmd.Parameters.AddWithValue("@Title", model.Title);
            }
            // User and deletion filters are always added, so the WHERE clause is never empty even
            // when no other field is set.
            wheres.Add($"g.{nameof(AdGroupModel.AdUserID)}=@AdUserID");
            wheres.Add($"g.{nameof(AdGroupModel.LocalStatus)}!={(int)LocalStatus.Delete} ");

            var sql = $@"Select {fields.Join(",")} From {AdPlanRepository.TableName} AS p 
                                        Inner JOIN {TableName} AS g ON g.AdPlanLocalID = p.ID
                                        where {wheres.Join(" And ")}
                                        ORDER BY g.{nameof(AdGroup.AdGroupID)} Desc, g.ID Desc";

            dbCmd.CommandText = sql;
            dbCmd.Parameters.AddWithValue("@AdUserID", model.AdUserID);
            using (var reader = dbCmd.ExecuteReader())
            {
                var result = reader.Parse<AdGroupModel>().ToList();
                if (result != null && result.Count() > 0)
                {
                    // Prefers the first row that is not marked as an error. For example, rows [A
                    // with IsError true, B with IsError null] give B. When every row is in error,
                    // the first row in AdGroupID and ID descending order is returned.
                    var tempModel = result.FirstOrDefault(p => p.IsError == null || p.IsError == false);
                    if (tempModel != null)
                    {
                        return tempModel;
                    }
                    return result.FirstOrDefault();
                }
            }
            return null;
        }

        /// <summary>
        /// Returns one group with plan columns by local ID. The result is null when the row is
        /// missing or its plan row is missing, because of the INNER JOIN.
        /// </summary>
        public AdGroupModel FindByID(long id)
        {
            var fields = new string[]{
                $"p.Title as {nameof(AdGroupModel.AdPlanTitle)}",
                $"p.ExpAmt as {nameof(AdGroupModel.AdPlanExpAmt)}",
                $"p.Device as {nameof(AdGroupModel.AdPlanDevice)}",
                $"p.Status as {nameof(AdGroupModel.AdPlanStatus)}",
                $"p.StatusBackup as {nameof(AdGroupModel.AdPlanStatusBackup)}",
                $"p.Type as {nameof(AdGroupModel.AdPlanType)}",
                $"g.*"
            };

            var sql = $@"Select {fields.Join(",")} From {AdPlanRepository.TableName} AS p 
                                        Inner JOIN {TableName} AS g ON g.AdPlanLocalID = p.ID
                                        where g.ID=@ID";
            return dbConnection.QueryFirstOrDefault<AdGroupModel>(sql, new { ID = id });
        }


        /// <summary>
        /// Looks a group up by its online AdGroupID and returns the first match or null. The long
        /// value is interpolated as digits.
        /// </summary>
        public AdGroup FindByAdGroupID(long id)
        {
            var sql = $@"Select * From {TableName} where AdGroupID={id}";
            return dbConnection.QueryFirstOrDefault<AdGroup>(sql);
        }


        /// <summary>
        /// Returns plan and group rows for a list of plans and a list of groups, appending both
        /// result sets when both lists are given. When both lists are null or empty the method
        /// returns null.
        /// </summary>
        public IEnumerable<AdModel> FindItems(IEnumerable<long> planLocalIDs, IEnumerable<long> groupLocalIDs)
        {
            if ((planLocalIDs == null || planLocalIDs.Count() == 0) && (groupLocalIDs == null || groupLocalIDs.Count() == 0))
            {
                return null;
            }

            var fields = new string[]{
                $"p.ID as {nameof(AdModel.AdPlanLocalID)}",
                "p.AdPlanID",
                $"p.Title as {nameof(AdModel.AdPlanTitle)}",
                $"p.ExpAmt",
                $"p.Device",
                $"p.Region",
                $"p.IsSearchLocation",
                $"p.Schedule",
                $"p.Negativewords as {nameof(AdModel.AdPlanNegativewords)}",
                $"p.ExactNegativewords as {nameof(AdModel.AdPlanExactNegativewords)}",
                $"p.MPercent as {nameof(AdModel.AdPlanMPercent)}",
                $"p.Status as {nameof(AdModel.AdPlanStatus)}",
                $"p.Status as {nameof(AdModel.AdPlanStatus)}",
                $"p.StartDate",
                $"p.EndDate",
                $"p.PlanServiceRatio",
                $"p.AdPlanAreaRatio",

                $"g.ID as {nameof(AdModel.AdGroupLocalID)}",
                $"g.AdGroupID",
                $"g.Title as {nameof(AdModel.AdGroupTitle)}",
                $"g.Price as {nameof(AdModel.AdGroupPrice)}",
                $"g.Negativewords as {nameof(AdModel.AdGroupNegativewords)}",
                $"g.Status as {nameof(AdModel.AdGroupStatus)}",
                $"g.IndustryTags as {nameof(AdModel.AdGroupIndustryTags)}"
            };

            var sqlTemplate = $@"Select {{0}} From {AdPlanRepository.TableName} AS p 
                                   LEFT JOIN {TableName} AS g ON g.AdPlanLocalID = p.ID
                                   where {{1}}
                                   ORDER BY p.ID DESC,g.ID DESC";
            List<AdModel> result = new List<AdModel>();
            if (planLocalIDs != null && planLocalIDs.Count() > 0)
            {
                var sb = new StringBuilder();
                // IDs are sorted in descending order and passed in batches of 500. Dapper expands
                // each batch into the "in @PlanLocalIDs" list.
                var tempPlanLocalIDs = planLocalIDs.OrderByDescending(k => k).ToList();
                sb.Append("p.ID in @PlanLocalIDs");
                Utils.CommonHelper.BatchProcess<long>(tempPlanLocalIDs, (list) =>
                {
                    var sql = string.Format(sqlTemplate, fields.Join(","), sb.ToString());
                    result.AddRange(dbConnection.Query<AdModel>(sql, new { PlanLocalIDs = list }));
                }, 500);
            }

            if (groupLocalIDs != null && groupLocalIDs.Count() > 0)
            {
                var sb = new StringBuilder();

                var tempGroupLocalIDs = groupLocalIDs.OrderByDescending(k => k).ToList();

                sb.Append("g.ID in @GroupLocalIDs");
                Utils.CommonHelper.BatchProcess<long>(tempGroupLocalIDs, (list) =>
                {
                    var sql = string.Format(sqlTemplate, fields.Join(","), sb.ToString());
                    result.AddRange(dbConnection.Query<AdModel>(sql, new { GroupLocalIDs = list }));
                }, 500);
                // Distinct runs only when group IDs were given, and it relies on AdModel's own
                // equality to decide which rows repeat.
                result = result.Distinct().ToList();

            }
            return result;
        }

        /// <summary>
        /// Returns the plain and the exact negative words that every given group shares. It reads
        /// through a separate connection opened for the same database ID, so it does not touch the
        /// shared command.
        /// </summary>
        public Tuple<HashSet<string>, HashSet<string>> FindNegativewords(IList<long> ids)
        {
            HashSet<string> hashNws = new HashSet<string>();
            HashSet<string> hashExs = new HashSet<string>();

            using (var connection = DBConnectionHander.Instance.CreateConnection(DBRepositoryType.MaterialData, (dbConnection as CustomDBConnection).DbID))
            {
                using (var command = connection.CreateCommand())
                {
                    var sql = $@"Select {nameof(AdGroup.Negativewords)},{nameof(AdGroup.ExactNegativewords)} From {TableName} Where ID in ({ids.Join(",")})";
                    command.CommandText = sql;
                    using (var reader = command.ExecuteReader())
                    {
                        int i = 0;
                        while (reader.Read())
                        {
                            // Each column is split on ';' with empty entries dropped. A null
                            // column yields an empty array.
                            var ngwArray = (reader.GetValue(0)?.ToString() ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                            var exangwArray = (reader.GetValue(1)?.ToString() ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                            // The first row seeds both sets and every later row narrows them. For
                            // example, "a;b;c" then "b;c;d" leaves {b,c}. When no ID matches, both
                            // sets come back empty.
                            if (i == 0)
                            {
                                Microsoft.Practices.ObjectBuilder2.EnumerableExtensions.ForEach(ngwArray, n => hashNws.Add(n));
                                Microsoft.Practices.ObjectBuilder2.EnumerableExtensions.ForEach(exangwArray, n => hashExs.Add(n));
                            }
                            else
                            {
                                // Once both sets are empty, later rows cannot add anything back,
                                // so reading stops early.
                                if (hashNws.Count == 0 && hashExs.Count == 0) break;
                                hashNws.IntersectWith(ngwArray);
                                hashExs.IntersectWith(exangwArray);
                            }
                            i++;
                        }
                    }
                }
                connection.Close();
            }
            return Tuple.Create(hashNws, hashExs);
        }

        /// <summary>
        /// True as soon as any given group belongs to a plan of Type 1. IDs are checked in chunks
        /// of 20000; for example, 45000 IDs run as chunks of 20000, 20000 and 5000. An empty list
        /// returns false.
        /// </summary>
        public bool IsHasGoodsPlan(IEnumerable<long> ids)
        {
            var sqlTemplate = "Select Count(g.ID) From AdGroup as g Inner Join AdPlan as p on g.AdPlanLocalID=p.ID And p.Type=1";
            var blockSize = 20000;
            for (int i = 0; i < ids.Count(); i += blockSize)
            {
                var temp = ids.Skip(i).Take(blockSize);
                var sql = sqlTemplate + " Where g.ID in (" + temp.Join(",") + ")";
                if (dbConnection.QueryFirstOrDefault<int>(sql, null) > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns local group IDs, scoped to one group, one plan or one user. Raw SQL filter
        /// fragments are added with And, and optional joins are chosen by table keys.
        /// </summary>
        public IEnumerable<long> FindAllID(long? adUserID = null, long? adPlanId = null, long? adGroupId = null, IEnumerable<string> tables = null, Tuple<string, ListSortDirection> order = null, IEnumerable<string> filters = null)
        {
            var finalTables = new HashSet<string>();
            if (tables != null) { finalTables.UnionWith(tables); }

            //设置筛选条件
            var conditions = new List<string>();

            var order_sql = "";
            var query = "AdGroup as g";



            // The scope is chosen in this order of precedence: group ID, then plan ID, then user
            // ID. When all three are null, adUserID.Value throws InvalidOperationException.
            if (adGroupId != null)
            {
                conditions.Add($"g.{nameof(AdGroup.ID)}=" + adGroupId.Value);
            }
            else if (adPlanId != null)
            {
                conditions.Add($"g.{nameof(AdGroup.AdPlanLocalID)}=" + adPlanId.Value);
            }
            else
            {
                conditions.Add($"g.{nameof(AdGroup.AdUserID)}=" + adUserID.Value);
            }


            if (filters != null)
            {
                foreach (var filter in filters)
                {
                    if (!string.IsNullOrWhiteSpace(filter))
                        conditions.Add(filter);
                }
            }
            if (order != null)
            {
                // An order column such as "p.Title" adds the key "P", upper-cased, so the matching
                // join is added. Keys passed in tables are not upper-cased, so they must already
                // match the case labels below.
                if (order.Item1.IndexOf('.') > 0)
                {
                    finalTables.Add(order.Item1.Substring(0, order.Item1.IndexOf('.')).ToUpper());
                }
                order_sql = $"Order By {order.Item1} {(order.Item2 == ListSortDirection.Ascending ? "asc" : "desc")}";
            }
            var where_sql = conditions.Join(" And ");

            if (finalTables.Count > 0)
            {

                foreach (var tName in finalTables)
                {
                    // "P" and "R" only add joins. The NONE and VALID keys also append GROUP BY and
                    // HAVING to the WHERE text, so a group is kept only when it has no keyword, no
                    // advert, or no advert with Normal StatusBackup and DisplayStatus,
                    // respectively.
                    switch (tName)
                    {
                        case "P":
                            query += $" Inner Join {AdPlanRepository.TableName} as p on g.{nameof(AdGroup.AdPlanLocalID)} = p.ID";
                            break;
                        case "R":
                            query += $" Left Join {AdGroupRptRepository.TableName} as r on r.{nameof(AdGroupRpt.AdGroupID)}=g.{nameof(AdGroup.AdGroupID)}";
                            break;
                        case "NONEKEYWORD":
                            query += $" Left Join {AdSearchKeywordsRepository.TableName} on {AdSearchKeywordsRepository.TableName}.{nameof(AdSearchKeywords.AdGroupLocalID)}= g.ID";
                            where_sql += " group by g.ID  having count(AdSearchKeywords.ID) =0 ";
                            break;
                        case "NONEIDEA":
                            query += $" Left Join {AdAdvertRepository.TableName} on AdAdvert.{nameof(AdAdvert.AdGroupLocalID)}= g.ID";
                            where_sql += " group by g.ID  having count(AdAdvert.ID) =0 ";
                            break;
                        case "VALIDIDEAS":
                            query += $" Left Join {AdAdvertRepository.TableName} on AdAdvert.{nameof(AdAdvert.AdGroupLocalID)}= g.ID";
                            where_sql += $" group by g.ID  having sum(case when {AdAdvertRepository.TableName}.{nameof(AdAdvert.StatusBackup)}={(int)ServiceStatus.Normal} then (case when {AdAdvertRepository.TableName}.{nameof(AdAdvert.DisplayStatus)}={(int)DisplayStatus.Normal} then 1 else 0 end) else 0 end) =0 ";
                            break;
                        default:
                            break;
                    }
                }
            }

            // For example, adPlanId 3 with tables ["P"] and no order gives "Select g.ID From
            // AdGroup as g Inner Join AdPlan as p on ... Where g.AdPlanLocalID=3 ". The query runs
            // through DBHelper.SafeQueryIgnoreInterrupt.
            var sql = $"Select g.{nameof(AdGroup.ID)} From {query} Where {where_sql} {order_sql}";
            return DBHelper.SafeQueryIgnoreInterrupt(() =>
             {
                 return dbConnection.Query<long>(sql);
             });
        }

        /// <summary>
        /// Answers the ISelectRepository contract by calling FindItemsByIds with no reordering and
        /// no report columns.
        /// </summary>
        IEnumerable<AdGroupModel> ISelectRepository<AdGroupModel>.FindItemsByIds(IEnumerable<long> ids)
        {
            return FindItemsByIds(ids);
        }

        public override void Dispose()
        {
            // Disposes the shared command created in the constructor.
            dbCmd?.Dispose();
        }
    }
}

/*
 * Writes Picture rows to SQLite and reads the picture bindings that are stored as JSON on AdGroup
 * rows. Inserts use INSERT OR REPLACE, so a row that clashes on a unique key is replaced rather
 * than rejected. The bulk path prepares one command with five positional parameters and rebinds
 * them for each entity, while the single path lets Dapper bind by name. FindItems filters AdGroup
 * by the most specific id it is given and maps each group to its deserialized picture model.
 * GetBindPictures reads one group that way and turns its entries into PictureBind objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SQLite;
using EvroVo.Domain.Models;
using Dapper;
using static Dapper.FastCrud.DapperExtensions;
using EvroVo.Common.Utils;
using Newtonsoft.Json;

namespace EvroVo.Domain.Data.Repositories
{
    public class PictureRepository : RepositoryBase<Picture>, IPictureRepository, IPictureBindRepository
    {
        public PictureRepository(IDbConnection connection)
               : base(connection)
        {

        }

        public int BulkInsertOrUpdate(IEnumerable<Picture> entities)
        {
            if (entities == null)
            {
                // A null sequence counts as nothing written.
                return 0;
            }
            var sql = " INSERT OR REPLACE INTO " + nameof(Picture) +
                $"({nameof(Picture.ID)},{nameof(Picture.AdUserID)},{nameof(Picture.Url)},{nameof(Picture.Tags)},{nameof(Picture.Md5Key)}) VALUES(" +
                $"@{nameof(Picture.ID)},@{nameof(Picture.AdUserID)},@{nameof(Picture.Url)},@{nameof(Picture.Tags)},@{nameof(Picture.Md5Key)})";
            //使用批量数据执行操作
            using (SQLiteCommand command = dbConnection.CreateCommand() as SQLiteCommand)
            {
                // The connection must be a SQLite connection, because otherwise the as cast gives
                // null and this line throws.
                command.CommandText = sql;

                //创建一个参数列表，把sql语句先缓存了
                command.Parameters.Add(new SQLiteParameter($"@{nameof(Picture.ID)}"));//0
                command.Parameters.Add(new SQLiteParameter($"@{nameof(Picture.AdUserID)}"));//1
                command.Parameters.Add(new SQLiteParameter($"@{nameof(Picture.Url)}"));//2
                command.Parameters.Add(new SQLiteParameter($"@{nameof(Picture.Tags)}"));//3
                command.Parameters.Add(new SQLiteParameter($"@{nameof(Picture.Md5Key)}"));//4
                int i = 0;
                foreach (var entity in entities)
                {
                    // The parameters are addressed by position in the order they were added, so
                    // reorder both lists together. Each entity runs as its own statement, with no
                    // transaction here.
                    command.Parameters[0].Value = entity.ID;
                    command.Parameters[1].Value = entity.AdUserID;
                    command.Parameters[2].Value = entity.Url;
                    command.Parameters[3].Value = entity.Tags;
                    command.Parameters[4].Value = entity.Md5Key;
                    i += command.ExecuteNonQuery();
                }
                // The result is the sum of the rows changed across all entities.
                return i;
            }
        }

        public void InsertOrUpdate(Picture entity)
        {
            if (entity == null)
            {
                return;
            }
            var sql = " INSERT OR REPLACE INTO " + nameof(Picture) +
                $"({nameof(Picture.ID)},{nameof(Picture.AdUserID)},{nameof(Picture.Url)},{nameof(Picture.Tags)},{nameof(Picture.Md5Key)}) VALUES(" +
                $"@{nameof(Picture.ID)},@{nameof(Picture.AdUserID)},@{nameof(Picture.Url)},@{nameof(Picture.Tags)},@{nameof(Picture.Md5Key)})";

            // Same statement as the bulk path, but Dapper binds it from the entity's properties.
            dbConnection.Execute(sql, entity);
        }
    
        public IEnumerable<long> GetPicIDsByMd5(string md5Hash)
        {
            string sql = "select ID from Picture where Md5Key=@Md5Key";
            // More than one ID can come back, because nothing makes Md5Key unique here.
            return dbConnection.Query<long>(sql, new { Md5Key = md5Hash });
        }

        public Dictionary<long, AdPictureGroupBindDataSourceModel> FindItems(long? adUserID = null,long? adPlanId=null, long? adGroupId = null)
        {
            string strWhere = "where";
            // Only one filter is applied: a group id wins over a plan id, which wins over a user
            // id. For example, adGroupId 5 yields "...from AdGroup where AdGroup.ID =5 group by
            // AdGroup.ID". The ids are longs concatenated directly into the SQL.
            if (adGroupId != null)
            {
                if (!strWhere.EndsWith("where"))
                {
                    strWhere += " and ";
                }
                strWhere += " AdGroup.ID =" + adGroupId.Value;
            }
            else if (adPlanId != null)
            {
                if (!strWhere.EndsWith("where"))
                {
                    strWhere += " and ";
                }
                strWhere += " AdGroup.AdPlanLocalID = " + adPlanId.Value;
            }
            else if (adUserID != null)
            {
                strWhere += " AdGroup.AdUserID =  " + adUserID.Value;
            }

            var strSql = "select AdGroup.ID as GroupID, AdGroup.Picture from AdGroup ";
            // With no ids given, every AdGroup row is read.
            if (strWhere != "where")
            { 
                strSql += strWhere;
            }
            strSql += " group by AdGroup.ID";

            // Grouping by ID gives one row per key, so ToDictionary meets no duplicates. A null or
            // empty Picture column maps to null, and anything else is parsed as JSON.
            var Data = dbConnection.Query(strSql)
                .ToDictionary<dynamic, long, AdPictureGroupBindDataSourceModel>(b => (long)b.GroupID,
                b => b.Picture == null || string.IsNullOrEmpty(b.Picture)?null : JsonConvert.DeserializeObject<AdPictureGroupBindDataSourceModel>(b.Picture));
            if (Data != null)
            {
                // The keys are copied first because assigning through the indexer while
                // enumerating Keys would break the enumeration. This replaces null values,
                // including JSON "null", with an empty model.
                foreach (var key in Data.Keys.ToList())
                {
                    if (Data[key] == null)
                    {
                        Data[key] = new AdPictureGroupBindDataSourceModel();
                    }

                }
            }

            return Data;
        }

        /// <summary>
        /// 推广组配图中的图片
        /// </summary>
        public IEnumerable<PictureBind> GetBindPictures(PictureBindType bindType, long id)
        {
            AdPictureGroupBindDataSourceModel pictures;
            // A group that is absent leaves pictures null, and the fallback turns that into an
            // empty model.
            FindItems(adGroupId: id).TryGetValue(id, out pictures);
            // Each entry's PicID becomes a PictureBind, and ToList materializes the result before
            // returning.
            return (pictures ?? new AdPictureGroupBindDataSourceModel()).Select(p => new PictureBind { PictureId = p.PicID }).ToList();
        }
    }
}

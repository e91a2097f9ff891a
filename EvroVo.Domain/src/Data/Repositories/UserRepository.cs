using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Data;
using Dapper;
using EvroVo.Domain.Models;

namespace EvroVo.Domain.Data.Repositories
{
    public class UserRepository : RepositoryBase<AdUser>, IUserRepository
    {
        /// <summary>
        /// Only UpdateBackupAsync builds its SQL from this constant; the other queries name AdUser
        /// directly.
        /// </summary>
        public const string TableName = "AdUser";

        public UserRepository(IDbConnection connection)
            : base(connection)
        { 
        
        }

        public bool SetCommon(long userId, bool isCommon)
        {
            // Execute returns the number of affected rows, so the result is true only when exactly
            // one row with this ID changed; an unknown ID gives false.
            return this.dbConnection.Execute("update AdUser set IsCommon = @isCommonUsed,LocalUpdateTime=@updatetime where ID=@id", new { id = userId, isCommonUsed = isCommon, updatetime = DateTime.Now }) == 1;
        }
        public Task<int> UpdateBackupAsync(AdUser entity)
        {
            StringBuilder sqlUpdate = new StringBuilder();
            // Each optional fragment ends with a comma because the fixed column list is always
            // appended after it, so the clause never ends in a comma. For example, Budget 100 with
            // BudgetBackup 80 copies 100 into BudgetBackup.
            if (entity.Budget != entity.BudgetBackup)
            {
                sqlUpdate.Append("BudgetBackup=@Budget,");
            }
            if (entity.ExcludeIps != entity.ExcludeIpsBackup)
            {
                sqlUpdate.Append("ExcludeIpsBackup=@ExcludeIps,");
            }
            sqlUpdate.Append("LocalStatus=@LocalStatus,LocalUpdateTime=@LocalUpdateTime,UpdateTime=@UpdateTime");
            // These assignments must come before ExecuteAsync, because Dapper binds @LocalStatus,
            // @LocalUpdateTime and @UpdateTime from the entity's properties. CreateTime changes on
            // the object but is not written by this statement.
            entity.UpdateTime = entity.LocalUpdateTime = entity.CreateTime = DateTime.Now;
            entity.LocalStatus = 0;
            string sql = string.Format("UPDATE {0} SET {1} Where ID=@ID", TableName, sqlUpdate);
            return dbConnection.ExecuteAsync(sql, entity);
        }
        /// <summary>
        /// 增加新字段，以及新的表
        /// </summary>
        public void CheckTableUserUpgrade()
        {
            var flag = dbConnection.Query("PRAGMA table_info(AdUser)");
            if (!flag.Any(b => b.name == "IsOCPC"))
            {
                dbConnection.Execute("ALTER TABLE AdUser ADD COLUMN IsOCPC bit DEFAULT 0");
            }

            //新增IP排除免费试用量
            if (!flag.Any(b => b.name == "IpExcludeLimit"))
            {
                dbConnection.Execute("ALTER TABLE AdUser ADD COLUMN IpExcludeLimit int DEFAULT 300");
            }

            //对猎豹域名库是否启用白名单
            if (!flag.Any(b => b.name == "IsAdvertMUrlWhite"))
            {
                dbConnection.Execute("ALTER TABLE AdUser ADD COLUMN IsAdvertMUrlWhite bit DEFAULT 0");
            }
        }

        /// <summary>
        /// 添加创意标签
        /// </summary>
        public void CheckTableCreativeIndustryUpgrade()
        {
            var flag = dbConnection.Query("PRAGMA table_info(CreativeIndustry)");
            if (flag == null || flag.Count() == 0)
            {
                dbConnection.Execute(@"CREATE TABLE CreativeIndustry(
                                        Id int Primary Key,
                                        Fid int,
                                        Name nvarchar(300) NULL COLLATE NOCASE,
                                        Level int NULL
                                    ); ");
            }
        }

        /// <summary>
        /// 更新最后物料同步时间
        /// </summary>
        /// <param name="userId"></param>
        public void UpdateLastMaterialSyncTime(long userId)
        {
            this.dbConnection.Execute("update AdUser set UpdateTime=@updatetime where ID=@id", new { id = userId, updatetime = DateTime.Now });
        }

        /// <summary>
        /// 判断是否有用户
        /// </summary>
        /// <returns></returns>
        public bool IsExistAnyUser()
        {
            var sql = "select ID from AdUser limit 1";
            var result = this.dbConnection.Query(sql);
            // LIMIT 1 keeps the result to at most one row, so Count() only tells whether any row
            // exists.
            return result != null && result.Count() != 0;
        }


        /// <summary>
        /// 查找是有可以迁移的数据
        /// </summary>
        /// <returns></returns>
        public List<AdUser> GetMigrations()
        {
            string sql = "SELECT ID FROM AdUser";
            // Only ID is selected, so every other property of the returned AdUser objects keeps
            // its default value.
            return this.dbConnection.Query<AdUser>(sql)
                .ToList();
        }

        /// <summary>
        /// 查找零时库中可迁移量
        /// </summary>
        /// <returns></returns>
        public Dictionary<long, MigrationCountModel> GetMigrationCount(List<long> ids)
        {
            // Every requested id gets an entry up front, so a user with no rows in a table keeps
            // the counts that MigrationCountModel starts with. Dictionary.Add throws if ids
            // repeats a value.
            Dictionary<long, MigrationCountModel> migrationCounts = new Dictionary<long, MigrationCountModel>();
            StringBuilder sb = new StringBuilder();

            foreach (long id in ids)
            {
                migrationCounts.Add(id, new MigrationCountModel());
                sb.Append(id + ",");
            }
            // Drops the trailing comma, so ids 5 and 9 give "5,9". This needs at least one id,
            // since an empty builder has no last character to remove.
            string adUserIds = sb.Remove(sb.Length - 1, 1).ToString();
            // Counts come from the connection returned by CreatOldConnection, not from this
            // repository's dbConnection.
            IDbConnection con = DBConnectionHander.Instance.CreatOldConnection();

            // 查询计划
            var sql = string.Format("SELECT count(ID) as Count,AdUserID FROM AdPlan  WHERE AdUserID in ({0}) GROUP BY AdUserID", adUserIds);
            var countSelects = con.Query(sql);
            if (countSelects != null && countSelects.Count() > 0)
            {
                foreach (var count in countSelects)
                {
                    // The IN list limits AdUserID to the requested ids, so the indexer finds an
                    // entry added above, and each grouped count overwrites that field.
                    migrationCounts[count.AdUserID].PlanCount = (int)count.Count;
                }
            }

            // 查询推广组
            sql = string.Format("SELECT count(ID) as Count,AdUserID FROM AdGroup  WHERE AdUserID in ({0}) GROUP BY AdUserID", adUserIds);
            countSelects = con.Query(sql);
            if (countSelects != null && countSelects.Count() > 0)
            {
                foreach (var count in countSelects)
                {
                    migrationCounts[count.AdUserID].GroupCount = (int)count.Count;
                }
            }

            // 查询关键词
            sql = string.Format("SELECT count(ID) as Count,AdUserID FROM AdSearchKeywords  WHERE AdUserID in ({0}) GROUP BY AdUserID", adUserIds);
            countSelects = con.Query(sql);
            if (countSelects != null && countSelects.Count() > 0)
            {
                foreach (var count in countSelects)
                {
                    migrationCounts[count.AdUserID].KeywordsCount = (int)count.Count;
                }
            }

            // 查询创意
            sql = string.Format("SELECT count(ID) as Count,AdUserID FROM AdAdvert  WHERE AdUserID in ({0}) GROUP BY AdUserID", adUserIds);
            countSelects = con.Query(sql);
            if (countSelects != null && countSelects.Count() > 0)
            {
                foreach (var count in countSelects)
                {
                    migrationCounts[count.AdUserID].AdvertCount = (int)count.Count;
                }
            }
            // 查询风吴
            sql = string.Format("SELECT count(ID) as Count,AdUserID FROM AdZenmeNia  WHERE AdUserID in ({0}) GROUP BY AdUserID", adUserIds);
            countSelects = con.Query(sql);
            if (countSelects != null && countSelects.Count() > 0)
            {
                foreach (var count in countSelects)
                {
                    migrationCounts[count.AdUserID].ZenmeNiaCount = (int)count.Count;
                }
            }
            // Closes the separate connection before the filled dictionary is returned.
            con.Close();
            return migrationCounts;
        }
    }

}

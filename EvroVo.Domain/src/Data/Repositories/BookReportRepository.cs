/*
 * Reads and maintains BookReport rows per AdUserID, mostly through the base class's FastCrud query
 * helpers, with a hand-built Dapper statement for partial updates. Each per-user method checks the
 * user id with CommonHelper before touching the database. Ordering by ID descending puts the
 * newest rows first, which drives the keep-latest-100 rule: FindItemsSkip100 returns the rows past
 * the first 100, and BulkDelete deletes them one at a time inside a transaction. UpdateAsync
 * writes only the fields that carry values, plus the update time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using EvroVo.Domain.Models;
using Dapper;
using static Dapper.FastCrud.DapperExtensions;
using EvroVo.Common.Utils;

namespace EvroVo.Domain.Data.Repositories
{
    public class BookReportRepository : RepositoryBase<BookReport>, IBookReportRepository
    {
        public BookReportRepository(IDbConnection connection)
              : base(connection)
        {

        }

        public IEnumerable<BookReport> FindItems(long adUserID)
        {
            CommonHelper.ValidateAdUserID(adUserID);
            // The user id is passed as a bound parameter. No ordering is given here, unlike the
            // async overload, so row order is left to the database.
            return base.FindItems(options => options.Where($"{nameof(BookReport.AdUserID)}=@AdUserID")
                        .WithParameters(new { AdUserID = adUserID }));
        }

        public Task<IEnumerable<BookReport>> FindItemsAsync(long adUserID)
        {
            CommonHelper.ValidateAdUserID(adUserID);
            // The newest IDs come first.
            return base.FindItemsAsync(options => options.Where($"{nameof(BookReport.AdUserID)}=@AdUserID")
                        .WithParameters(new { AdUserID = adUserID }).OrderBy($"{nameof(BookReport.ID)} Desc"));
        }

        /// <summary>
        /// 获取丢弃掉前100的所有数据
        /// </summary>
        public IEnumerable<BookReport> FindItemsSkip100(long adUserID)
        {
            CommonHelper.ValidateAdUserID(adUserID);
            // Skip applies after the descending sort. For example, 130 rows for a user return the
            // 30 with the smallest IDs, and 100 or fewer rows return nothing. The lambda binds to
            // the base overload, because this class's FindItems takes a long.
            return FindItems(options => options.Where($"{nameof(BookReport.AdUserID)}=@AdUserID")
                                                .OrderBy($"{nameof(BookReport.ID)} Desc").Skip(100)
                            .WithParameters(new { AdUserID = adUserID }));
        }

        public Task<int> CountAsync(long adUserID)
        {
            CommonHelper.ValidateAdUserID(adUserID);
            return base.CountAsync(options => options.Where($"{nameof(BookReport.AdUserID)}=@AdUserID")
                        .WithParameters(new { AdUserID = adUserID }));
        }

        /// <summary>
        /// 删掉前100之外的数据
        /// </summary>
        public int BulkDelete(long adUserID)
        {
            CommonHelper.ValidateAdUserID(adUserID);
            int result = 0;
            var orderModels = FindItemsSkip100(adUserID);
            // With nothing past the first 100, the method returns 0 without opening a transaction.
            if (orderModels != null && orderModels.Count() > 0)
            {
                using (var transaction = dbConnection.BeginTransaction())//启动事务
                {
                    try
                    {
                        foreach (var orderInfoModel in orderModels)
                        {
                            // Each row is deleted by its key, and only the deletes that report
                            // success are counted.
                            result += DeleteItemByKey(orderInfoModel) ? 1 : 0;
                        }
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged and not rethrown, so the caller still gets the
                        // count tallied before the failure.
                        transaction.Rollback();//回滚事务
                        CommonHelper.Logger.LogException(ex);
                    }
                }
            }

            return result;
        }

        public Task<int> UpdateAsync(BookReport entity)
        {
            // The date is set on the caller's object before the SQL is built, so the @UpdateDate
            // parameter picks up the new value and the caller sees it too.
            entity.UpdateDate = DateTime.Now;
            StringBuilder fieldsBuilder = new StringBuilder();
            // A zero id or a null string means "leave unchanged". For example, MainTaskID 0,
            // TaskID 0, Status set, Url null and FilePath null give
            // "Status=@Status,UpdateDate=@UpdateDate".
            if (entity.MainTaskID != 0)
            {
                fieldsBuilder.Append($"{nameof(BookReport.MainTaskID)}=@{nameof(BookReport.MainTaskID)},");
            }
            if (entity.TaskID != 0)
            {
                fieldsBuilder.Append($"{nameof(BookReport.TaskID)}=@{nameof(BookReport.TaskID)},");
            }
            if (entity.Status != null)
            {
                fieldsBuilder.Append($"{nameof(BookReport.Status)}=@{nameof(BookReport.Status)},");
            }
            if (entity.Url != null)
            {
                fieldsBuilder.Append($"{nameof(BookReport.Url)}=@{nameof(BookReport.Url)},");
            }
            if (entity.FilePath != null)
            {
                fieldsBuilder.Append($"{nameof(BookReport.FilePath)}=@{nameof(BookReport.FilePath)},");
            }
            // UpdateDate is always appended last without a comma, so each earlier clause can end
            // in one and the SET list never ends in a trailing comma.
            fieldsBuilder.Append($"{nameof(BookReport.UpdateDate)}=@{nameof(BookReport.UpdateDate)}");
            string fields = fieldsBuilder.ToString();

            // The table name comes from the class name, and the row is matched by ID. Dapper fills
            // every @name from the entity property of the same name.
            string strSql = string.Format("UPDATE {0} SET {1} Where {2}=@{2}", nameof(BookReport),
                 fields, nameof(BookReport.ID));
            // The task yields the affected row count, which is 0 when no row has that ID.
            return dbConnection.ExecuteAsync(strSql, entity);
        }
    }
}

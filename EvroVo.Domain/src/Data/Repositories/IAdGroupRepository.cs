/*
 * Declares the contract for AdGroup records in the material data store. It joins the generic
 * IRepository<AdGroup> operations with ISelectRepository<AdGroupModel> lookups by id. It also
 * offers bulk inserters and updaters, per-user restore, and partial, backup and picture-backup
 * updates. Its queries work by user, plan, id list or AdModel filter, and cover keyword and idea
 * counts per group, errors, pictures, negative words and sorted, filtered id listings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;

namespace EvroVo.Domain.Data.Repositories
{
    [DBRepository(RepositoryType = Models.DBRepositoryType.MaterialData)]
    public interface IAdGroupRepository : IRepository<AdGroup>, ISelectRepository<AdGroupModel>
    {
        /// <summary>
        /// updateFilds lists the columns to write, and whereFields, defaulting to null, lists the
        /// columns to match on.
        /// </summary>
        IBulkUpdate<AdGroup> GetBulkUpdater(IEnumerable<string> updateFilds, IEnumerable<string> whereFields = null);
        IBulkInsert<AdGroup> GetBulkInsertByOnline();
        IBulkInsert<AdGroup> GetBulkInsertByLocal();
        void Restore(System.Int64 userId);

        void Insert(AdGroup entity);

        Int32 UpdatePart(AdGroup entity);

        /// <summary>
        /// Returns an AdGroup rather than a row count; isAddError defaults to false.
        /// </summary>
        AdGroup UpdateExist(AdGroup entity, bool isAddError = false);

        Int32 UpdateBackup(Models.SimpleGroupModel entity);
        Int32 UpdatePicBackup(Models.SimplePicModel entity);

        Int32 BatchUpdateAdPlanID(AdPlan entity);

        /// <summary>
        /// Returns a list of ids instead of a count, unlike the Int32 Delete of the advert and
        /// keyword repositories.
        /// </summary>
        List<Int64> Delete(Int64 id);
        IEnumerable<GroupStatistics> GetGroupMaterilCount(IEnumerable<long> groupIds);

        /// <summary>
        /// 查找所有的推广组
        /// </summary>
        /// <param name="adUserID">账户ID</param>
        /// <returns>数据集合</returns>
        IEnumerable<AdGroup> FindItems(Int64 adUserID);

        /// <summary>
        /// 查找所有的推广组（含推广计划）
        /// </summary>
        /// <param name="adUserID"></param>
        /// <param name="key">搜索关键字</param>
        /// <returns></returns>
        IEnumerable<AdModel> FindItems(Int64 adUserID, string key);

        IEnumerable<AdModel> FindItemsForExport(Int64? planID, List<long> groupIDs);

        IEnumerable<AdGroup> FindItemsByAdPlanLocalID(Int64 adPlanLocalID);

        /// <summary>
        /// 查找关键词数量
        /// </summary>
        /// <param name="adGroupLocalIDs">推广组ID,n或</param>
        /// <returns></returns>
        IEnumerable<object> GetSubKeywordsCount(IEnumerable<long> adGroupLocalIDs );

        /// <summary>
        /// 查找创意数量
        /// </summary>
        /// <param name="adGroupLocalIDs">推广组ID,n或</param>
        /// <returns></returns>
        IEnumerable<object> GetSubIdeasCount(IEnumerable<long> adGroupLocalIDs );

        /// <summary>
        /// 查找就绪创意数量
        /// </summary>
        /// <param name="adGroupLocalIDs">推广组ID,n或</param>
        /// <returns></returns>
        IEnumerable<object> GetSubValidIdeasCount( IEnumerable<long> adGroupLocalIDs );
                                          

        System.Threading.Tasks.Task<IEnumerable<AdGroup>> FindItemsByAdPlanLocalIDAsync(Int64 adPlanLocalID);

        System.Threading.Tasks.Task<IEnumerable<AdGroup>> FindItemsAsync(AdGroup entity);

        /// <summary>
        /// Takes an AdModel filter and returns AdGroupModel rows. A cancellationToken is passed for
        /// cancelling the work, and the optional stepCallback receives Int64 values during the
        /// query.
        /// </summary>
        IEnumerable<AdGroupModel> FindItems(AdModel model, System.Threading.CancellationToken cancellationToken,Action<Int64> stepCallback=null);

         /// <summary>
         /// Takes the same AdModel filter as the FindItems overload above and returns a long count.
         /// </summary>
         long FindCount(AdModel model);

        /// <summary>
        /// A call with only ids through this interface binds to this overload, not to
        /// ISelectRepository's one. This is because methods of the more derived interface win when
        /// they are applicable.
        /// </summary>
        IEnumerable<AdGroupModel> FindItemsByIds(IEnumerable<long> ids, bool isKeepIdOrder = false, bool isNeedQueryRpt=false);

        /// <summary>
        /// 查找指定ID最新的ID
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        IEnumerable<Int64> FindOnlineIds(IEnumerable<long> ids);

        IEnumerable<AdGroupModel> FindItemsByIdsForCompute(IEnumerable<long> ids);

        /// <summary>
        /// 查找指定条件的推广组
        /// </summary>
        /// <param name="adUserID"></param>
        /// <param name="adPlanLocalIDs"></param>
        /// <param name="adGroupLocalIDs"></param>
        /// <returns></returns>
        List<SimpleGroupUpdateModel> FindUpdateItems(System.Int64 adUserID, IList<System.Int64> adPlanLocalIDs,
            IList<System.Int64> adGroupLocalIDs);

        /// <summary>
        /// 查找指定条件的推广组
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        List<AdGroup> FindUpdateItems(IList<long> ids);

        List<object> FindErrors(IList<long> ids);

        List<object> FindPics(IEnumerable<long> ids);

        bool Exist(AdGroup entity);

        AdGroupModel Find(AdGroupModel model);

        /// <summary>
        /// FindByID returns the AdGroupModel view, while FindByAdGroupID returns the AdGroup
        /// entity; both take an Int64.
        /// </summary>
        AdGroupModel FindByID(Int64 id);
        AdGroup FindByAdGroupID(Int64 id);

        IEnumerable<AdModel> FindItems(IEnumerable<Int64> planLocalIDs, IEnumerable<Int64> groupLocalIDs);

        /// <summary>
        /// 获取否定词
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        Tuple<HashSet<string>, HashSet<string>> FindNegativewords(IList<long> ids);
        bool IsHasGoodsPlan(IEnumerable<long> ids);
        /// <summary>
        /// Every filter is optional and defaults to null; order pairs a string with a
        /// ListSortDirection.
        /// </summary>
        IEnumerable<Int64> FindAllID(Int64? adUserID = null, Int64? adPlanId = null, Int64? adGroupId = null,
            IEnumerable<string> tables = null, Tuple<string, ListSortDirection> order = null,
            IEnumerable<string> filters = null);
    }
}

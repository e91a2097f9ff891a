/*
 * Declares the contract for AdSearchKeywords records in the material data store, extending
 * IRepository<AdSearchKeywords>. It adds local and online bulk inserters, a column-based bulk
 * updater and restore. It supports partial, backup, tag and display-status updates, and deletes by
 * id or group. Its queries work by user, id list, AdModel filter, and plan and group ids, with
 * helpers for tags, errors, rankings and existence checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Data;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;

namespace EvroVo.Domain.Data.Repositories
{
    [DBRepository(RepositoryType = Models.DBRepositoryType.MaterialData)]
    public interface IAdSearchKeywordsRepository : IRepository<AdSearchKeywords>
    {
        /// <summary>
        /// 获得批量插入器，通过开启事务及预编译插入。
        /// </summary>
        /// <returns></returns>
        IBulkInsert<AdSearchKeywords> GetBulkInsertByLocal();
        IBulkInsert<AdSearchKeywords> GetBulkInsertByOnline();
        /// <summary>
        /// updateFilds names the columns written; whereFields, null by default, names the columns
        /// matched.
        /// </summary>
        IBulkUpdate<AdSearchKeywords> GetBulkUpdater(IEnumerable<string> updateFilds, IEnumerable<string> whereFields = null);

        void Restore(System.Int64 userId);

        void Insert(AdSearchKeywords entity);
        Int32 UpdatePart(Models.AdSearchKeywords entity);
        AdSearchKeywords UpdateExist(AdSearchKeywords entity, bool isAddError = false);

        Int32 UpdateBackup(Models.SimpleKeywordModel entity);
        Int32 BatchUpdateAdGroupID(Models.SimpleGroupModel entity);

        /// <summary>
        /// Returns an Int32 for a single id, unlike the AdGroup Delete that returns an id list.
        /// </summary>
        Int32 Delete(Int64 id);

        /// <summary>
        /// Returns two keyword sequences in a Tuple for a set of group local ids.
        /// </summary>
        Tuple<IEnumerable<AdSearchKeywords>, IEnumerable<AdSearchKeywords>> BulkDeleteByGroupLocalIDs(IEnumerable<Int64> groupLocalIDs);

        Int32 UpdateTagBackup(Models.SimpleTagBindModel entity);

        IEnumerable<Models.AdSearchKeywordsModel> FindItemsByIdsForCompute(IEnumerable<Int64> ids);

        /// <summary>
        /// 统计有效的物料词数
        /// </summary>
        /// <param name="adUserId"></param>
        /// <returns></returns>
        IEnumerable<MaterilCount> GetValidMaterialAmount(System.Int64 adUserId);

        IEnumerable<String> SelectAllKeywordTitleByUser(Int64 userId);

        /// <summary>
        /// 根据条件查询所有的关键词数据
        /// </summary>
        /// <param name="adUserID"></param>
        /// <returns></returns>
        IEnumerable<AdSearchKeywords> FindItems(Int64 adUserID);

        /// <summary>
        /// 根据条件查询所有的关键词数据
        /// </summary>
        /// <param name="adUserID"></param>
        /// <returns></returns>
        System.Threading.Tasks.Task<IEnumerable<AdSearchKeywords>> FindItemsAsync(Int64 adUserID);

        IEnumerable<Models.AdModel> FindItems(IEnumerable<Int64> planLocalIDs, IEnumerable<Int64> groupLocalIDs);

        /// <summary>
        /// Unlike the AdGroup version, this takes a total up front, alongside the AdModel filter, a
        /// cancellation token and an optional Int64 step callback.
        /// </summary>
        IEnumerable<AdSearchKeywordsModel> FindItems(long total, AdModel model, System.Threading.CancellationToken cancellationToken, Action<Int64> stepCallback = null);

        /// <summary>
        /// Counts with the same AdModel filter, and its long result has the type FindItems expects
        /// for total.
        /// </summary>
        long FindCount(AdModel model);

        System.Threading.Tasks.Task<IEnumerable<AdSearchKeywords>> FindItemsAsync(AdSearchKeywords entity);

        IEnumerable<AdSearchKeywordsModel> FindItemsByIds(IEnumerable<Int64> ids, bool isKeepIdOrder = false,bool isNeedQueryRpt=false);
        /// <summary>
        /// 查找指定条件的关键词
        /// </summary>
        /// <param name="adUserID"></param>
        /// <param name="adPlanLocalIDs"></param>
        /// <param name="adGroupLocalIDs"></param>
        /// <param name="wordIDs"></param>
        /// <returns></returns>
        List<SimpleKeywordUpdateModel> FindUpdateItems(System.Int64 adUserID, IList<long> adPlanLocalIDs,
            IList<long> adGroupLocalIDs, IList<long> wordIDs);

        /// <summary>
        /// 查找指定条件的关键词
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        List<AdSearchKeywords> FindUpdateItems(IList<long> ids);


        List<object> FindErrors(IList<long> wordIDs);

        Dictionary<Int64, object> FindTags(IEnumerable<long> ids);

        /// <summary>
        /// checkDelete is optional and false unless passed.
        /// </summary>
        bool Exist(AdSearchKeywords entity,bool checkDelete=false);
        AdSearchKeywordsModel Find(AdSearchKeywordsModel model);
        /// <summary>
        /// Every argument is optional and null by default; order pairs a string with a
        /// ListSortDirection.
        /// </summary>
        IEnumerable<Int64> FindAllID(Int64? adUserID = null, Int64? adPlanId = null, Int64? adGroupId = null, IEnumerable<string> tables = null, Tuple<string, ListSortDirection> order = null, IEnumerable<string> filters = null);


        /// <summary>
        /// 查找指定ID数据的一部分
        /// </summary>
        /// <param name="ids">唯一ID集合</param>
        /// <returns>物料排名情况数据集合</returns>
        IEnumerable<RankingModel> FindRankingsByIds(IEnumerable<Int64> ids);

        /// <summary>
        /// 更新投放状态
        /// </summary>
        /// <param name="id">关键词ID</param>
        /// <param name="displayStatus"></param>
        /// <returns>是否成功</returns>
        Int32 UpdateDisplayStatus(Int64 id, Int32? displayStatus);

        /// <summary>
        /// Plan and group local ids default to 0 instead of null, unlike the nullable filters of
        /// FindAllID.
        /// </summary>
        IEnumerable<RankingModel> FindOnlines(Int64 adUserID, Int64 adPlanLocalID = 0, Int64 adGroupLocalID = 0);
    }
}

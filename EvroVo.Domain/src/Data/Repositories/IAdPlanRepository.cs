/*
 * Declares the contract for AdPlan records in the material data store, combining the generic
 * IRepository<AdPlan> operations with ISelectRepository<AdPlan>. It adds restore, async insert and
 * update, a delete that returns two id lists, and a plan cache lookup by title. It also has
 * several builders of plan and group trees as Node collections, filtered by text, device, bazhun
 * or plan type.
 */
using System;
using System.Collections.Generic;
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;

namespace EvroVo.Domain.Data.Repositories
{
    [DBRepository(RepositoryType = Models.DBRepositoryType.MaterialData)]
    public interface IAdPlanRepository : IRepository<AdPlan>, ISelectRepository<AdPlan>
    {
        void Restore(System.Int64 userId);

        System.Threading.Tasks.Task InsertAsync(AdPlan entity);
        /// <summary>
        /// Returns Task&lt;int&gt;, while the base UpdateAsync returns Task&lt;bool&gt;; a
        /// one-argument call through this interface binds here.
        /// </summary>
        System.Threading.Tasks.Task<int> UpdateAsync(AdPlan entity);

        AdPlan UpdateExist(AdPlan entity, bool isAddError = false);

        Int32 UpdateBackup(AdPlan entity);

        /// <summary>
        /// Returns two lists of Int64 ids in a Tuple rather than a count.
        /// </summary>
        Tuple<List<Int64>, List<Int64>> Delete(Int64 id);

        PlanCacheDto GetPlanCacheInfo(string planTitle);

        System.Collections.ObjectModel.ObservableCollection<Node> GetPlanAndGroups(System.Int64 userID, string key, System.Int64? planID=null,bool isNeedGroup=false, bool? filter=null);

        System.Collections.ObjectModel.ObservableCollection<Node> GetPlanAndGroupsForZenmeNia(System.Int64 userID, string key,long? planID=null,  ReleaseDeviceType? deviceType = null, bool? filter = default(bool?), ZenmeNiaTypeWithoutAll? zenmeNiaType = default(ZenmeNiaTypeWithoutAll?), ZenmeNiaDeviceType? zenmeniaDevice = default(ZenmeNiaDeviceType?));

        System.Collections.ObjectModel.ObservableCollection<Node> GetPlanAndGroupsForZenmeNia(long userID, string key, ZenmeNiaType zenmeNiaType, ZenmeNiaDeviceType zenmeniaDevice, ReleaseDeviceType? deviceType = default(ReleaseDeviceType?));
        /// <summary>
        /// The new() constraint on TNode lets an implementation create nodes of the caller's Node
        /// subtype; the other tree builders return plain Node.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<TNode> GetPlanAndGroupsByUserId<TNode>(System.Int64 userId,string containsText,bool isOnline= false,bool? filtContainsBazhun=null,
            PlanTreeOrderType orderType= PlanTreeOrderType.OrderByTime,bool isExceptGoodsPlan=false) where TNode:Node,new();

        List<NodeEx> GetPlanAndGroupIDByUserId(System.Int64 userId,string containsText,
            PlanTreeOrderType orderType = PlanTreeOrderType.OrderByTime);

        System.Collections.ObjectModel.ObservableCollection<Node> GetPlanAndGroupsByUserId(System.Int64 userId,string containsText, bool isOnline = false, bool? filtContainsBazhun = null,
            PlanTreeOrderType orderType = PlanTreeOrderType.OrderByTime,bool isFiltGoodsPlan = false);

        /// <summary>
        /// title and planType are optional and default to null.
        /// </summary>
        System.Threading.Tasks.Task<IEnumerable<AdPlan>> FindItemsAsync(Int64 adUserID, string title = null, PlanType? planType = null);

        System.Threading.Tasks.Task<IEnumerable<AdPlan>> FindItemsAsync(AdPlan entity);

        System.Threading.Tasks.Task<List<AdPlan>> FindUpdateItemsAsync(AdPlan entity);

        /// <summary>
        /// 查找指定条件的推广计划
        /// </summary>
        /// <param name="adUserID"></param>
        /// <param name="adPlanLocalIDs"></param>
        /// <returns></returns>
        List<AdPlan> FindUpdateItems(System.Int64 adUserID, IEnumerable<System.Int64> adPlanLocalIDs);

        /// <summary>
        /// Has the same signature as ISelectRepository&lt;AdPlan&gt;.FindItemsByIds, so one
        /// implementing method satisfies both declarations.
        /// </summary>
        IEnumerable<AdPlan> FindItemsByIds(IEnumerable<Int64> ids);
        bool Exist(AdPlan entity);
        AdPlan Find(AdPlan entity);

        IEnumerable<AdModel> FindWordsForExport(Int64 id);
        IEnumerable<AdModel> FindAdvertsForExport(Int64 id);

        AdPlan FindByAdPlanID(Int64 id);
    }
}

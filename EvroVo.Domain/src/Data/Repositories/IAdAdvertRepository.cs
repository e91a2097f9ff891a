/*
 * Declares the data contract for AdAdvert records in the material data store, on top of the
 * generic key and bulk operations of IRepository<AdAdvert>. It adds per-user restore, bulk
 * inserters and updaters, partial and backup updates, and deletes by id or by group. Its queries
 * return entities, view models, counts or id lists. The bulk getters return IDisposable objects,
 * so callers dispose them after use.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Data;
using EvroVo.Domain.Models;
using System.Collections.Generic;
using EvroVo.Domain.Models.Dto;
using EvroVo.Domain.Models.Dto.Advert;

namespace EvroVo.Domain.Data.Repositories
{
    [DBRepository(RepositoryType = Models.DBRepositoryType.MaterialData)]
    public interface IAdAdvertRepository:IRepository<AdAdvert>

    {
        void Restore(System.Int64 userId);

        /// <summary>
        /// 获得批量插入器，通过开启事务及预编译插入。
        /// </summary>
        /// <returns></returns>
        IBulkInsert<AdAdvert> GetBulkInsertByOnline();

        IBulkInsert<AdAdvert> GetBulkInsertByLocal();

        /// <summary>
        /// updateFilds names the columns to write and whereFields the columns to match on.
        /// whereFields defaults to null, which leaves its meaning to the implementation.
        /// </summary>
        IBulkUpdate<AdAdvert> GetBulkUpdater(IEnumerable<string> updateFilds, IEnumerable<string> whereFields = null);

        /// <summary>
        /// This one-argument Insert is declared on the more derived interface. So a call such as
        /// repo.Insert(advert) through this interface binds here, not to the IRepository overload
        /// with its optional statement options.
        /// </summary>
        void Insert(AdAdvert entity);

        Int32 UpdatePart(AdAdvert entity);

        Int32 UpdateBackup(Models.SimpleAdvertModel entity);


        int BatchUpdateAdGroupID(SimpleGroupModel entity);

        int Delete(Int64 id);

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="groupIds">组合Id</param>
        /// <returns>计划ID,组合ID,has_goods,id</returns>
        IEnumerable<Tuple<long, long, Int64,bool>> BulkDeleteByLocalGroupIds(IEnumerable<Int64> groupIds);

        /// <summary>
        /// 已经存在八组
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="isByPlan"></param>
        /// <returns></returns>
        bool IsExistBaZhun(IEnumerable<Int64> ids, bool? isByPlan);

        /// <summary>
        /// Asynchronous; cancelToken lets the caller abandon the query.
        /// </summary>
        System.Threading.Tasks.Task<AdvertCommonModel> QueryCommonIdea(IList<Int64> ids, System.Threading.CancellationToken cancelToken);

        AdAdvert FindFirstExist(Int64 groupLocalId, string caption, string desc1, string desc2, bool isBazhun);

        /// <summary>
        /// 统计有效的物料创意数
        /// </summary>
        /// <param name="adUserId"></param>
        /// <returns></returns>
        IEnumerable<MaterilCount> GetValidMaterialAmount(System.Int64 adUserId);

        /// <summary>
        /// 根据条件查询所有创意数据
        /// </summary>
        /// <param name="adUserID"></param>
        /// <returns></returns>
        IEnumerable<AdAdvert> FindItems(Int64 adUserID);

        /// <summary>
        ///根据条件查询所有创意数据ID
        /// </summary>
        /// <param name="adUserID"></param>
        /// <returns></returns>
        object GetItemsID(Int64? adUserID = null, Int64? adPlanId = null, Int64? adGroupId = null, 
            IEnumerable<string> tables = null, Tuple<string, ListSortDirection> order = null, IEnumerable<string> filters = null);
        /// <summary>
        /// Takes the same three optional scope ids as GetItemsID but none of its table, order or
        /// filter arguments.
        /// </summary>
        long GetItemsCountByUserId(Int64? adUserID = null, Int64? adPlanId = null, Int64? adGroupId = null);

        ObservableCollection<AdIdeaModel> FindItemsByIds(IEnumerable<long> ids, bool isKeepIdOrder = false, bool isNeedQueryRpt=false);
        /// <summary>
        /// 根据条件查询所有创意数据
        /// </summary>
        /// <param name="adUserID"></param>
        /// <returns></returns>
        System.Threading.Tasks.Task<IEnumerable<AdAdvert>> FindItemsAsync(Int64 adUserID);

         /// <summary>
         /// Overloads FindItems(Int64) by taking lists of plan and group local ids, and returns
         /// AdModel rows instead of AdAdvert entities.
         /// </summary>
         IEnumerable<Models.AdModel> FindItems(IEnumerable<Int64> planLocalIDs, IEnumerable<Int64> groupLocalIDs);

         /// <summary>
         /// 查找指定条件的创意
         /// </summary>
         /// <param name="adUserID"></param>
         /// <param name="adPlanLocalIDs"></param>
         /// <param name="adGroupLocalIDs"></param>
         /// <param name="advertLocalIDs"></param>
         /// <returns></returns>
         List<SimpleAdvertUpdateModel> FindUpdateItems(System.Int64 adUserID, IList<long> adPlanLocalIDs,
             IList<long> adGroupLocalIDs, IList<long> advertLocalIDs);

         /// <summary>
         /// 查找指定条件的创意
         /// </summary>
         /// <param name="ids"></param>
         /// <returns></returns>
         List<AdAdvert> FindUpdateItems(IList<long> ids);

         List<object> FindErrors(IList<long> ids);


        /// <summary>
        /// The three FindItemsAsync overloads differ only in argument type, so passing an AdAdvert,
        /// an AdModel or an Int64 selects the query. Calling FindItemsAsync() with no argument
        /// falls back to the base IRepository version.
        /// </summary>
        System.Threading.Tasks.Task<IEnumerable<AdAdvert>> FindItemsAsync(AdAdvert entity);

        System.Threading.Tasks.Task<IEnumerable<AdIdeaModel>> FindItemsAsync(AdModel model);
        AdIdeaModel Find(AdIdeaModel model);
    }
}

/*
 * Data access for AdZenmeNia rows, tagged as a MaterialData repository; it inherits
 * IRepository<AdZenmeNia> and ISelectRepository<ZenmeNiaModel>, so writes take the entity while
 * most reads return ZenmeNiaModel or a subtype. Writes go either through bulk helpers obtained
 * from GetBulkInsertByOnline, GetBulkInsertBylocal and GetBulkUpdate, or through per-row methods
 * taking an entity or model. Reads range from single-ID lookups to model-driven queries; FindCount
 * and FindItems both take an AdModel.
 */
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models.Dto.ZenmeNia;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace EvroVo.Domain.Models
{
    [DBRepository(RepositoryType = DBRepositoryType.MaterialData)]
    public interface IAdZenmeNiaRepository : IRepository<AdZenmeNia>,ISelectRepository<ZenmeNiaModel>
    {
        void Restore(long userId);
        IBulkInsert<AdZenmeNia> GetBulkInsertByOnline();

        /// <summary>
        ///  在本地执行的时候用
        /// </summary>
        IBulkInsert<AdZenmeNia> GetBulkInsertBylocal();
        /// <summary>
        /// updateFilds lists the fields to write; whereFields is optional and defaults to null.
        /// </summary>
        IBulkUpdate<AdZenmeNia> GetBulkUpdate(IEnumerable<string> updateFilds, IEnumerable<string> whereFields = null);

        int UpdateStatus(AdZenmeNia entity);

        int BatchUpdateAdGroupID(SimpleGroupModel entity);

        int UpdateBackup(SimpleZenmeNiaModel entity);

        int Delete(long id);

        ZenmeNiaModel UpdateExist(ZenmeNiaModel model, bool isAddError = false);

        /// <summary>
        /// 查询材料的状态和通用属性
        /// </summary>
        Task<ZenmeNiaCommonModel> QueryCommonStatus(IEnumerable<long> ids, CancellationToken cancelToken);

        /// <summary>
        /// Every filter is optional and defaults to null; order pairs a name with a
        /// ListSortDirection, and the result is typed only as object.
        /// </summary>
        object FindAllID(long? adUserID = null, long? adPlanId = null, long? adGroupId = null, IEnumerable<string> tables = null, Tuple<string, ListSortDirection> order= null, IEnumerable<string> filters = null);

        T FindByID<T>(long id);

        /// <summary>
        /// T must be ZenmeNiaModel or derived from it; stepCallback receives long values and may be
        /// omitted.
        /// </summary>
        IEnumerable<T> FindItems<T>(long total, AdModel model, CancellationToken cancellationToken, Action<long> stepCallback=null) where T : ZenmeNiaModel;
        List<ZenmeNiaModel> FindItems(List<long> groupIDs);

        long FindCount(AdModel model);

        IEnumerable<ZenmeNiaModel> FindItemsByIds(IEnumerable<long> ids, bool isKeepIdOrderByInput = false);

        /// <summary>
        /// 查询出关联的凤舞ID
        /// 用于刷新
        /// 用不用model都可以
        /// userid
        /// planId 凤舞不用planId
        /// 边跳ids
        /// </summary>
        /// <param name="adUserID">凤舞不用这个字段</param>
        List<SimpleModel> FindUpdateItems(long adUserID, IList<long> adPlanLocalIDs, IList<long> adGroupLocalIDs, IList<long> zenmeNiaIDs);

        //凤舞物料每次刷新的时候，服务器都会对数据表修改，所以每次的刷新状态数据都不同。
        //使用批量插入的时候会使对应通道的状态发生变化，所以使用update来刷新
        List<AdZenmeNia> FindUpdateItems(IList<long> ids);

        List<ZenmeNiaModel> FindItemsForImport(long userID, ZenmeNiaType zenmeNiaType);
        List<object> FindErrors(IList<long> ids);

        ZenmeNiaModel FindExist(ZenmeNiaModel model);
    }
}

/*
 * Applies one property change to one idea during a batch shown with a progress bar, and holds the
 * shared settings those calls read. Callers set Params.pi and Params.Provider before the first
 * call. Each call looks up the idea at the given row of Provider, writes value through
 * IdeaLocalOperations.SetProperty, publishes a Modify notification and advances the bar. Lookup
 * and state failures come back as an InfoTip in the result.
 */
using EvroVo.Controls;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvroVo.Module.Material.ViewModels.DeliveryManage.Ideas
{
    /// <summary>
    /// 待修改的属性：名称与类型
    /// </summary>
    public class PropertyInfo
    {
        public string Name { get; set; }

        public Type PropertyType { get; set; }
    }

    /// <summary>
    /// 批量逐条修改物料属性时的当前参数：修改哪个属性(pi)、在哪个数据源上按行号找物料(Provider)，
    /// 以及最后一条的修改值与结果。
    /// </summary>
    public static class Params
    {
        /// <summary>
        /// Static and shared by every caller, so one batch's settings stay in force until another
        /// caller replaces them.
        /// </summary>
        public static PropertyInfo pi { get; set; }

        public static IdealDataSourceProvider Provider { get; set; }

        public static object Value { get; private set; }

        public static UpdateStatus? UpdateStatus { get; set; }

        public static void SetProperty(object value)
        {
            Value = value;
        }
    }

    /// <summary>
    /// 单条物料属性修改的结果
    /// </summary>
    public class MaterialItemUpdateResult
    {
        public bool IsSuccess { get; set; }

        public bool IsCancel { get; set; }

        public string InfoTip { get; set; }
    }

    public static class CommonProgressBarExtensions
    {
        /// <summary>
        /// 把第 index 行物料的 Params.pi 属性改为 value，写入本地库并通知列表，进度加一。
        /// 进度窗已关闭时不再修改，返回 IsCancel。
        /// </summary>
        public static MaterialItemUpdateResult UpdateMaterialItemPropertyValue(this CommonProgressBar progressBar, int index, object value, MaterialType materialType)
        {
            var result = new MaterialItemUpdateResult();
            // Checked before anything else, so once the progress window is closed the remaining
            // rows are skipped without touching the database.
            if (progressBar.IsEditCancel)
            {
                result.IsCancel = true;
                return result;
            }
            // Only creativity material is handled; with 5 rows in Provider, index 5 is reported as
            // not found.
            if (materialType != MaterialType.Creativity || Params.Provider == null || index < 0 || index >= Params.Provider.Count)
            {
                result.InfoTip = "未找到要修改的物料";
                return result;
            }

            var property = typeof(AdIdeaModel).GetProperty(Params.pi.Name);
            // The type declared in Params.pi must fit the AdIdeaModel property, e.g. a string
            // property accepts a string PropertyType; the value argument itself is not checked
            // here.
            if (property == null || !property.CanWrite || !property.PropertyType.IsAssignableFrom(Params.pi.PropertyType))
            {
                result.InfoTip = "创意不支持修改" + Params.pi.Name;
                return result;
            }

            using (var repository = DBContext.GetRepository<IAdAdvertRepository>())
            {
                // The row index maps to an idea ID through Provider.IDs, taken in the same order.
                var idea = repository.FindItemsByIds(new[] { Params.Provider.IDs.ElementAt(index) }).FirstOrDefault();
                if (idea == null)
                {
                    result.InfoTip = "未找到要修改的物料";
                    return result;
                }
                // A null result means the idea is marked deleted and was left unchanged.
                if (IdeaLocalOperations.SetProperty(repository, idea, Params.pi.Name, value) == null)
                {
                    result.InfoTip = "已删除的创意不能修改";
                    return result;
                }
                Global.EventAggregator.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(MaterialNotifyType.Idea,
                    new List<MaterialUpdateModel> { new MaterialUpdateModel(MaterialNotifyType.Idea, MaterialOperateType.Modify, idea.ID, false, idea.AdGroupLocalID, idea.AdPlanLocalID) }));
            }
            // Only a successful write advances the bar, so failed rows leave it short of its
            // maximum.
            progressBar.Value++;
            result.IsSuccess = true;
            return result;
        }
    }
}

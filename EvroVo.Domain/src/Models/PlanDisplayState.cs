using EvroVo.Common;
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// 计划展现状态
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PlanDisplayState {
        /// <summary>
        /// 有效
        /// </summary>
        [Description("有效")]
        Effective = 1,

        /// <summary>
        ///  暂停投放
        /// </summary>
        [Description("暂停投放")]
        Pause = 0,

        /// <summary>
        /// 非投放时段
        /// </summary>
        [Description("非投放时段")]
        NotEffectiveTimePeriod = 3,

        /// <summary>
        /// 非投放日期
        /// </summary>
        [Description("非投放日期")]
        NotEffectiveDate = 2,

        /// <summary>
        /// 推广计划预算不足
        /// </summary>
        [Description("推广计划预算不足")]
        PlanUnderBudgeted = 4,

        /// <summary>
        /// 搜索推广预算不足
        /// </summary>
        [Description("搜索推广预算不足")]
        SearchPromotionUnderBudgeted = 5
    }
}

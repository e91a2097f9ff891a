using EvroVo.Common;
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// 计划类型
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PlanType {
        /// <summary>
        /// 商品计划
        /// </summary>
        [Description("商品计划")]
        DynamicGoodsPlan = 1,

        /// <summary>
        /// 普通计划
        /// </summary>
        [Description("普通计划")]
        NormalPlan = 2
    }
}

using EvroVo.Common;
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// 推广计划投放时段类型
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ReleasePlanScheduleDisplayType {
        /// <summary>
        /// 全部时段
        /// </summary>
        [Description("全部时段")]
        All = 0,

        /// <summary>
        ///  指定时段
        /// </summary>
        [Description("指定时段")]
        Part = 1
    }
}

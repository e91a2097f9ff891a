/*
 * Sort order for the plan tree: by time (0) or by name text (1).
 */
using System.ComponentModel;
using EvroVo.Common;
using EvroVo.Common.Converters;

namespace EvroVo.Domain.Models {
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PlanTreeOrderType {
        [Description("按时间排序")]
        OrderByTime = 0,

        [Description("按名称排序")]
        OrderByText = 1
    }
}

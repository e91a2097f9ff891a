using EvroVo.Common;
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// 报告上级节点的数值
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ParentReportTypeEnum {
        /// <summary>
        /// 数据报告
        /// </summary>
        [Description("基础报告")]
        DataReport = 1,

        /// <summary>
        /// 搜索词报告
        /// </summary>
        [Description("搜索词报告")]
        SearchKey = 2,

        /// <summary>
        /// 维度分析报告
        /// </summary>
        [Description("维度分析报告")]
        DimensionReport = 3,
    }
}

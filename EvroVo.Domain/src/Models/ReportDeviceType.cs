using EvroVo.Common;
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// 报告设备类型
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ReportDeviceType {
        /// <summary>
        /// 全部
        /// </summary>
        [Description("全部")]
        All = 0,

        /// <summary>
        /// 计算机
        /// </summary>
        [Description("计算机")]
        PC = 3,

        /// <summary>
        /// 移动端
        /// </summary>
        [Description("移动")]
        Mobile = 4
    }
}

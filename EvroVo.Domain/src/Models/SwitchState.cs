using EvroVo.Common;
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// 开关切换
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum SwitchState {
        /// <summary>
        /// 开启
        /// </summary>
        [Description("开启")]
        Enable = 1,

        /// <summary>
        /// 关闭
        /// </summary>
        [Description("关闭")]
        Disable = 0
    }
}

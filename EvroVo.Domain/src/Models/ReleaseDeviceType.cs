using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// 计划发布的设备类属
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ReleaseDeviceType {
        /// <summary>
        /// PC+移动
        /// </summary>
        [Description("PC+移动")]
        PCAndMobile = 0,

        /// <summary>
        ///  仅移动
        /// </summary>
        [Description("仅移动")]
        Mobile = 1
    }
}

using EvroVo.Common;
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// 图片标签状态
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum TagStatus {
        /// <summary>
        ///  默认
        /// </summary>
        [Description("默认")]
        Default = 0,
        /// <summary>
        /// 修改
        /// </summary>
        [Description("修改")]
        Modify = 1
    }
}

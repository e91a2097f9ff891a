using EvroVo.Common;
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// 图片状态
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PictureStatus {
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

using EvroVo.Common;
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// 推广计划地域展现类型
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ReleaseRegionDisplayType {
        /// <summary>
        /// 全部地域
        /// </summary>
        [Description("全部地域")]
        All = 0,

        /// <summary>
        ///  指定地域
        /// </summary>
        [Description("指定地域")]
        Part = 1
    }
}

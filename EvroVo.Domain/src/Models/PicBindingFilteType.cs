/*
 * Filter choices for a picture list, based on whether each picture is bound to a promotion group.
 */
using EvroVo.Common;
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models {
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PicBindingFilteType {
        /// <summary>
        /// All is 0, so the next two members take 1 and 2 implicitly.
        /// </summary>
        [Description("全部图片")]
        All = 0,

        /// <summary>
        /// 未绑定推广组
        /// </summary>
        [Description("未绑定推广组")]
        NoBindingToGroup,

        /// <summary>
        ///  已绑定推广组
        /// </summary>
        [Description("已绑定推广组")]
        HasBindingToGroup
    }
}

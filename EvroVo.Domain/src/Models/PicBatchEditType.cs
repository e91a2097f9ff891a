/*
 * Names the batch edits for group pictures: replace chosen pictures, unbind chosen ones, unbind
 * all, or none.
 */
using EvroVo.Common;
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models {
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PicBatchEditType {
        /// <summary>
        /// 指定配图替换
        /// </summary>
        [Description("替换指定配图")]
        ReplaceTargert = 0,

        /// <summary>
        /// 解绑选定图片
        /// </summary>
        [Description("解绑指定配图")]
        UnBindTargert = 1,

        /// <summary>
        /// 解绑全部
        /// </summary>
        [Description("解绑全部配图")]
        UnBindAll,

        /// <summary>
        /// None has no Description attribute and takes value 3, counting on from UnBindAll's
        /// implicit 2.
        /// </summary>
        None
    }
}

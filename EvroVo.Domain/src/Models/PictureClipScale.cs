/*
 * Crop presets for pictures; each Description states the width-to-height ratio its placement
 * needs.
 */
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// 图片裁剪尺寸
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PictureClipScale {
        /// <summary>
        /// 移动端
        /// </summary>
        [Description("移动比例1:1")]
        Mobile = 0,
        /// <summary>
        /// PC端
        /// </summary>
        [Description("计算机比例121:75")]
        PC = -2,

        /// <summary>
        /// Values are not in order: PC is -2, Mobile is 0, and the large-image presets start at 2.
        /// </summary>
        [Description("大图营销计算机比例518:292")]
        LaimgPC = 2,

        [Description("大图营销移动比例660:220")]
        LaimgMobile = 3,

        [Description("凤舞橱窗计算机比例121:75")]
        WindowPC = 4,

        [Description("凤舞橱窗移动比例1:1")]
        WindowMobile = 5,

        [Description("品牌活动比例510:200")]
        BrandPromotion = 6,

        [Description("品牌商品比例180:180")]
        BrandProduct = 7,
        /// <summary>
        /// OldOutlinkAdPicture uses the same 121:75 ratio as PC and WindowPC.
        /// </summary>
        [Description("旧外链广告大图比例121:75")]
        OldOutlinkAdPicture = 8,
        /// <summary>
        /// UserAvatar is square, like Mobile and WindowMobile.
        /// </summary>
        [Description("用户头像比例1:1")]
        UserAvatar = 9
    }
}

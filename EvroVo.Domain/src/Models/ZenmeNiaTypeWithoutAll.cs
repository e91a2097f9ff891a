/*
 * Shares ZenmeNiaType's names and numbers minus All. For example,
 * (ZenmeNiaTypeWithoutAll)ZenmeNiaType.Window is Window since both use 23, while ZenmeNiaType.All
 * casts to 0, which no member here names.
 */
using EvroVo.Common.Converters;
using System.ComponentModel;


namespace EvroVo.Domain.Models
{
    /// <summary>
    /// Same values as ZenmeNiaType minus All, so casts between the two keep their meaning.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]

    public enum ZenmeNiaTypeWithoutAll
    {
        [Description("凤舞导航")]
        Guide = 22,
        [Description("凤舞橱窗")]
        Window = 23,
        [Description("凤舞列表")]
        List = 24,
        [Description("凤舞长子链")]
        Link = 25,

        [Description("凤舞短子链")]
        SubLink = 27,

        [Description("大图营销子链")]
        LaimgSublinks = 123,

        [Description("大图营销")]
        Laimg = 124,

        [Description("凤舞问答")]
        Question = 141,

        /// <summary>
        /// Members are not in numeric order: 139 follows 141 and 32 follows 139, so rely on names,
        /// not position.
        /// </summary>
        [Description("凤舞视频")]
        Video = 139,
        [Description("凤舞短导航")]
        ShortGuide = 32,

        [Description("品牌活动")]
        BrandPromotion = 91,

        [Description("品牌商品")]
        BrandProduct = 92,

    }
}

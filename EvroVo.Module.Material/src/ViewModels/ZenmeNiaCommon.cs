/*
 * Declares the fields a batch edit can target on short-guide items and on video items. Each enum
 * member pairs a Description label with an ApplyTargetField attribute naming the model property it
 * writes; the enums also carry EnumDescriptionTypeConverter.
 */
using EvroVo.Common.Converters;
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using System.ComponentModel;

namespace EvroVo.Module.Material.ViewModels
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ZenmeNiaShortGuideBatchEditTargetType
    {
        /// <summary>
        /// The member is named Title, but it writes the item's TagName property.
        /// </summary>
        [Description("标签名"), ApplyTargetField(nameof(ZenmeNiaShortGuideItemModel.TagName))]
        Title = 1,

        /// <summary>
        /// Three-argument form targets Title on each ZenmeNiaShortGuideSubLinkItem inside
        /// SubLinkItems, not on the item itself.
        /// </summary>
        [Description("链接文字"),
        ApplyTargetField(
            nameof(ZenmeNiaShortGuideItemModel.ZenmeNiaShortGuideSubLinkItem.Title), nameof(ZenmeNiaShortGuideItemModel.SubLinkItems),
            typeof(ZenmeNiaShortGuideItemModel.ZenmeNiaShortGuideSubLinkItem))]
        Description = 2,

        /// <summary>
        /// Like Description, this uses the three-argument form, but it writes Url on each sub-link
        /// in SubLinkItems.
        /// </summary>
        [Description("链接网址"),
        ApplyTargetField(
            nameof(ZenmeNiaShortGuideItemModel.ZenmeNiaShortGuideSubLinkItem.Url), nameof(ZenmeNiaShortGuideItemModel.SubLinkItems),
            typeof(ZenmeNiaShortGuideItemModel.ZenmeNiaShortGuideSubLinkItem))]
        TargetUrl = 4,
    }


    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ZenmeNiaVideoBatchEditTargetType
    {
        /// <summary>
        /// The one-argument form writes Url on the video item itself.
        /// </summary>
        [Description("链接网址"), ApplyTargetField(nameof(ZenmeniaVideoItemModel.Url))]
        Url = 4,
    }
}

using Prism.Mvvm;
using EvroVo.Common.Converters;
using EvroVo.Common.Helpers;
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using System.ComponentModel;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// 凤舞 快捷引导 批量编辑目标属性
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ZenmeNiaShortGuideBatchEditTargetType
    {
        /// <summary>
        /// 标题
        /// </summary>
        [Description("标签名")]
        [ApplyTargetField(nameof(ZenmeNiaShortGuideItemModel.TagName))]
        Title = 1 << 0,

        /// <summary>
        /// 描述
        /// </summary>
        [Description("链接文字")]
        [ApplyTargetField(nameof(ZenmeNiaShortGuideItemModel.Title), nameof(ZenmeNiaShortGuideItemModel.SubLinkItems), typeof(ZenmeNiaShortGuideItemModel.ZenmeNiaShortGuideSubLinkItem))]
        Description = 1 << 1,

        /// <summary>
        /// 链接网址
        /// </summary>
        [Description("链接网址")]
        [ApplyTargetField(nameof(ZenmeNiaShortGuideItemModel.Url), nameof(ZenmeNiaShortGuideItemModel.SubLinkItems), typeof(ZenmeNiaShortGuideItemModel.ZenmeNiaShortGuideSubLinkItem))]
        TargetUrl = 1 << 2
    }
}

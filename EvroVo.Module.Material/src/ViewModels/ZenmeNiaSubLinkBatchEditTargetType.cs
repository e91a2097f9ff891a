using EvroVo.Common.Converters;
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using System.ComponentModel;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// 凤舞 快捷引导 链接 批量编辑目标属性
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ZenmeNiaSubLinkBatchEditTargetType
    {
        /// <summary>
        /// 描述
        /// </summary>
        [Description("链接文字")]
        [ApplyTargetField(nameof(ZenmeNiaShortGuideItemModel.ZenmeNiaShortGuideSubLinkItem.Title))]
        Title = 1 << 0,

        /// <summary>
        /// 链接网址
        /// </summary>
        [Description("链接网址")]
        [ApplyTargetField(nameof(ZenmeNiaShortGuideItemModel.ZenmeNiaShortGuideSubLinkItem.Url))]
        Url = 1 << 1
    }
}

using EvroVo.Common.Converters;
using EvroVo.Common.Helpers;
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Models;
using Prism.Mvvm;
using System.ComponentModel;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// 凤舞 橱窗 批量编辑目标属性
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ZenmeNiaWindowBatchEditTargetType
    {
        /// <summary>
        /// 商品名称
        /// </summary>
        [Description("商品名称")]
        [ApplyTargetField(nameof(ZenmeNiaWindowItemModel.Title))]
        Title = 1 << 0,

        /// <summary>
        /// 商品描述
        /// </summary>
        [Description("商品描述")]
        [ApplyTargetField(nameof(ZenmeNiaWindowItemModel.ProductDesc))]
        Description = 1 << 1,

        /// <summary>
        /// 链接网址
        /// </summary>
        [Description("链接网址")]
        [ApplyTargetField(nameof(ZenmeNiaWindowItemModel.Url))]
        TargetUrl = 1 << 2,

        /// <summary>
        /// 商品名称和描述
        /// </summary>
        [Description("名称和描述")]
        TitleAndDescription = Title | Description
    }

}

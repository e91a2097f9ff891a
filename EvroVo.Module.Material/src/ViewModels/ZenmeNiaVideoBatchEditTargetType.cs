using EvroVo.Common.Converters;
using EvroVo.Common.Helpers;
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Models.Ad.ZenmeNia.ZenmeNiaCustomizedVideo;
using Prism.Mvvm;
using System.ComponentModel;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// 凤舞 视频组件 批量编辑目标属性
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ZenmeNiaVideoBatchEditTargetType
    {
        /// <summary>
        /// 链接网址
        /// </summary>
        [Description("链接网址")]
        [ApplyTargetField(nameof(ZenmeNiaCustomizedVideoItemModel.Url))]
        Url = 1 << 2
    }
}

using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// 创意推广 批量编辑目标属性
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ZenmeNiaUrlBatchEditTargetType
    {
        /// <summary>
        /// 链接网址
        /// </summary>
        [Description("链接网址")]
        Url = 0,
    }
}

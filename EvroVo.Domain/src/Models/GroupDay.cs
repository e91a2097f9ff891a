using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 合计或分日
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum GroupDay
    {
        /// <summary>
        /// 合计
        /// </summary>
        [Description("合计")]
        Group = 0,

        /// <summary>
        /// 分日
        /// </summary>
        [Description("分日")]
        Day = 1
    }
}

/*
 * Wildcard flag, 0 or 1; Yes is labelled only "--", while No carries the visible label.
 */
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 是否通配符
    /// 是1，否0
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum KeywordsIsWildcard
    {

        [Description("不可通配创意")]
        No = 0,
        [Description("--")]
        Yes = 1
    }
}

/*
 * Two idea kinds; zero, the default of any unset field, means General, and
 * EnumDescriptionTypeConverter is attached.
 */
using EvroVo.Common.Converters;
using System.ComponentModel;
namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 用来表示是否是八准创意的
    /// 0 普通创意
    /// 1 八准创意
    /// </summary>
     [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum IdeaPreferenceType
    {
        [Description("普通创意")]
        General = 0,
        [Description("八准创意")]
        BaZhun =1
    }
}

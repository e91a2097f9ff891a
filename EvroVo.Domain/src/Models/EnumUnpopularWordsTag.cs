/*
 * Yes/no tag numbered 1 and 2, so zero, the default value of an unset field, names neither member.
 */
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace  EvroVo.Domain.Models
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum EnumUnpopularWordsTag
    {
        [Description("是")]
        IsUnpopularWordsTag = 1,

        [Description("否")]
        NotUnpopularWordsTag = 2 
    }
}

/*
 * Device kind for ZenmeNia material: 1 PC, 2 mobile; zero names neither.
 */
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ZenmeNiaDeviceType
    {
        [Description("计算机")]
        PC = 1,

        [Description("移动")]
        Mobile = 2,
    }

}

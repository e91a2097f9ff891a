/*
 * Preview slot for an idea: 0 is the left-side slot and 1 the mobile slot.
 */
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum IdeaPreviewType
    {
        [Description("左侧推广位")]
        Left = 0,
        [Description("移动设备推广位")]
        Mobile = 1
    }
}

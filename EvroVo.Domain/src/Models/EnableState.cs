/*
 * Two-state on/off flag; Newtonsoft's StringEnumConverter writes and reads it as its EnumMember
 * text, not 1 or 0, so stored JSON carries that text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using EvroVo.Common.Converters;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace EvroVo.Domain.Models
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EnableState
    {
        [Description("启用"), EnumMember(Value = "启用")]Enable = 1,
        [Description("暂停"), EnumMember(Value = "暂停")]Pause = 0
    }
}

/*
 * ZenmeNia display status with the same numbers as IdeaDisplayStatus. Newtonsoft's
 * StringEnumConverter serializes each value as its EnumMember text, identical to its Description,
 * so JSON holds that text rather than 1, 0, -2, -4 or -3.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using EvroVo.Common.Converters;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 凤舞状态
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ZenmeniaDisplayStatus
    {
        [EnumMember(Value = "有效"),Description("有效")]
        valid = 1,
        [EnumMember(Value = "暂停投放"), Description("暂停投放")]
        Pause = 0,

        [EnumMember(Value = "待审核"), Description ("待审核")]
        WaitToAudit = -2,

        [EnumMember(Value = "修改待审核"), Description("修改待审核")]
        ModifyWaitToAudit = -4,
        [EnumMember(Value = "审核拒绝"), Description("审核拒绝")]
        AuditRefuse = -3
    }
}

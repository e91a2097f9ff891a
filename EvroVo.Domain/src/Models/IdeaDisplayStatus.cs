using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// Zero is paused, negatives are audit states, matching ZenmeniaDisplayStatus numbers.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum IdeaDisplayStatus
    {
        [Description("有效")]
        valid = 1,
        [Description("暂停投放")]
        Pause = 0,

        [Description("待审核")]
        WaitToAudit = -2,

        [Description("修改待审核")]
        ModifyWaitToAudit = -4,
        [Description("审核拒绝")]
        AuditRefuse = -3
    }
}

/*
 * Mobile display status: reuses 1, -2, -3 and -4 from IdeaDisplayStatus, has no paused value, and
 * adds 98 for a missing mobile URL.
 */
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum IdeaMobileDisplayStatus
    {
        [Description("有效")]
        valid = 1,
        [Description("移动URL未填写")]
        MobileUrlEmpty = 98,
        [Description("审核拒绝")]
        AuditRefuse = -3,
        [Description("待审核")]
        WaitToAudit = -2,
        [Description("修改待审核")]
        ModifyWaitToAudit = -4
    }
}

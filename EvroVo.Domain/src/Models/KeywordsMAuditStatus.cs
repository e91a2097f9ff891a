/*
 * Mobile keyword audit state: 0 means no mobile material, 1 passed, -3 rejected.
 */
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum KeywordsMAuditStatus
    {
        [Description("移动物料为空")]
        Empty = 0,
        [Description("审核通过")]
        Effective = 1,
        [Description("审核拒绝")]
        AuditReject = -3
    }
}

/*
 * Keyword audit results: 1 passed, -2 awaiting, -3 rejected, -7 invalid for search;
 * KeywordsDisplayStatus reuses these numbers and adds 0.
 */
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 审核状态
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum KeywordsAuditStatus
    {
        [Description("审核通过")]
        Effective = 1,
        [Description("待审核")]
        ReadyAudit = -2,
        [Description("审核拒绝")]
        AuditReject = -3,
        [Description("搜索无效")]
        Invalid = -7,
    }
}

/*
 * Keyword display status: every KeywordsAuditStatus number under the same name plus 0 for paused,
 * so an audit value cast to this type keeps its meaning.
 */
using EvroVo.Common.Converters;
using System.ComponentModel;
namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 有效类型
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum KeywordsDisplayStatus
    {
        [Description("有效")]
        Effective = 1,
        [Description("暂停投放")]
        Pause = 0,
        [Description("待审核")]
        ReadyAudit = -2,
        [Description("审核拒绝")]
        AuditReject = -3,
        [Description("搜索无效")]
        Invalid = -7,
    }
}

/*
 * Mobile keyword display status; rejection is positive 3 here, whereas KeywordsMAuditStatus uses
 * -3.
 */
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models
{

    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum KeywordsDisplayMStatus
    {
        [Description("有效")]
        Effective = 1,
        [Description("审核拒绝")]
        AuditReject = 3
    }
}

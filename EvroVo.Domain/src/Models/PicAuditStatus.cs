using System.ComponentModel;
using EvroVo.Common;
using EvroVo.Common.Converters;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// 图片审核状态
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PicAuditStatus {
        /// <summary>
        /// 审核成功
        /// </summary>
        [Description("审核通过")]
        Effective = 1,

        /// <summary>
        ///  待审核
        /// </summary>
        [Description("待审核")]
        ReadyAudit = -2,

        /// <summary>
        /// 审核拒绝
        /// </summary>
        [Description("审核拒绝")]
        AuditReject = -3,

        /// <summary>
        /// 修改待审核
        /// </summary>
        [Description("修改待审核")]
        ModifyWaitToAudit = -4,

        /// <summary>
        /// 等待上传
        /// </summary>
        [Description("待上传")]
        WaitToUplaod = -5
    }
}

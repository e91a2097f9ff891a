/*
 * Holds review and display status values for one item, keyed by ID, with separate fields for the
 * mobile side. The DeserializeAs attributes let RestSharp fill RejectCause, MRejectCause,
 * IsWildcard and WildcardCause from the JSON names cause, m_cause, wildcard_tag and tag_cause. The
 * nullable ints stay null when the response gives no value.
 */
using RestSharp.Deserializers;

namespace EvroVo.Domain.Models.Dto
{
    public class AdStatusResultDto : IDto
    {
        public long ID { get; set; }

        public int? Show_Status { get; set; }
        public int? Status { get; set; }
        public int? Show_M_Status { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public int? Audit_Status { get; set; }
        /// <summary>
        /// 移动审核状态
        /// </summary>
        public int? M_Audit_Status { get; set; }

        /// <summary>
        /// 拒绝原因
        /// </summary>
        [DeserializeAs(Name = "cause")]
        public string RejectCause { get; set; }

        /// <summary>
        /// 移动拒绝原因
        /// </summary>
        [DeserializeAs(Name = "m_cause")]
        public string MRejectCause { get; set; }

        /// <summary>
        /// 通配符
        /// </summary>
        [DeserializeAs(Name = "wildcard_tag")]
        public int? IsWildcard { get; set; }

        /// <summary>
        /// 未通过语义匹配的原因
        /// </summary>
        [DeserializeAs(Name = "tag_cause")]
        public string WildcardCause { get; set; }

    }
}

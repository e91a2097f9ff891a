using Newtonsoft.Json;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// JSON names are snake_case server fields; changing them breaks binding.
    /// </summary>
    public interface IAdPictureGroupBindModel
    {
        /// <summary>
        /// 图片ID
        /// </summary>
        [JsonProperty("picid")]
        long PicID { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [JsonProperty("status")]
        PicState  Status { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [JsonProperty("type")]
        PicType Type { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        [JsonProperty("audit_status")]
        PicAuditStatus AuditStatus { get; set; }
    }
}

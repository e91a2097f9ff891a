using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// Width and height are long; tags and Fid may be absent, Fid being nullable.
    /// </summary>
    public interface IAdPictureUploadModel
    {
        /// <summary>
        /// 宽
        /// </summary>
        [JsonProperty("width")]
        long Width { get; set; }

        /// <summary>
        /// 高
        /// </summary>
        [JsonProperty("height")]
        long Height { get; set; }

        /// <summary>
        /// 外链图片地址,valid url
        /// </summary>
        [JsonProperty("pic_url")]
        string PicUrl { get; set; }

        /// <summary>
        /// 本地原图url,valid url
        /// </summary>
        [JsonProperty("original_url")]
        string OriginPicUrl { get; set; }

        /// <summary>
        /// 原图MD5,对原图的md5
        /// </summary>
        [JsonProperty("original_md5_key")]
        string OriginPicMd5 { get; set; }

        /// <summary>
        /// 来源种类
        /// </summary>
        [JsonProperty("inner_source")]
        int InnerSource { get; set; }

        /// <summary>
        /// 标签ID
        /// </summary>
        [JsonProperty("fid")]
        long? Fid { get; set; }

        /// <summary>
        /// 标签
        /// </summary>
        [JsonProperty("tags")]
        IEnumerable<string> Tags { get; set; }

        /// <summary>
        /// Unlike OriginPicMd5, this MD5 maps to md5_key, not original_md5_key.
        /// </summary>
        [JsonProperty("md5_key")]
        string Md5Key { get; set; }
    }
}

/*
 * Holds the result of a version check: latest and current version numbers, a download URL, an Md5
 * value, a skip flag and description text.
 */
namespace EvroVo.Domain.Models.Dto
{
    public class CheckVersionDto
    {
        public string LastVersionNum { get; set; }

        public string CurrentVersionNum { get; set; }
        public string DownloadUrl { get; set; }

        public string Md5 { get; set; }

        /// <summary>
        /// 是否可跳过更新
        /// </summary>
        public int EnableSkip { get; set; }

        public string Description { get; set; }
    }
}

using System.Collections.Generic;

namespace EvroVo.Domain.Models.Dto.Keywords
{
    /// <summary>
    /// Keywords recommended for an industry tag, with Total and all as returned counts.
    /// </summary>
    public class KeywordsRecByIndustryTag
    {
        public int Total { get; set; }
        public int all { get; set; }
        public IEnumerable<KeywordsRecByIndustryTagItem> Result { get; set; }
    }

    public class KeywordsRecByIndustryTagItem
    {
        /// <summary>
        /// 行业比例
        /// </summary>
        public double IndustryRatio { get; set; }

        /// <summary>
        /// 推广竞争度
        /// </summary>
        public long Kwc { get; set; }

        /// <summary>
        /// Kwc级别
        /// </summary>
        public long KwcLevel { get; set; }

        /// <summary>
        /// 点击量(pv)
        /// </summary>
        public string Pv { get; set; }

        /// <summary>
        /// 无线搜索量
        /// </summary>
        public string PvMobile { get; set; }

        /// <summary>
        /// 关联度
        /// </summary>
        public double Score { get; set; }

        /// <summary>
        /// 关键词是否是种子词
        /// </summary>
        public string Seed { get; set; }

        /// <summary>
        /// 关键词标签
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// 关键词
        /// </summary>
        public string Word { get; set; }
    }
}

namespace EvroVo.Domain.Models.Dto
{
    /// <summary>
    /// 广告计划统计数据（物料信息）
    /// </summary>
    public class ValidMaterialStatistics
    {
        /// <summary>
        /// 有效关键词计划
        /// </summary>
        public long ValidKeywordAmount { get; set; }

        /// <summary>
        /// 有效创意计划
        /// </summary>
        public long ValidIdeaAmount { get; set; }
    }
}

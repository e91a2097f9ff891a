namespace EvroVo.Domain.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// 推广词
    /// </summary>
    [Serializable]
    [Table("AdSearchKeywords")]
    public class AdSearchKeywords : Entity, IMaterialModel
    {
        /// <summary>
        /// 本地ID
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }

        /// <summary>
        /// 本地计划ID(对应AdPlan->ID)
        /// </summary>
        public long AdPlanLocalID { get; set; }

        /// <summary>
        /// 本地组ID(对应AdGroup->ID)
        /// </summary>
        public long AdGroupLocalID { get; set; }

        /// <summary>
        /// 线上计划ID(对应AdPlan->AdPlanID)
        /// </summary>
        public long AdPlanID { get; set; }

        /// <summary>
        /// 线上组ID(对应AdGroup->AdGroupID)
        /// </summary>
        public long AdGroupID { get; set; }

        /// <summary>
        /// 线上推广词ID
        /// </summary>
        public long AdSearchKeywordsID { get; set; }

        /// <summary>
        /// 账户ID
        /// </summary>
        public long AdUserID { get; set; }

        /// <summary>
        /// 推广词
        /// </summary>
        public string Keyword { get; set; }

        /// <summary>
        /// 推广词备份
        /// </summary>
        public string KeywordBackup { get; set; }

        /// <summary>
        /// 推广词字节长度
        /// </summary>
        public int KeywordByteLength { get; set; } = 0;

        /// <summary>
        /// 匹配模式
        /// </summary>
        public int? MatchType { get; set; }

        /// <summary>
        /// 匹配模式备份
        /// </summary>
        public int? MatchTypeBackup { get; set; }

        /// <summary>
        /// 出价
        /// </summary>
        public decimal? Price { get; set; }

        /// <summary>
        /// 出价备份
        /// </summary>
        public decimal? PriceBackup { get; set; }

        /// <summary>
        /// PC访问网址
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// PC访问网址备份
        /// </summary>
        public string UrlBackup { get; set; }

        /// <summary>
        /// 移动访问网址
        /// </summary>
        public string MUrl { get; set; }

        /// <summary>
        /// 移动访问网址备份
        /// </summary>
        public string MUrlBackup { get; set; }

        /// <summary>
        /// deeplink地址
        /// </summary>
        public string DeepLinkUrl { get; set; }

        /// <summary>
        /// deeplink地址备份
        /// </summary>
        public string DeepLinkUrlBackup { get; set; }

        /// <summary>
        /// 推广词质量度标签
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// 推广词质量度标签备份
        /// </summary>
        public string TagBackup { get; set; }

        /// <summary>
        /// 冷门词标记
        /// </summary>
        public int? UnpopularWordsTag { get; set; }

        /// <summary>
        /// 冷门词标记备份
        /// </summary>
        public int? UnpopularWordsTagBackup { get; set; }

        /// <summary>
        /// 推广词状态
        /// </summary>
        public int? TagStatus { get; set; }

        /// <summary>
        /// PC质量度评分
        /// </summary>
        public int? Score { get; set; }

        /// <summary>
        /// 移动质量度评分
        /// </summary>
        public int? MScore { get; set; }

        /// <summary>
        /// 最低出价
        /// </summary>
        public decimal? MinPrice { get; set; }

        /// <summary>
        /// 最低排名出价
        /// </summary>
        public decimal? LeftPrice { get; set; }

        /// <summary>
        /// 前三排名出价
        /// </summary>
        public decimal? Left3Price { get; set; }

        /// <summary>
        /// 状态(0-有效，1-暂停[账户推广暂停]，2-暂停[不在推广时段]，3-暂停[余额不足]，4-预算额度不足，5-移动设备不匹配，6-未审核，7-暂时不可投放，8-未通过，9-已过期, 10-暂停[暂时不可投放])
        /// </summary>
        public int? Status { get; set; }

        /// <summary>
        /// 状态备份
        /// </summary>
        public int? StatusBackup { get; set; }

        /// <summary>
        /// PC展现状态(100:有效,200:审核中,300:不通过;500:待提交)
        /// </summary>
        public int? DisplayStatus { get; set; }

        /// <summary>
        /// PC拒绝信息
        /// </summary>
        public string RejectCause { get; set; }

        /// <summary>
        /// 手机展现状态(100:有效,200:审核中,300:不通过;500:待提交)
        /// </summary>
        public int? MDisplayStatus { get; set; }

        /// <summary>
        /// 手机拒绝信息
        /// </summary>
        public string MRejectCause { get; set; }

        /// <summary>
        /// 本地状态(0:正常,1:添加中,2:已更新,3:添加失败,4:处理中)
        /// </summary>
        public int? LocalStatus { get; set; }

        /// <summary>
        /// 关键词通配符状态(0: 是非通配状态;1: 是通配状态)
        /// </summary>
        public int? IsWildcard { get; set; }

        /// <summary>
        /// 关键词通配符状态原因
        /// </summary>
        public string WildcardCause { get; set; }

        /// <summary>
        /// 是否错误
        /// </summary>
        public bool? IsError { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Errors { get; set; }

        /// <summary>
        /// 本地更新时间
        /// </summary>
        public DateTime LocalUpdateTime { get; set; }
    }
}

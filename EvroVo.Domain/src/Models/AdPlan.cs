namespace EvroVo.Domain.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// 推广计划表
    /// </summary>
    [Serializable]
    [Table("AdPlan")]
    public class AdPlan : Entity, IMaterialModel
    {
        /// <summary>
        /// 本地ID
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }

        /// <summary>
        /// 线上计划ID
        /// </summary>
        public long AdPlanID { get; set; }

        /// <summary>
        /// 账户ID
        /// </summary>
        public long AdUserID { get; set; }

        /// <summary>
        /// 推广计划名
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 推广计划名备份
        /// </summary>
        public string TitleBackup { get; set; }

        /// <summary>
        /// 每日预算
        /// </summary>
        public decimal? ExpAmt { get; set; }

        /// <summary>
        /// 每日预算备份
        /// </summary>
        public decimal? ExpAmtBackup { get; set; }

        /// <summary>
        /// 推广计划时段
        /// </summary>
        public string Schedule { get; set; }

        /// <summary>
        /// 推广计划时段备份
        /// </summary>
        public string ScheduleBackup { get; set; }

        /// <summary>
        /// 推广开始日期
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// 推广开始日期
        /// </summary>
        public DateTime? StartDateBackup { get; set; }

        /// <summary>
        /// 推广截止日期
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// 推广截止日期备份
        /// </summary>
        public DateTime? EndDateBackup { get; set; }

        /// <summary>
        /// 推广地域
        /// </summary>
        public string Region { get; set; }

        /// <summary>
        /// 推广地域备份
        /// </summary>
        public string RegionBackup { get; set; }

        /// <summary>
        /// 地域出价系数
        /// </summary>
        public string AdPlanAreaRatio { get; set; }

        /// <summary>
        /// 地域出价系数备份
        /// </summary>
        public string AdPlanAreaRatioBackup { get; set; }

        /// <summary>
        /// 服务费系数
        /// </summary>
        public string PlanServiceRatio { get; set; }

        /// <summary>
        /// 服务费系数备份
        /// </summary>
        public string PlanServiceRatioBackup { get; set; }

        /// <summary>
        /// 推广设备
        /// </summary>
        public int? Device { get; set; }

        /// <summary>
        /// 推广设备备份
        /// </summary>
        public int? DeviceBackup { get; set; }

        /// <summary>
        /// 是否启用地域精确匹配(0:关闭;1:开启)
        /// </summary>
        public int? IsSearchLocation { get; set; }

        /// <summary>
        /// 是否启用地域精确匹配备份(0:关闭;1:开启)
        /// </summary>
        public int? IsSearchLocationBackup { get; set; }

        /// <summary>
        /// 推广计划否定词
        /// </summary>
        public string Negativewords { get; set; }

        /// <summary>
        /// 推广计划否定词备份
        /// </summary>
        public string NegativewordsBackup { get; set; }

        /// <summary>
        /// 推广计划否定关键词
        /// </summary>
        public string ExactNegativewords { get; set; }

        /// <summary>
        /// 推广计划否定关键词备份
        /// </summary>
        public string ExactNegativewordsBackup { get; set; }

        /// <summary>
        /// 移动出价系数百分比
        /// </summary>
        public decimal? MPercent { get; set; }

        /// <summary>
        /// 移动出价系数百分比备份
        /// </summary>
        public decimal? MPercentBackup { get; set; }

        /// <summary>
        /// 高品质用户页推广开关(1-开启,2-关闭)
        /// </summary>
        public int? MobileHighQualitySwitch { get; set; }

        /// <summary>
        /// 高品质用户页推广开关备份(1-开启,2-关闭)
        /// </summary>
        public int? MobileHighQualitySwitchBackup { get; set; }

        /// <summary>
        /// 手机高品质溢价
        /// </summary>
        public decimal? MobileHighQualityPremium { get; set; }

        /// <summary>
        /// 手机高品质溢价备份
        /// </summary>
        public decimal? MobileHighQualityPremiumBackup { get; set; }

        /// <summary>
        /// 推广计划状态及状态备份
        /// </summary>
        public int? Status { get; set; }

        /// <summary>
        /// 推广计划状态及状态备份
        /// </summary>
        public int? StatusBackup { get; set; }

        /// <summary>
        /// 推广计划状态
        /// </summary>
        public int? DisplayStatus { get; set; }

        /// <summary>
        /// 计划类型
        /// </summary>
        public int Type { get; set; } = 2;

        /// <summary>
        /// 本地状态(0:正常,1:添加中,2:已更新,3:添加失败，4：处理中)
        /// </summary>
        public int? LocalStatus { get; set; }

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

/*
 * Carries one ad plan record in its snake_case form and turns it into an AdPlan entity through
 * ToEntity. Most fields are copied into both the entity property and its Backup twin, so a freshly
 * built entity starts with current and baseline values equal. The switch, premium and date fields
 * arrive as text and are converted on the way, with defaults for empty input. Two local-only
 * fields are set at the end.
 */
using EvroVo.Common.Utils;
using System;

namespace EvroVo.Domain.Models.Dto
{
    public class AdPlanOutput : IDto
    {
        public long id { get; set; }

        /// <summary>
        /// 所属账户
        /// </summary>
        public long ad_user_id { get; set; }

        /// <summary>
        /// 推广目标名称
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 期望费用
        /// </summary>
        public decimal? exp_amt { get; set; }

        /// <summary>
        /// 地域定向
        /// </summary>
        public string region { get; set; }
        public string schedule { get; set; }
        public string AdPlanAreaRatio { get; set; }
        public string PlanServiceRatio { get; set; }

        /// <summary>
        /// 优质站点预览服务开关 (0/1)
        /// </summary>
        public string mobile_high_quality_switch { get; set; }
        /// <summary>
        /// 优质站点溢价比例 [1:50]倍
        /// </summary>
        public string mobile_high_quality_premium { get; set; }
        public string start_date { get; set; }
        public string end_date { get; set; }
        public int? type { get; set; }
        public int? device { get; set; }
        /// <summary>
        /// 搜索词定向开关
        /// </summary>
        public int? is_search_location { get; set; }
        /// <summary>
        /// 否定词
        /// </summary>
        public string negativewords { get; set; }
        /// <summary>
        /// 精确否定词
        /// </summary>
        public string exact_negativewords { get; set; }
        public int? status { get; set; }

        public int? sys_status { get; set; }

        /// <summary>
        /// 移动设备上的计划预算 [10-90]
        /// </summary>
        public decimal? mobile_percent { get; set; }

        public string create_time { get; set; }

        public string update_time { get; set; }

        /// <summary>
        /// Each assignment chain writes the same value to the live property and to its Backup; the
        /// locals str, num, n and dt only pass the value along. Any later difference between a
        /// property and its Backup can therefore only come from edits made after this call.
        /// </summary>
        public AdPlan ToEntity()
        {
            var entity = new AdPlan();
            entity.AdPlanID = id;
            entity.AdUserID = ad_user_id;
            string str;
            entity.Title = entity.TitleBackup = str = title;
            decimal? num;
            entity.ExpAmt = entity.ExpAmtBackup = num = exp_amt;
            int? n;
            entity.Status = entity.StatusBackup = n = status;
            entity.Region = entity.RegionBackup = str = region;
            entity.AdPlanAreaRatio = entity.AdPlanAreaRatioBackup = str = AdPlanAreaRatio;
            entity.PlanServiceRatio = entity.PlanServiceRatioBackup = str = PlanServiceRatio;
            entity.IsSearchLocation = entity.IsSearchLocationBackup = n = is_search_location;
            entity.Schedule = entity.ScheduleBackup = str = schedule;
            // A null or empty switch becomes 0. Otherwise Convert.ToInt32 parses the text, so "1"
            // gives 1 and non-numeric text throws FormatException.
            entity.MobileHighQualitySwitch = entity.MobileHighQualitySwitchBackup = n = string.IsNullOrEmpty(mobile_high_quality_switch) ? 0 : Convert.ToInt32(mobile_high_quality_switch);
            // A null or empty premium defaults to 1. Otherwise Convert.ToDecimal parses it with
            // the current culture, so "1.5" gives 1.5 under a culture that uses a dot.
            entity.MobileHighQualityPremium = entity.MobileHighQualityPremiumBackup = num = string.IsNullOrEmpty(mobile_high_quality_premium) ? 1 : Convert.ToDecimal(mobile_high_quality_premium);

            // Dates are set only when text is present. A null or whitespace start or end date
            // leaves StartDate, EndDate and their backups as the new entity already had them.
            if (!string.IsNullOrWhiteSpace(start_date))
            {
                DateTime? dt;
                entity.StartDate = entity.StartDateBackup = dt = CommonHelper.UnixTimeStampToDateTime(start_date);
            }
            if (!string.IsNullOrWhiteSpace(end_date))
            {
                DateTime? dt;
                entity.EndDate = entity.EndDateBackup = dt = CommonHelper.UnixTimeStampToDateTime(end_date);
            }

            entity.MPercent = entity.MPercentBackup = num = mobile_percent;
            entity.Negativewords = entity.NegativewordsBackup = str = negativewords;
            entity.ExactNegativewords = entity.ExactNegativewordsBackup = str = exact_negativewords;
            entity.Device = entity.DeviceBackup = n = device;

            //先给默认的0添加，之后再计算添加的汇总值并赋值
            entity.LocalStatus = 0;

            //给保存在本地的数据（敏感信息及系统处理过的数据）赋值
            entity.DisplayStatus = sys_status;

            return entity;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using EvroVo.Common.Utils;
using NewLife;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// One row of an account's material tree (plan, group, keyword or creative with its parents),
    /// as the export queries return it, the imports fill it and the lists filter by it; also the
    /// checks a plan, group or keyword passes before it is saved.
    /// </summary>
    public class AdModel
    {
        #region 推广计划

        public long AdUserID { get; set; }

        public long AdPlanLocalID { get; set; }

        public long AdPlanID { get; set; }

        public string AdPlanTitle { get; set; }

        /// <summary>
        /// 每日预算; null or 0 means unlimited.
        /// </summary>
        public decimal? ExpAmt { get; set; }

        /// <summary>
        /// 推广设备 (ReleaseDeviceType: 0 computer and mobile, 1 mobile).
        /// </summary>
        public int? Device { get; set; }

        public string Region { get; set; }

        public int? IsSearchLocation { get; set; }

        public string Schedule { get; set; }

        /// <summary>
        /// 移动优质流量时段投放 (1 on, 2 off).
        /// </summary>
        public int? MobileHighQualitySwitch { get; set; }

        public decimal? MobileHighQualityPremium { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string PlanServiceRatio { get; set; }

        public string AdPlanAreaRatio { get; set; }

        public string AdPlanNegativewords { get; set; }

        public string AdPlanExactNegativewords { get; set; }

        public decimal? AdPlanMPercent { get; set; }

        public EnableState? AdPlanStatus { get; set; }

        #endregion

        #region 推广组

        public long AdGroupLocalID { get; set; }

        public long AdGroupID { get; set; }

        public string AdGroupTitle { get; set; }

        public decimal? AdGroupPrice { get; set; }

        public string AdGroupNegativewords { get; set; }

        public string AdGroupExactNegativewords { get; set; }

        public EnableState? AdGroupStatus { get; set; }

        public string AdGroupIndustryTags { get; set; }

        #endregion

        #region 关键词

        public long AdSearchKeywordsLocalID { get; set; }

        public long AdSearchKeywordsID { get; set; }

        public string Keyword { get; set; }

        public int? MatchType { get; set; }

        public decimal? KeywordPrice { get; set; }

        public string KeywordUrl { get; set; }

        public string KeywordMUrl { get; set; }

        /// <summary>
        /// 关键词标签: tag IDs separated by commas.
        /// </summary>
        public string Tag { get; set; }

        public int? Score { get; set; }

        public int? MScore { get; set; }

        public EnableState? KeywordStatus { get; set; }

        #endregion

        #region 创意

        public long AdAdvertLocalID { get; set; }

        public long AdAdvertID { get; set; }

        public string Caption { get; set; }

        public string Description1 { get; set; }

        public string Description2 { get; set; }

        public string DisplayUrl { get; set; }

        public string TargetUrl { get; set; }

        public string MDisplayUrl { get; set; }

        public string MTargetUrl { get; set; }

        public EnableState? AdAdvertStatus { get; set; }

        #endregion

        #region 高级样式

        public ZenmeNiaType ZenmeNiaType { get; set; }

        public ZenmeNiaDeviceType? ZenmeNiaDevice { get; set; }

        #endregion

        /// <summary>
        /// 物料类型 of an imported row.
        /// </summary>
        public MaterialType AdType { get; set; }

        /// <summary>
        /// Areas the imports resolve region names against.
        /// </summary>
        public static List<Area> AreaCaches { get; set; }

        #region CSV

        /// <summary>
        /// Column title to cell text of this row, in the column order of the export file.
        /// </summary>
        public Dictionary<string, string> GetCsvMapping(Account user)
        {
            return new Dictionary<string, string>
            {
                { "推广账户", user?.UserName },
                { "推广计划ID", AdPlanID.ToString() },
                { "推广计划名称", AdPlanTitle },
                { "推广计划预算", ExpAmt == null || ExpAmt == 0 ? "不限定" : ExpAmt.ToString() },
                { "推广计划投放设备", Device == (int)ReleaseDeviceType.Mobile ? "移动" : "计算机+移动" },
                { "推广计划推广地域", Region },
                { "推广计划搜索地域意图定位", IsSearchLocation == 1 ? "启用" : "关闭" },
                { "推广计划推广时段", Schedule },
                { "移动优质流量时段投放", MobileHighQualitySwitch == 1 ? "启用" : "关闭" },
                { "移动优质流量时段溢价系数", MobileHighQualityPremium?.ToString() },
                { "推广计划开始时间", StartDate?.ToString("yyyy/M/d") },
                { "推广计划结束时间", EndDate?.ToString("yyyy/M/d") },
                { "推广计划否定关键词", AdPlanNegativewords },
                { "推广计划精确否定关键词", AdPlanExactNegativewords },
                { "推广计划启用/暂停", StatusText(AdPlanStatus) },
                { "推广计划移动搜索出价比例", AdPlanMPercent?.ToString() },
                { "推广组ID", AdGroupID.ToString() },
                { "推广组名称", AdGroupTitle },
                { "推广组出价", AdGroupPrice?.ToString() },
                { "推广组否定关键词", AdGroupNegativewords },
                { "推广组精确否定关键词", AdGroupExactNegativewords },
                { "推广组启用/暂停", StatusText(AdGroupStatus) },
                { "关键词ID", AdSearchKeywordsID.ToString() },
                { "关键词", Keyword },
                { "关键词标签", Tag },
                { "关键词匹配方式", MatchType == null ? null : EnumHelper.GetDescription((MatchType)MatchType.Value) },
                { "关键词出价", KeywordPrice?.ToString() },
                { "关键词启用/暂停", StatusText(KeywordStatus) },
                { "关键词链接网址", KeywordUrl },
                { "关键词移动链接网址", KeywordMUrl },
                { "创意ID", AdAdvertID.ToString() },
                { "创意标题", Caption },
                { "创意描述1", Description1 },
                { "创意描述2", Description2 },
                { "创意启用/暂停", StatusText(AdAdvertStatus) },
                { "创意显示网址", DisplayUrl },
                { "创意链接网址", TargetUrl },
                { "创意移动显示网址", MDisplayUrl },
                { "创意移动链接网址", MTargetUrl },
            };
        }

        private static string StatusText(EnableState? status)
        {
            return status == null ? null : EnumHelper.GetDescription(status.Value);
        }

        /// <summary>
        /// The cell of the column titled key, or null when the file has no such column.
        /// </summary>
        public static string ProcessStr(Dictionary<string, string> mapData, string key)
        {
            string value;
            return mapData != null && mapData.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// "启用" or "暂停" (the descriptions of EnableState) to the state; anything else is null.
        /// </summary>
        public static EnableState? ConvertToStatus(string str)
        {
            var text = str?.Trim();
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            foreach (EnableState state in Enum.GetValues(typeof(EnableState)))
            {
                if (EnumHelper.GetDescription(state) == text)
                {
                    return state;
                }
            }
            return null;
        }

        /// <summary>
        /// Both negative word lists, each stored ";"-separated, in the one field the API takes:
        /// {"phrase":[...],"exact":[...]}.
        /// </summary>
        public static string ConvertToNegativewords(string negativewords, string exactNegativewords)
        {
            return JsonConvert.SerializeObject(new
            {
                phrase = SplitWords(negativewords),
                exact = SplitWords(exactNegativewords)
            });
        }

        /// <summary>
        /// The industry tags a group stores ({"industryTags":{"path":[...]},"industryTagsTitle":...})
        /// to the path object the API takes; empty when the group has none.
        /// </summary>
        public static string ConvertToIndustryTags(string industryTags)
        {
            if (string.IsNullOrWhiteSpace(industryTags))
            {
                return string.Empty;
            }
            var tags = JObject.Parse(industryTags)["industryTags"];
            return tags == null ? string.Empty : tags.ToString(Formatting.None);
        }

        /// <summary>
        /// Null and empty text count as equal.
        /// </summary>
        public static bool CompareStr(string str1, string str2)
        {
            if (string.IsNullOrEmpty(str1) && string.IsNullOrEmpty(str2))
            {
                return true;
            }
            return str1 == str2;
        }

        private static List<string> SplitWords(string words)
        {
            return string.IsNullOrEmpty(words) ? new List<string>()
                : words.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        #endregion

        #region 验证

        private const int MaxTitleBytes = 32;
        private const int MaxKeywordBytes = 40;
        private const int MaxNegativewordBytes = 40;
        private const int MaxUrlLength = 1024;
        private const decimal MinPrice = 0.3M;
        private const decimal MaxPrice = 999.99M;
        private const decimal MinBudget = 30M;
        private const decimal MaxBudget = 10000000M;

        /// <summary>
        /// Checks a plan before it is saved and writes the outcome on it (IsError, Errors as
        /// "message;" items). A new plan must start today or later; an existing one only when its
        /// start date was changed.
        /// </summary>
        public static void ValidatePlan(AdPlan plan, bool isNew)
        {
            var errors = new List<string>();
            ValidateTitle(plan.Title, "推广计划名称", errors);
            if (plan.ExpAmt != null && plan.ExpAmt != 0)
            {
                if (plan.ExpAmt < MinBudget)
                {
                    errors.Add("预算不能少于30");
                }
                else if (plan.ExpAmt > MaxBudget)
                {
                    errors.Add("预算不能超过10000000");
                }
            }
            if (plan.StartDate != null && (isNew || plan.StartDate != plan.StartDateBackup) && plan.StartDate.Value.Date < DateTime.Today)
            {
                errors.Add("开始时间不能小于当天");
            }
            if (plan.StartDate != null && plan.EndDate != null && plan.EndDate.Value.Date < plan.StartDate.Value.Date)
            {
                errors.Add("结束时间不能小于开始时间");
            }
            ValidateNegativewords(plan.Negativewords, plan.ExactNegativewords, errors);
            SetResult(errors, e => plan.Errors = e, b => plan.IsError = b);
        }

        /// <summary>
        /// Checks a group before it is saved; a new group needs a price, and a price must not
        /// exceed its plan's daily budget when one is set.
        /// </summary>
        public static void ValidateGroup(AdGroup group, decimal? planExpAmt, bool isNew)
        {
            var errors = new List<string>();
            ValidateTitle(group.Title, "推广组名称", errors);
            if (group.Price == null)
            {
                if (isNew)
                {
                    errors.Add("出价不能为空");
                }
            }
            else
            {
                ValidatePrice(group.Price.Value, planExpAmt, "组出价须低于计划预算", errors);
            }
            ValidateNegativewords(group.Negativewords, group.ExactNegativewords, errors);
            SetResult(errors, e => group.Errors = e, b => group.IsError = b);
        }

        /// <summary>
        /// Checks a keyword before it is saved. Its price must lie in 0.30~999.99 and not exceed the
        /// plan's daily budget, save 0, which stands for the group's price; a keyword of a
        /// mobile-only plan is reached through its mobile link, so its computer link is not checked
        /// there. A new keyword must have a link.
        /// </summary>
        public static void ValidateKeywords(AdSearchKeywords keywords, decimal? planExpAmt, int? planDevice, bool isNew = false)
        {
            var errors = new List<string>();
            if (string.IsNullOrWhiteSpace(keywords.Keyword))
            {
                errors.Add("关键词不能为空");
            }
            else if (CommonHelper.GetUnicodeLength(keywords.Keyword) > MaxKeywordBytes)
            {
                errors.Add("关键词最长为20个汉字或40个英文");
            }
            if (keywords.Price != null && keywords.Price != 0)
            {
                ValidatePrice(keywords.Price.Value, planExpAmt, "关键词出价须低于计划预算", errors);
            }
            var isMobileOnly = planDevice == (int)ReleaseDeviceType.Mobile;
            var url = isMobileOnly ? keywords.MUrl : keywords.Url;
            if (isNew && string.IsNullOrWhiteSpace(url))
            {
                errors.Add(isMobileOnly ? "移动链接网址不能为空" : "链接网址不能为空");
            }
            if (!isMobileOnly && keywords.Url != null && keywords.Url.Length > MaxUrlLength)
            {
                errors.Add("链接网址过长");
            }
            if (keywords.MUrl != null && keywords.MUrl.Length > MaxUrlLength)
            {
                errors.Add("移动链接网址过长");
            }
            SetResult(errors, e => keywords.Errors = e, b => keywords.IsError = b);
        }

        private static void ValidateTitle(string title, string name, List<string> errors)
        {
            if (string.IsNullOrWhiteSpace(title))
            {
                errors.Add($"{name}不能为空");
            }
            else if (CommonHelper.GetUnicodeLength(title) > MaxTitleBytes)
            {
                errors.Add($"{name}最多可输入16个汉字或32字母");
            }
        }

        private static void ValidatePrice(decimal price, decimal? planExpAmt, string overBudgetMessage, List<string> errors)
        {
            if (price < MinPrice)
            {
                errors.Add("出价不能低于最低价0.3元");
            }
            else if (price > MaxPrice)
            {
                errors.Add("出价须小于1000元");
            }
            else if (planExpAmt != null && planExpAmt > 0 && price > planExpAmt)
            {
                errors.Add(overBudgetMessage);
            }
        }

        private static void ValidateNegativewords(string negativewords, string exactNegativewords, List<string> errors)
        {
            var phrase = SplitWords(negativewords);
            var exact = SplitWords(exactNegativewords);
            if (phrase.Concat(exact).Any(w => CommonHelper.GetUnicodeLength(w) > MaxNegativewordBytes))
            {
                errors.Add("否定/精确否定关键词过长（超过40字符）");
            }
            if (phrase.Count > 200)
            {
                errors.Add("否定关键词最多填写200个");
            }
            if (exact.Count > 400)
            {
                errors.Add("精确否定关键词最多填写400个");
            }
            if (phrase.Distinct().Count() != phrase.Count || exact.Distinct().Count() != exact.Count)
            {
                errors.Add("否定关键词不能重复");
            }
            if (phrase.Intersect(exact).Any())
            {
                errors.Add("否定关键词不能和精确否定关键词重复");
            }
        }

        private static void SetResult(List<string> errors, Action<string> setErrors, Action<bool> setIsError)
        {
            setErrors(string.Concat(errors.Select(e => e + ";")));
            setIsError(errors.Count > 0);
        }

        #endregion
    }
}

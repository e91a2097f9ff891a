/*
 * Builds a partial-update JSON payload for an ad plan from an AdPlan entity. Each field is
 * compared with its Backup copy, and only changed values are set. Fields left null are dropped
 * from the serialized output by NullValueHandling.Ignore. Some settings travel in pairs, so a
 * change to either member resends both. planId, userId, type and ad_ext_type are set on every
 * call.
 */
using AutoMapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace EvroVo.Domain.Models.Dto
{
    public class AdPlanDto : IDto
    {
        public long planId { get; set; }

        public long userId { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string title { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? exp_amt { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string region { get; set; }

        [JsonProperty(PropertyName = "ad_plan_area_ratio", NullValueHandling = NullValueHandling.Ignore)]
        public string AdPlanAreaRatio { get; set; }

        [JsonProperty(PropertyName = "plan_service_ratio", NullValueHandling = NullValueHandling.Ignore)]
        public string PlanServiceRatio { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string schedule { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string start_date { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string end_date { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? type { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ad_ext_type { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? device { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? is_search_location { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string negativewords { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? status { get; set; }

        [JsonProperty(PropertyName = "mobilehq_switch", NullValueHandling = NullValueHandling.Ignore)]
        public int? mobileHighQualitySwitch { get; set; }

        [JsonProperty(PropertyName = "mobilehq_premium", NullValueHandling = NullValueHandling.Ignore)]
        public decimal? mobileHighQualityPremium { get; set; }

        [JsonProperty(PropertyName = "has_service_ratio", NullValueHandling = NullValueHandling.Ignore)]
        public int? hasServiceRatio { get; set; }

        /// <summary>
        /// Relies on the Backup fields holding the previously sent values. When every field equals
        /// its Backup, the payload carries only planId, userId, type 2 and an ad_ext_type of "{}".
        /// </summary>
        public static AdPlanDto FromEntityForUpdate(AdPlan entity)
        {
            AdPlanDto dto = new AdPlanDto();
            dto.planId = entity.AdPlanID;
            dto.userId = entity.AdUserID;
            // type is fixed at 2 here, whatever the entity holds.
            dto.type = 2;
            if (entity.Title != entity.TitleBackup)
            {
                dto.title = entity.Title;
            }
            if (entity.ExpAmt != entity.ExpAmtBackup)
            {
                dto.exp_amt = entity.ExpAmt;
            }
            // Region and its area ratio are sent together when either changes, so editing only
            // Region still resends AdPlanAreaRatio.
            if (entity.AdPlanAreaRatio != entity.AdPlanAreaRatioBackup
                || entity.Region != entity.RegionBackup)
            {
                dto.AdPlanAreaRatio = entity.AdPlanAreaRatio;
                dto.region = entity.Region;
            }
            // Schedule and service ratio also go as a pair, and hasServiceRatio is set to 1
            // whenever they are sent. Otherwise hasServiceRatio stays null and is omitted.
            if (entity.PlanServiceRatio != entity.PlanServiceRatioBackup
                || entity.Schedule != entity.ScheduleBackup)
            {
                dto.PlanServiceRatio = entity.PlanServiceRatio;
                dto.schedule = entity.Schedule;
                dto.hasServiceRatio = 1;
            }
            // Dates are compared by day only, so a different time of day is not a change. A start
            // date changed to null compares unequal, but it formats to null and is omitted.
            if (entity.StartDate?.Date != entity.StartDateBackup?.Date)
            {
                dto.start_date = entity.StartDate?.ToString("yyyy-MM-dd");
            }
            // Unlike the start date, a cleared end date becomes an empty string rather than null,
            // so it is serialized and sent as "".
            if (entity.EndDate?.Date != entity.EndDateBackup?.Date)
            {
                dto.end_date = entity.EndDate?.ToString("yyyy-MM-dd") ?? "";
            }
            if (entity.Device != entity.DeviceBackup)
            {
                dto.device = entity.Device;
            }
            if (entity.IsSearchLocation != entity.IsSearchLocationBackup)
            {
                dto.is_search_location = entity.IsSearchLocation;
            }
            if (entity.Negativewords != entity.NegativewordsBackup
                || entity.ExactNegativewords != entity.ExactNegativewordsBackup)
            {
                dto.negativewords = AdModel.ConvertToNegativewords(entity.Negativewords, entity.ExactNegativewords);
            }
            if (entity.Status != entity.StatusBackup)
            {
                dto.status = entity.Status;
            }
            if (entity.MobileHighQualitySwitch != entity.MobileHighQualitySwitchBackup)
            {
                dto.mobileHighQualitySwitch = entity.MobileHighQualitySwitch;
            }
            if (entity.MobileHighQualityPremium != entity.MobileHighQualityPremiumBackup)
            {
                dto.mobileHighQualityPremium = entity.MobileHighQualityPremium;
            }
            JObject obj = new JObject();
            // The mobile extension is added only when Device holds 0 and MPercent differs from its
            // backup. For example, Device 0 with MPercent 80 against backup 50 yields a "mobile"
            // object whose percent holds 80 and whose type is 3.
            if (entity.Device.HasValue && entity.Device == 0 && entity.MPercent != entity.MPercentBackup)
            {
                JObject extObj = new JObject();
                extObj.Add("percent", entity.MPercent);
                extObj.Add("type", 3);
                obj.Add("mobile", extObj);
            }
            // The object is serialized even when empty, so ad_ext_type is always present and reads
            // "{}" when no extension applies.
            dto.ad_ext_type = JsonConvert.SerializeObject(obj);
            return dto;
        }
    }
}

/*
 * Builds the JSON payload for creating or updating an ad group from an AdGroup entity. Nullable
 * fields carry NullValueHandling.Ignore, so any left null are omitted from the serialized request.
 * FromEntity fills every field for a create. FromEntityForUpdate sets only fields that differ from
 * their Backup copies, which gives a partial update keyed by planId and groupId.
 */
using Newtonsoft.Json;
using NewLife;
using Newtonsoft.Json.Serialization;

namespace EvroVo.Domain.Models.Dto
{
    public class AdGroupDto : IDto
    {
        public long planId { get; set; }

        public long groupId { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string title { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? price { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string negativeWords { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? status { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string industry_tags { get; set; }

        /// <summary>
        /// Create payload: groupId stays 0, and industry_tags is left out when the converted tag
        /// text is null or empty.
        /// </summary>
        public static AdGroupDto FromEntity(AdGroup entity)
        {
            AdGroupDto dto = new AdGroupDto();
            dto.planId = entity.AdPlanID;
            dto.title = entity.Title;
            dto.price = entity.Price;

            dto.negativeWords = AdModel.ConvertToNegativewords(entity.Negativewords, entity.ExactNegativewords);

            dto.status = entity.Status;
            string tags = AdModel.ConvertToIndustryTags(entity.IndustryTags);
            if (!string.IsNullOrEmpty(tags))
            {
                dto.industry_tags = tags;
            }
            return dto;
        }

        /// <summary>
        /// Update payload: each field is compared with its Backup value, so an unchanged title,
        /// price or status is not sent. planId and groupId are not nullable and are always
        /// serialized.
        /// </summary>
        public static AdGroupDto FromEntityForUpdate(AdGroup entity)
        {
            AdGroupDto dto = new AdGroupDto();
            dto.planId = entity.AdPlanID;
            dto.groupId = entity.AdGroupID;
            if (entity.Title != entity.TitleBackup)
            {
                dto.title = entity.Title;
            }
            if (entity.Price != entity.PriceBackup)
            {
                dto.price = entity.Price;
            }
            // Both word lists are merged into one field, so a change to either list resends the
            // whole combined negative-words string.
            if (entity.Negativewords != entity.NegativewordsBackup
                || entity.ExactNegativewords != entity.ExactNegativewordsBackup)
            {
                dto.negativeWords = AdModel.ConvertToNegativewords(entity.Negativewords, entity.ExactNegativewords);
            }
            if (entity.Status != entity.StatusBackup)
            {
                dto.status = entity.Status;
            }
            // Tags are converted before the change test, but a changed tag set that converts to
            // empty text is not sent, so this payload never clears the tags.
            var tags = AdModel.ConvertToIndustryTags(entity.IndustryTags);
            if (entity.IndustryTags != entity.IndustryTagsBackup
                && !string.IsNullOrEmpty(tags))
            {
                dto.industry_tags = tags;
            }
            return dto;
        }
    }
}

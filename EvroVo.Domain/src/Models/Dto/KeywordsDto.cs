/*
 * Builds keyword JSON payloads from AdSearchKeywords entities. FromEntity and FromEntitys produce
 * full sends, and FromEntityForUpdate produces partial updates. Nullable fields are dropped when
 * null, so an update carries only changed values plus id and groupId. ConvertToMatchType maps the
 * match-type enum to the text codes placed in matchType.
 */
using System.Collections.Generic;
using AutoMapper;
using Newtonsoft.Json;

namespace EvroVo.Domain.Models.Dto
{
    public class KeywordsDto : IDto
    {
        public long id { get; set; }

        public long groupId { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string word { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? price { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string matchType { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string url { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string mUrl { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string deeplink_url { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string status { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? seq { get; set; }

        /// <summary>
        /// Returns null for a null input or for any value outside the six listed cases, and a null
        /// result leaves matchType out of the payload.
        /// </summary>
        public static string ConvertToMatchType(MatchType? matchType)
        {
            if (matchType != null)
            {
                switch (matchType)
                {
                    case MatchType.Phrase: return "phrase";
                    case MatchType.ExactContains: return "phrase_accurate";
                    case MatchType.SynonymContains: return "phrase_synonym";
                    case MatchType.Exact: return "exact";
                    case MatchType.Wide: return "broad";
                    case MatchType.AI: return "phrase_intelligence";
                }
            }
            return null;
        }

        /// <summary>
        /// seq records each entry's zero-based position, so the third keyword gets seq 2 and the
        /// list order carries into the payload. A null list throws on the Count access.
        /// </summary>
        public static List<KeywordsDto> FromEntitys(List<AdSearchKeywords> list)
        {
            var newEntitys = new List<KeywordsDto>();
            for (int i = 0; i < list.Count; i++)
            {
                var entity = list[i];
                var newEntity = FromEntity(entity);
                newEntity.seq = i;
                newEntitys.Add(newEntity);
            }
            return newEntitys;
        }

        /// <summary>
        /// Full payload: status is the raw number as text, so 1 becomes "1", whereas the update
        /// path sends words. seq stays null unless FromEntitys sets it.
        /// </summary>
        public static KeywordsDto FromEntity(AdSearchKeywords entity)
        {
            KeywordsDto dto = new KeywordsDto
            {
                id = entity.AdSearchKeywordsID,
                groupId = entity.AdGroupID,
                word = entity.Keyword,
                price = entity.Price,
                matchType = ConvertToMatchType((MatchType?)entity.MatchType),
                url = entity.Url,
                mUrl = entity.MUrl,
                deeplink_url = entity.DeepLinkUrl,
                status = entity.Status?.ToString()
            };
            return dto;
        }

        /// <summary>
        /// Each field is set only when it differs from its Backup value, while id and groupId are
        /// always present.
        /// </summary>
        public static KeywordsDto FromEntityForUpdate(AdSearchKeywords entity)
        {
            KeywordsDto dto = new KeywordsDto();
            dto.id = entity.AdSearchKeywordsID;
            dto.groupId = entity.AdGroupID;
            if (entity.Keyword != entity.KeywordBackup)
            {
                dto.word = entity.Keyword;
            }
            if (entity.Price != entity.PriceBackup)
            {
                dto.price = entity.Price;
            }
            if (entity.MatchType!= entity.MatchTypeBackup)
            {
                dto.matchType = ConvertToMatchType((MatchType?)entity.MatchType);
            }
            if (entity.Url != entity.UrlBackup)
            {
                dto.url = entity.Url;
            }
            if (entity.MUrl != entity.MUrlBackup)
            {
                dto.mUrl = entity.MUrl;
            }
            if (entity.DeepLinkUrl != entity.DeepLinkUrlBackup)
            {
                dto.deeplink_url = entity.DeepLinkUrl;
            }
            // A changed status maps 1 to "enable" and 0 to "pause". A change to null or to any
            // other number leaves status null, so no status is sent.
            if (entity.Status != entity.StatusBackup)
            {
                if (entity.Status != null)
                {
                    if (entity.Status == 1)
                    {
                        dto.status = "enable";
                    }
                    else if (entity.Status == 0)
                    {
                        dto.status = "pause";
                    }
                }
            }
            return dto;
        }
    }
}

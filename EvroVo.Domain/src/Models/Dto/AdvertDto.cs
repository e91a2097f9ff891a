/*
 * Builds the advert request payload from AdAdvert entities in two ways. FromEntity copies every
 * field for creation, while FromEntityForUpdate fills only the fields whose value differs from the
 * entity's Backup copy. Most properties are marked NullValueHandling.Ignore, so fields left null
 * are dropped from the serialized JSON. An update payload therefore carries advertId, ad_group_id
 * and just the changed fields. The two description parts are joined with "^^", and
 * AdvertUpdateResultDto receives the outcome of an update.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EvroVo.Domain.Models.Dto
{
    public class AdvertDto : IDto
    {
        /// <summary>
        /// （广告ID）
        /// </summary>
        public long advertId { get; set; }

        /// <summary>
        /// 所属推广组ID
        /// </summary>
        public long ad_group_id { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string caption { get; set; }

        /// <summary>
        /// 广告描述
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string description { get; set; }

        /// <summary>
        /// 推广URL
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string display_url { get; set; }

        /// <summary>
        /// 推广URL对应的网页地址
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string target_url { get; set; }

        /// <summary>
        /// 移动推广URL
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string m_display_url { get; set; }

        /// <summary>
        /// 推广URL对应的移动网页地址
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string m_target_url { get; set; }

        /// <summary>
        /// 转化必备参数
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string deeplink_url { get; set; }

        /// <summary>
        /// 状态 (有效:1，暂停:0)
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? status { get; set; }

        /// <summary>
        /// 广告属性 (用户创建:0， 360默认:1，16周年:2)
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? attribute { get; set; }

        /// <summary>
        /// 排序 (用于创意优选)
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? seq { get; set; }

        /// <summary>
        /// Keeps list order and stamps each DTO's seq with its index: the first advert gets seq 0,
        /// the next 1, and so on. The list must not be null.
        /// </summary>
        public static List<AdvertDto> FromEntitys(List<AdAdvert> list)
        {
            List<AdvertDto> dtolist = new List<AdvertDto>();
            for (int i = 0; i < list.Count; i++)
            {
                var dto = FromEntity(list[i]);
                dto.seq = i;

                dtolist.Add(dto);
            }
            return dtolist;
        }

        public static AdvertDto FromEntity(AdAdvert entity)
        {
            var dto = new AdvertDto();

            dto.advertId = entity.AdAdvertID;
            dto.ad_group_id = entity.AdGroupID;
            dto.caption = entity.Caption;
            // description stays null, and is omitted from the JSON, when Description1 is null or
            // empty, even if Description2 has text. Example: "Fast" and "Cheap" give
            // "Fast^^Cheap", while "Fast" and " " give "Fast".
            if (!string.IsNullOrEmpty(entity.Description1))
            {
                if (!string.IsNullOrWhiteSpace(entity.Description2))
                {
                    dto.description = string.Format("{0}^^{1}", entity.Description1, entity.Description2);
                }
                else
                {
                    dto.description = entity.Description1;
                }
            }

            dto.display_url = entity.DisplayUrl;
            dto.target_url = entity.TargetUrl;
            dto.m_display_url = entity.MDisplayUrl;
            dto.m_target_url = entity.MTargetUrl;
            dto.deeplink_url = entity.DeepLinkUrl;
            dto.status = entity.Status;
            dto.attribute = entity.Attribute;

            return dto;
        }

        /// <summary>
        /// advertId and ad_group_id are always written, because they are plain longs with no
        /// null-ignore setting. A change in either description part resends the whole combined
        /// description, built the same way as in FromEntity.
        /// </summary>
        public static AdvertDto FromEntityForUpdate(AdAdvert entity)
        {
            var dto = new AdvertDto();

            dto.advertId = entity.AdAdvertID;
            dto.ad_group_id = entity.AdGroupID;

            if (entity.Caption != entity.CaptionBackup)
            {
                dto.caption = entity.Caption;
            }
            if (entity.Description1 != entity.Description1Backup || entity.Description2 != entity.Description2Backup)
            {
                if (!string.IsNullOrWhiteSpace(entity.Description2))
                {
                    dto.description = string.Format("{0}^^{1}", entity.Description1, entity.Description2);
                }
                else
                {
                    dto.description = entity.Description1;
                }
            }

            // Each URL is compared with its Backup by string equality, so a change from null to ""
            // counts as a change. The empty string is then sent, because only null values are
            // ignored.
            if (entity.DisplayUrl != entity.DisplayUrlBackup)
            {
                dto.display_url = entity.DisplayUrl;
            }
            if (entity.TargetUrl != entity.TargetUrlBackup)
            {
                dto.target_url = entity.TargetUrl;
            }
            if (entity.MDisplayUrl != entity.MDisplayUrlBackup)
            {
                dto.m_display_url = entity.MDisplayUrl;
            }
            if (entity.MTargetUrl != entity.MTargetUrlBackup)
            {
                dto.m_target_url = entity.MTargetUrl;
            }
            if (entity.DeepLinkUrl != entity.DeepLinkUrlBackup)
            {
                dto.deeplink_url = entity.DeepLinkUrl;
            }
            if (entity.Status != entity.StatusBackup)
            {
                dto.status = entity.Status;
            }
            if (entity.Attribute != entity.AttributeBackup)
            {
                dto.attribute = entity.Attribute;
            }
            return dto;
        }
    }


    /// <summary>
    /// Carries the outcome of an advert update: the IDs that failed, the count of changed records
    /// and the per-item failures. No conversion runs here.
    /// </summary>
    public class AdvertUpdateResultDto : IDto
    {
        /// <summary>
        /// 修改失败的创意ID
        /// </summary>
        public List<long> FailAdvertIds { get; set; }

        /// <summary>
        /// 修改成功的记录数
        /// </summary>
        public int AffectedRecords { get; set; }

        /// <summary>
        /// 失败的创意Id列表
        /// </summary>
        public List<AdvertFailure> Failures { get; set; }
    }
}

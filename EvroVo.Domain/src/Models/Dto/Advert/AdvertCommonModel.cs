/*
 * Plain data holder that pairs each advert field with a boolean Has flag: caption, two
 * descriptions, desktop and mobile target and display URLs, deep link, state, display statuses and
 * attribute. An IsCancelled flag sits alongside them. There is no logic, so the code that fills it
 * decides what each flag means.
 */
using System;

namespace EvroVo.Domain.Models.Dto.Advert
{
    public class AdvertCommonModel
    {
        public bool IsCancelled { get; set; }

        public string Caption { get; set; }

        public bool HasCommonCaption { get; set; }

        public string Description1 { get; set; }

        public bool HasCommonDescription1 { get; set; }

        public string Description2 { get; set; }

        public bool HasCommonDescription2 { get; set; }

        public string TargetUrl { get; set; }

        public bool HasCommonTargetUrl { get; set; }

        public string DisplayUrl { get; set; }

        public bool HasCommonDisplayUrl { get; set; }

        public string MTargetUrl { get; set; }

        public bool HasCommonMTargetUrl { get; set; }

        public string MDisplayUrl { get; set; }

        public bool HasCommonMDisplayUrl { get; set; }

        public string DeepLinkUrl { get; set; }

        public bool HasCommonDeepLinkUrl { get; set; }

        /// <summary>
        /// The enum-valued fields are nullable, so null can mark the absence of a value
        /// independently of the matching Has flag.
        /// </summary>
        public EnableState? Status { get; set; }

        public bool HasCommonState { get; set; }

        public IdeaDisplayStatus? DisplayStatus { get; set; }

        public bool HasCommonDisplayStatus { get; set; }

        public IdeaMobileDisplayStatus? MDisplayStatus { get; set; }

        public bool HasCommonMDisplayStatus { get; set; }

        public IdeaPreferenceType? Attribute { get; set; }

        public bool HasCommonAttribute { get; set; }
    }
}

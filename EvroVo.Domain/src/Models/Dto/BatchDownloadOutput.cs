/*
 * Bundles the three result lists of a batch download (plans, groups and keywords) with no logic;
 * each list is null until assigned.
 */
using EvroVo.Domain.Models.Dto;
using System.Collections.Generic;

namespace EvroVo.Domain.Models.Dto
{
    public class BatchDownloadOutput : IDto
    {
        public List<AdPlanOutput> campaignList
        {
            get;
            set;
        }
        public List<AdGroupOutput> groupList
        {
            get;
            set;
        }
        public List<KeywordsOutput> keywordList
        {
            get;
            set;
        }
    }
}

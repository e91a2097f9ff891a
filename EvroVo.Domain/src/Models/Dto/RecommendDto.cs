/*
 * Keyword recommendation row with click, view and cost totals, plus keyword, plan and group IDs
 * and names. Each MapTo attribute pairs a member with a counterpart of a different name, for
 * example costs with TotalCost and ad_plan_name with AdPlanTitle.
 */
using AutoMapper.Configuration.Conventions;

namespace EvroVo.Domain.Models.Dto
{
    public class RecommendDto : IDto
    {
        [MapTo("Clicks")]
        public int? clicks { get; set; }

        [MapTo("Views")]
        public int? views { get; set; }

        [MapTo("TotalCost")]
        public decimal? costs { get; set; }

        [MapTo("AdSearchKeywordsID")]
        public long ad_keyword_id { get; set; }

        [MapTo("Keyword")]
        public string keyword { get; set; }

        [MapTo("AdPlanID")]
        public long ad_plan_id { get; set; }
        
        [MapTo("AdPlanTitle")]
        public string ad_plan_name { get; set; }
        
        [MapTo("AdGroupID")]
        public long ad_group_id { get; set; }
        
        [MapTo("AdGroupTitle")]
        public string ad_group_name { get; set; }
    }
}

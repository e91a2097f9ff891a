/*
 * Carries an ad group in snake_case fields and turns it into an AdGroup entity. ToEntity writes
 * title, negative words, exact negative words, price and status into both the live field and its
 * Backup twin, so the two start out equal.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvroVo.Domain.Models.Dto
{
    public class AdGroupOutput:IDto
    {
        public long ad_plan_id { get; set; }
        public long id { get; set; }
        public long ad_user_id { get; set; }
        public string title { get; set; }

        public decimal? price { get; set; }      
        public string negativeWords { get; set; }
        public string exact_negativewords { get; set; }
        public int? status { get; set; }

        public int? sys_status { get; set; }
        public string create_time { get; set; }
        public string update_time { get; set; }

        public List<AdPictureModel> picture { get; set; }
      

        public AdGroup ToEntity()
        {
            // LocalStatus always starts at 0 and sys_status becomes DisplayStatus; create_time,
            // update_time and picture are not carried into the entity.
            var entity = new AdGroup
            {
                AdGroupID = id,
                AdPlanID = ad_plan_id,
                AdUserID= ad_user_id,
                Title = title,
                TitleBackup = title,
                Negativewords= negativeWords,
                NegativewordsBackup= negativeWords,
                ExactNegativewords = exact_negativewords,
                ExactNegativewordsBackup  = exact_negativewords,
                Price  = price,
                PriceBackup= price,
                Status  = status,
                StatusBackup= status,
                LocalStatus = 0,
                DisplayStatus= sys_status
            };


            return entity;
        }
    }
}

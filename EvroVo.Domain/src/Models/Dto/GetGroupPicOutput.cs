/*
 * Adds ad_group_id and ad_user_id to a picture model; ToPictrueEntity builds the base Picture,
 * then sets its AdUserID.
 */
using Newtonsoft.Json;

namespace EvroVo.Domain.Models.Dto
{
    public class GetGroupPicOutput : AdPictureModel
    {
        [JsonProperty("ad_group_id")]
        public long AdGroupID { get; set; }

        [JsonProperty("ad_user_id")]
        public long AdUserID { get; set; }

        public override Picture ToPictrueEntity()
        {
            var pic = base.ToPictrueEntity();
            pic.AdUserID = AdUserID;
            return pic;
        }
    }
 
}

// Stand-in for the ad platform's reference data that EvroVo's account refresh reads besides the
// regions and industries: the account's keyword tags (tag/list); and the country above the regions.
using Newtonsoft.Json.Linq;

namespace EvroVo.StandIn.Server
{
    public partial class AdApiStandIn
    {
        /// <summary>Keyword tags every account holds: id, title, is_important.</summary>
        public JArray KeywordTags { get; } = new JArray(
            new JObject { { "id", 1 }, { "title", "品牌词" }, { "is_important", 1 } },
            new JObject { { "id", 2 }, { "title", "产品词" }, { "is_important", 0 } });

        private void MapReferenceData(StandInServer server)
        {
            // The client's region tree hangs the provinces (parent 0) under the country, level 0.
            Regions.Insert(0, new JObject { { "areacode", 0 }, { "areaname", "全国" }, { "arealevel", 0 }, { "parentareacode", 0 } });
            Map(server, "tag/list", false, c =>
            {
                Required(c);
                return KeywordTags;
            });
        }
    }
}

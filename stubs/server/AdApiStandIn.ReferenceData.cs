// Stand-in for the ad platform's reference data that EvroVo's account refresh reads besides the
// regions and industries: the account's keyword tags (tag/list); and the country above the regions.
// And the industry tags of the account's industry, that a group's 业务点 are chosen from
// (tag/industryByUser).
using Newtonsoft.Json.Linq;

namespace EvroVo.StandIn.Server
{
    public partial class AdApiStandIn
    {
        /// <summary>Keyword tags every account holds: id, title, is_important.</summary>
        public JArray KeywordTags { get; } = new JArray(
            new JObject { { "id", 1 }, { "title", "品牌词" }, { "is_important", 1 } },
            new JObject { { "id", 2 }, { "title", "产品词" }, { "is_important", 0 } });

        /// <summary>
        /// The industry tags of each industry, by its id: a tree of value, label and children,
        /// rooted at the industry, three levels deep under it.
        /// </summary>
        public JObject IndustryTags { get; } = new JObject
        {
            { "1", IndustryTag(1, "生活服务",
                IndustryTag(101, "鲜花绿植",
                    IndustryTag(10101, "鲜花速递", IndustryTag(1010101, "同城送花"), IndustryTag(1010102, "节日花礼")),
                    IndustryTag(10102, "绿植租摆", IndustryTag(1010201, "办公绿植"))),
                IndustryTag(102, "婚庆服务",
                    IndustryTag(10201, "婚礼策划", IndustryTag(1020101, "婚礼花艺")))) }
        };

        private static JObject IndustryTag(int value, string label, params JObject[] children)
        {
            return new JObject { { "value", value }, { "label", label }, { "children", new JArray(children) } };
        }

        private void MapReferenceData(StandInServer server)
        {
            // The client's region tree hangs the provinces (parent 0) under the country, level 0.
            Regions.Insert(0, new JObject { { "areacode", 0 }, { "areaname", "全国" }, { "arealevel", 0 }, { "parentareacode", 0 } });
            Map(server, "tag/list", false, c =>
            {
                Required(c);
                return KeywordTags;
            });
            Map(server, "tag/industryByUser", false, c => IndustryTags[Required(c).Industry.ToString()]);
        }
    }
}

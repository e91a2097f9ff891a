// Stand-in for the ad platform's reference data that EvroVo's account refresh reads: the creative
// industries (creative/industry) and the account's keyword tags (tag/list).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace EvroVo.StandIn.Server
{
    public partial class AdApiStandIn
    {
        /// <summary>Creative industries: id, fid (0 for a top level), level, name, name_path.</summary>
        public JArray Industries { get; } = new JArray(new[]
        {
            new object[] { 10, 0, 1, "教育培训", new[] { "教育培训" } },
            new object[] { 1001, 10, 2, "职业培训", new[] { "教育培训", "职业培训" } },
            new object[] { 1002, 10, 2, "语言培训", new[] { "教育培训", "语言培训" } },
            new object[] { 2001, 20, 2, "家电", new[] { "电子电器", "家电" } }
        }.Select(r => new JObject { { "id", (int)r[0] }, { "fid", (int)r[1] }, { "level", (int)r[2] }, { "name", (string)r[3] }, { "name_path", new JArray((string[])r[4]) } }));

        /// <summary>Keyword tags every account holds: id, title, is_important.</summary>
        public JArray KeywordTags { get; } = new JArray(
            new JObject { { "id", 1 }, { "title", "品牌词" }, { "is_important", 1 } },
            new JObject { { "id", 2 }, { "title", "产品词" }, { "is_important", 0 } });

        private void MapReferenceData(StandInServer server)
        {
            Map(server, "creative/industry", false, c => Industries);
            Map(server, "tag/list", false, c =>
            {
                Required(c);
                return KeywordTags;
            });
        }
    }
}

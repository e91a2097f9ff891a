// Stand-in for the ad platform's keyword ranking service that EvroVo's ranking page calls, over the
// material each account holds (MaterialStandIn's MaterialStore): the keywords the account watches with
// their rankings in a region (ranking/list), watching more or fewer (ranking/add, ranking/delete) and
// the plans, groups and keywords of given ids (ranking/batchDownload), in the fields these answers give.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace EvroVo.StandIn.Server
{
    public partial class AdApiStandIn
    {
        /// <summary>The numbers batchDownload gives for the match types the material calls take (the client's MatchType).</summary>
        private static readonly Dictionary<string, int> MatchTypes = new Dictionary<string, int>
        {
            { "phrase", 0 }, { "exact", 1 }, { "broad", 2 }, { "phrase_intelligence", 40 }, { "phrase_accurate", 50 }, { "phrase_synonym", 60 }
        };

        private void MapRanking(StandInServer server)
        {
            Map(server, "ranking/list", false, RankingList);
            Map(server, "ranking/add", false, c => Watch(c, true));
            Map(server, "ranking/delete", false, c => Watch(c, false));
            Map(server, "ranking/batchDownload", false, BatchDownload);
        }

        private MaterialStore Material(AdAccount a)
        {
            return _server.Material.For(a.Id);
        }

        /// <summary>The system status of an item: 1 (valid) when enabled, 2 when paused, as the download gives it.</summary>
        private static int SysStatus(JObject item)
        {
            return MaterialStandIn.StatusOf(item) == 1 ? 1 : 2;
        }

        private static JToken MobilePercent(JObject plan)
        {
            return JObject.Parse((string)plan["ad_ext_type"] ?? "{}").SelectToken("mobile.percent");
        }

        /// <summary>
        /// The watched keywords the account still holds, with their group and plan, their rankings in
        /// the region (the same region always gives the same places) and yesterday's clicks and cost.
        /// </summary>
        private object RankingList(ApiCall call)
        {
            var a = Required(call);
            var store = Material(a);
            var areaId = int.TryParse(call["area_id"], out var area) ? area : 0;
            var yesterday = DateTime.Today.AddDays(-1);
            var list = new JArray();
            foreach (var kid in store.Watched.Where(store.Keywords.ContainsKey))
            {
                var k = store.Keywords[kid];
                var g = store.Groups[(long)k["groupId"]];
                var p = store.Plans[(long)g["planId"]];
                var stats = Stats("ad_keyword_id:" + a.Id + ":" + kid, new[] { yesterday }, new[] { 3, 4 });
                list.Add(new JObject
                {
                    { "id", kid }, { "ad_user_id", a.Id }, { "kid", kid }, { "keyword", k["word"] }, { "kw_price", k["price"] },
                    { "kw_status", SysStatus(k) }, { "sys_status", SysStatus(k) }, { "gid", g["id"] }, { "gname", g["title"] },
                    { "group_price", g["price"] }, { "pid", p["id"] }, { "pname", p["title"] }, { "mobile_percent", MobilePercent(p) },
                    { "area_id", areaId }, { "left_ranking", 1 + (kid + areaId) % 8 }, { "mobile_ranking", 1 + (kid * 3 + areaId) % 8 },
                    { "yesterday_clicks", stats.Item2 }, { "yesterday_costs", stats.Item3 }, { "status", MaterialStandIn.StatusOf(k) },
                    { "create_time", "2020-01-01 00:00:00" }
                });
            }
            return list;
        }

        /// <summary>Watches (or stops watching) the keywords kids names; each must be the account's.</summary>
        private object Watch(ApiCall call, bool add)
        {
            var store = Material(Required(call));
            var kids = JArray.Parse(call["kids"] ?? "[]").Select(t => (long)t).ToList();
            if (kids.Any(kid => !store.Keywords.ContainsKey(kid)))
            {
                throw new ApiException(MaterialStandIn.KeywordNotExist, "keyword not exist");
            }
            foreach (var kid in kids)
            {
                store.Watched.Remove(kid);
                if (add)
                {
                    store.Watched.Add(kid);
                }
            }
            return null;
        }

        /// <summary>The account's plans, groups and keywords of the ids sent.</summary>
        private object BatchDownload(ApiCall call)
        {
            var a = Required(call);
            var store = Material(a);
            Func<string, HashSet<long>> ids = key => new HashSet<long>(JArray.Parse(call[key] ?? "[]").Select(t => (long)t));
            var planIds = ids("plan_ids");
            var groupIds = ids("group_ids");
            var keywordIds = ids("keyword_ids");
            return new JObject
            {
                { "campaignList", new JArray(store.Plans.Values.Where(p => planIds.Contains((long)p["id"])).Select(p => PlanOutput(a, p))) },
                { "groupList", new JArray(store.Groups.Values.Where(g => groupIds.Contains((long)g["id"])).Select(g => GroupOutput(a, g))) },
                { "keywordList", new JArray(store.Keywords.Values.Where(k => keywordIds.Contains((long)k["id"])).Select(k => KeywordOutput(a, k))) }
            };
        }

        /// <summary>A plan as batchDownload gives it: dates in Unix seconds, negative words as ';'-separated lists.</summary>
        private static JObject PlanOutput(AdAccount a, JObject plan)
        {
            var words = new Dictionary<string, string>();
            MaterialStandIn.Negativewords((string)plan["negativewords"], words, "negativewords", "exact_negativewords");
            Func<string, JToken> unixTime = key => string.IsNullOrEmpty((string)plan[key]) ? null
                : new DateTimeOffset(DateTime.Parse((string)plan[key])).ToUnixTimeSeconds().ToString();
            return new JObject
            {
                { "id", plan["id"] }, { "ad_user_id", a.Id }, { "title", plan["title"] }, { "exp_amt", plan["exp_amt"] }, { "region", plan["region"] },
                { "schedule", plan["schedule"] }, { "AdPlanAreaRatio", plan["AdPlanAreaRatio"] }, { "PlanServiceRatio", plan["PlanServiceRatio"] },
                { "mobile_high_quality_switch", plan["mobileHighQualitySwitch"] }, { "mobile_high_quality_premium", plan["mobileHighQualityPremium"] },
                { "start_date", unixTime("start_date") }, { "end_date", unixTime("end_date") }, { "type", plan["type"] }, { "device", plan["device"] },
                { "is_search_location", plan["is_search_location"] }, { "negativewords", words["negativewords"] },
                { "exact_negativewords", words["exact_negativewords"] }, { "status", MaterialStandIn.StatusOf(plan) }, { "sys_status", SysStatus(plan) },
                { "mobile_percent", MobilePercent(plan) }
            };
        }

        private static JObject GroupOutput(AdAccount a, JObject group)
        {
            var words = new Dictionary<string, string>();
            MaterialStandIn.Negativewords((string)group["negativeWords"], words, "negativeWords", "exact_negativewords");
            return new JObject
            {
                { "id", group["id"] }, { "ad_plan_id", group["planId"] }, { "ad_user_id", a.Id }, { "title", group["title"] }, { "price", group["price"] },
                { "negativeWords", words["negativeWords"] }, { "exact_negativewords", words["exact_negativewords"] },
                { "status", MaterialStandIn.StatusOf(group) }, { "sys_status", SysStatus(group) }, { "picture", group["pictures"] }
            };
        }

        private static JObject KeywordOutput(AdAccount a, JObject keyword)
        {
            return new JObject
            {
                { "id", keyword["id"] }, { "ad_group_id", keyword["groupId"] }, { "ad_user_id", a.Id }, { "keyword", keyword["word"] },
                { "key_price", keyword["price"] }, { "matchType", MatchTypes.TryGetValue((string)keyword["matchType"] ?? "", out var m) ? m : (int?)null },
                { "key_url", keyword["url"] }, { "m_key_url", keyword["mUrl"] }, { "deeplink_url", keyword["deeplink_url"] }, { "score", 3 }, { "mscore", 3 },
                { "status", MaterialStandIn.StatusOf(keyword) }, { "sys_status", SysStatus(keyword) }, { "m_sys_status", SysStatus(keyword) },
                { "tag", string.Join(",", ((JArray)keyword["tags"]).Select(t => (string)t)) }
            };
        }
    }
}

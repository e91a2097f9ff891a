// Stand-in for the ad platform's keyword ranking service that EvroVo's ranking page calls: the
// accounts' promotion material (plans, groups, keywords), the keywords each account watches, their
// rankings in a region (ranking/list), watching more or fewer (ranking/add, ranking/delete) and
// the material of given ids (ranking/batchDownload).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace EvroVo.StandIn.Server
{
    public partial class AdApiStandIn
    {
        private const int KeywordNotExist = 60101;

        /// <summary>Plans by account: id, ad_user_id, title, exp_amt, device, mobile_percent, status, ...</summary>
        public Dictionary<long, List<JObject>> Plans { get; } = new Dictionary<long, List<JObject>>();

        /// <summary>Groups by account: id, ad_plan_id, ad_user_id, title, price, status, ...</summary>
        public Dictionary<long, List<JObject>> Groups { get; } = new Dictionary<long, List<JObject>>();

        /// <summary>Keywords by account: id, ad_group_id, ad_user_id, keyword, key_price, matchType, key_url, status, tag, ...</summary>
        public Dictionary<long, List<JObject>> Keywords { get; } = new Dictionary<long, List<JObject>>();

        /// <summary>The keyword ids each account watches the rankings of.</summary>
        public Dictionary<long, List<long>> WatchedKeywords { get; } = new Dictionary<long, List<long>>();

        private void MapRanking(StandInServer server)
        {
            foreach (var accountId in _accounts.Keys)
            {
                SeedMaterial(accountId);
            }
            Map(server, "ranking/list", false, RankingList);
            Map(server, "ranking/add", false, c => Watch(c, true));
            Map(server, "ranking/delete", false, c => Watch(c, false));
            Map(server, "ranking/batchDownload", false, BatchDownload);
        }

        /// <summary>Two plans of the account, a group each, three keywords a group; the first four watched.</summary>
        private void SeedMaterial(long accountId)
        {
            var plans = new List<JObject>();
            var groups = new List<JObject>();
            var keywords = new List<JObject>();
            var now = "2020-01-01 00:00:00";
            for (var p = 1; p <= 2; p++)
            {
                long planId = accountId * 100 + p, groupId = planId * 10 + 1;
                plans.Add(new JObject
                {
                    { "id", planId }, { "ad_user_id", accountId }, { "title", "推广计划" + p }, { "exp_amt", 100m * p }, { "region", "" },
                    { "schedule", "" }, { "type", 1 }, { "device", 0 }, { "status", 1 }, { "sys_status", 0 }, { "mobile_percent", 1m },
                    { "negativewords", "" }, { "exact_negativewords", "" }, { "create_time", now }, { "update_time", now }
                });
                groups.Add(new JObject
                {
                    { "id", groupId }, { "ad_plan_id", planId }, { "ad_user_id", accountId }, { "title", "推广组" + p }, { "price", 1.5m * p },
                    { "negativeWords", "" }, { "exact_negativewords", "" }, { "status", 1 }, { "sys_status", 0 }, { "create_time", now }, { "update_time", now }
                });
                for (var k = 1; k <= 3; k++)
                {
                    keywords.Add(new JObject
                    {
                        { "id", groupId * 10 + k }, { "ad_group_id", groupId }, { "ad_user_id", accountId }, { "keyword", $"关键词{p}-{k}" },
                        { "key_price", 0.5m + k }, { "min_price", 0.3m }, { "left3_price", 2.5m }, { "left_price", 3.5m }, { "score", 5 }, { "mscore", 5 },
                        { "matchType", 1 }, { "key_url", "" }, { "m_key_url", "" }, { "deeplink_url", "" }, { "status", 1 }, { "sys_status", 0 },
                        { "m_sys_status", 0 }, { "tag", k == 1 ? "1" : "" }, { "create_time", now }, { "update_time", now }
                    });
                }
            }
            Plans[accountId] = plans;
            Groups[accountId] = groups;
            Keywords[accountId] = keywords;
            WatchedKeywords[accountId] = keywords.Take(4).Select(k => (long)k["id"]).ToList();
        }

        /// <summary>
        /// The watched keywords with their group and plan, their rankings in the region (the same
        /// region always gives the same places) and yesterday's clicks and cost.
        /// </summary>
        private object RankingList(ApiCall call)
        {
            var a = Required(call);
            var areaId = int.TryParse(call["area_id"], out var area) ? area : 0;
            var yesterday = DateTime.Today.AddDays(-1);
            var list = new JArray();
            foreach (var kid in WatchedKeywords[a.Id])
            {
                var k = Keywords[a.Id].First(b => (long)b["id"] == kid);
                var g = Groups[a.Id].First(b => (long)b["id"] == (long)k["ad_group_id"]);
                var p = Plans[a.Id].First(b => (long)b["id"] == (long)g["ad_plan_id"]);
                var stats = Stats("ad_keyword_id:" + a.Id + ":" + kid, new[] { yesterday }, new[] { 3, 4 });
                list.Add(new JObject
                {
                    { "id", kid }, { "ad_user_id", a.Id }, { "kid", kid }, { "keyword", k["keyword"] }, { "kw_price", k["key_price"] },
                    { "kw_status", k["sys_status"] }, { "sys_status", k["sys_status"] }, { "gid", g["id"] }, { "gname", g["title"] },
                    { "group_price", g["price"] }, { "pid", p["id"] }, { "pname", p["title"] }, { "mobile_percent", p["mobile_percent"] },
                    { "area_id", areaId }, { "left_ranking", 1 + (kid + areaId) % 8 }, { "mobile_ranking", 1 + (kid * 3 + areaId) % 8 },
                    { "yesterday_clicks", stats.Item2 }, { "yesterday_costs", stats.Item3 }, { "status", k["status"] },
                    { "create_time", "2020-01-01 00:00:00" }
                });
            }
            return list;
        }

        /// <summary>Watches (or stops watching) the keywords kids names; each must be the account's.</summary>
        private object Watch(ApiCall call, bool add)
        {
            var a = Required(call);
            var kids = JArray.Parse(call["kids"] ?? "[]").Select(t => (long)t).ToList();
            if (kids.Any(kid => Keywords[a.Id].All(k => (long)k["id"] != kid)))
            {
                throw new ApiException(KeywordNotExist, "keyword not exist");
            }
            var watched = WatchedKeywords[a.Id];
            foreach (var kid in kids)
            {
                watched.Remove(kid);
                if (add)
                {
                    watched.Add(kid);
                }
            }
            return null;
        }

        /// <summary>The account's plans, groups and keywords of the ids sent.</summary>
        private object BatchDownload(ApiCall call)
        {
            var a = Required(call);
            Func<string, HashSet<long>> ids = key => new HashSet<long>(JArray.Parse(call[key] ?? "[]").Select(t => (long)t));
            var planIds = ids("plan_ids");
            var groupIds = ids("group_ids");
            var keywordIds = ids("keyword_ids");
            return new JObject
            {
                { "campaignList", new JArray(Plans[a.Id].Where(p => planIds.Contains((long)p["id"]))) },
                { "groupList", new JArray(Groups[a.Id].Where(g => groupIds.Contains((long)g["id"]))) },
                { "keywordList", new JArray(Keywords[a.Id].Where(k => keywordIds.Contains((long)k["id"]))) }
            };
        }
    }
}

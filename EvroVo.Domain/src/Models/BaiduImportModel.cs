/*
 * Converts one row of an exported ad-account spreadsheet into an AdModel. FromCsvRow first builds
 * a header-to-cell map, then fills plan, unit, keyword and creative properties from fixed column
 * headers. Along the way it clamps numeric values to set ranges and passes schedule, region, match
 * type and negative-word text through the static helpers below. The schedule and region helpers
 * return JSON strings, and the region helper needs AdModel.AreaCaches to be loaded. SetAdType runs
 * last and tags the row with the most specific level it contains.
 */
using Newtonsoft.Json;
using EvroVo.Common;
using EvroVo.Common.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using NewLife;

namespace EvroVo.Domain.Models
{
    public class BaiduImportModel
    {
        /// <summary>
        /// Titles and fields are parallel arrays: the header row and one data row. A property whose
        /// column is missing keeps its AdModel default or gets null, and an unparseable number
        /// leaves its property unchanged.
        /// </summary>
        public static AdModel FromCsvRow(string[] titles, string[] fields)
        {
            Dictionary<string, string> mapData = new Dictionary<string, string>();

            // Blank titles are skipped and a repeated title keeps its first cell. A row shorter
            // than the header maps the trailing titles to null. Example: titles [A,B,A,C] with
            // fields [1,2,3] give A=1, B=2, C=null, and extra fields past the header are ignored.
            for (int i = 0, j = titles.Length; i < j; i++)
            {
                if (!string.IsNullOrWhiteSpace(titles[i]))
                {
                    if (!mapData.ContainsKey(titles[i]))
                    {
                        if (fields.Length > i)
                            mapData.Add(titles[i], fields[i].TrimNull());
                        else
                            mapData.Add(titles[i], null);
                    }
                }
            }

            AdModel item = new AdModel();

            #region 推广计划

            item.AdPlanTitle = AdModel.ProcessStr(mapData, "推广计划名称").TrimSpace();

            #region 预算

            // The unlimited marker becomes 0, and parsed budgets are clamped to 0..10000000, so
            // "-5" gives 0 and "20000000" gives 10000000.
            if (mapData.ContainsKey("推广计划每日预算"))
            {
                string exp = mapData["推广计划每日预算"];

                if (exp == "<不限定>")
                {
                    item.ExpAmt = 0;
                }
                else
                {
                    decimal d;
                    if (decimal.TryParse(exp, out d))
                    {
                        if (d > 10000000)
                            d = 10000000;

                        if (d < 0)
                            d = 0;
                        item.ExpAmt = d;
                    }
                }
            }

            #endregion

            #region 投放设备

            if (mapData.ContainsKey("推广计划投放设备"))
            {
                string device = mapData["推广计划投放设备"];

                // Only the all-devices case sets Device to 0 and reads a bid ratio. Mobile-only
                // sets 1, while computer-only and unrecognised text leave Device at the AdModel
                // default.
                switch (device)
                {
                    case "全部设备":

                        item.Device = 0;

                        #region 设备类型

                        if (mapData.ContainsKey("推广计划设备类型"))
                        {
                            string deviceType = mapData["推广计划设备类型"];

                            // With computer priority, the mobile ratio is rounded to one decimal
                            // and scaled to a percentage capped at 990. Decimal Math.Round rounds
                            // midpoints to even, so 1.26 gives 130, 0.25 gives 20 and 12 gives
                            // 990. There is no lower bound here.
                            if (deviceType == "计算机设备优先" && mapData.ContainsKey("推广计划移动出价比例"))
                            {
                                decimal mp;
                                if (decimal.TryParse(mapData["推广计划移动出价比例"], out mp))
                                {
                                    mp = Math.Round(mp, 1) * 100;
                                    if (mp > 990)
                                        mp = 990;

                                    item.AdPlanMPercent = mp;
                                }
                            }
                            else if (deviceType == "移动设备优先" && mapData.ContainsKey("推广计划计算机出价比例"))
                            {
                                decimal pc;
                                if (decimal.TryParse(mapData["推广计划计算机出价比例"], out pc))
                                {
                                    // With mobile priority, the computer ratio is inverted so the
                                    // result is still a mobile percentage. For example, 0.5 gives
                                    // 2 and then 200, 0.3 gives 3.333, then 3.3, then 330, and 0.1
                                    // gives 1000 capped to 990. A ratio of 0 skips the division
                                    // and gives 100.
                                    if (pc == 0)
                                        pc = 100;
                                    else
                                    {
                                        pc = 1 / pc;
                                        pc = Math.Round(pc, 1) * 100;
                                        if (pc > 990)
                                            pc = 990;
                                    }

                                    item.AdPlanMPercent = pc;
                                }
                            }
                        }

                        #endregion

                        break;
                    case "仅移动设备":

                        item.Device = 1;

                        break;
                    case "仅计算机设备":

                        break;
                    default:

                        break;
                }
            }

            #endregion

            #region 暂停推广

            // This is null only when the column is absent. A present but blank cell goes to
            // ConvertToSchedule, which returns the all-hours-active schedule.
            item.Schedule = mapData.ContainsKey("推广计划暂停推广时段") ? ConvertToSchedule(mapData["推广计划暂停推广时段"]) : null;

            #endregion

            #region 推广地域

            // As with the schedule, an absent column gives null, while a blank cell becomes "[0]"
            // inside ConverToRegion.
            item.Region = mapData.ContainsKey("推广计划推广地域") ? ConverToRegion(mapData["推广计划推广地域"]) : null;

            #endregion

            #region 否定关键词

            // Plan-level and unit-level negative words share ProcessNegativewords, so both end up
            // as semicolon-joined, de-duplicated lists.
            item.AdPlanNegativewords = ProcessNegativewords(AdModel.ProcessStr(mapData, "推广计划否定关键词"));
            item.AdPlanExactNegativewords = ProcessNegativewords(AdModel.ProcessStr(mapData, "推广计划精确否定关键词"));

            #endregion

            item.AdPlanStatus = mapData.ContainsKey("推广计划启用/暂停信息") ? AdModel.ConvertToStatus(mapData["推广计划启用/暂停信息"]) : null;

            #endregion

            #region 推广单元

            item.AdGroupTitle = AdModel.ProcessStr(mapData, "推广单元名称").TrimSpace();

            #region 推广单元出价

            // Unit bids are clamped to 0.3..999.99, so "0.1" gives 0.3 and "1500" gives 999.99.
            // The keyword bid below uses the same bounds.
            if (mapData.ContainsKey("推广单元出价"))
            {
                decimal bid;

                if (decimal.TryParse(mapData["推广单元出价"], out bid))
                {
                    if (bid > 999.99M)
                        bid = 999.99M;

                    if (bid < 0.3M)
                        bid = 0.3M;

                    item.AdGroupPrice = bid;
                }
            }

            #endregion

            #region 否定关键词

            item.AdGroupNegativewords = ProcessNegativewords(AdModel.ProcessStr(mapData, "推广单元否定关键词"));
            item.AdGroupExactNegativewords = ProcessNegativewords(AdModel.ProcessStr(mapData, "推广单元精确否定关键词"));

            #endregion

            item.AdGroupStatus = mapData.ContainsKey("推广单元启用/暂停信息") ? AdModel.ConvertToStatus(mapData["推广单元启用/暂停信息"]) : null;

            #endregion

            #region 关键词

            item.Keyword = AdModel.ProcessStr(mapData, "关键词名称").TrimSpace();

            #region 匹配类型

            // The nullable cast keeps unrecognised match text as null instead of a default enum
            // value.
            item.MatchType = mapData.ContainsKey("关键词匹配模式") ? (int?)ConvertToMatchType(mapData["关键词匹配模式"]) : null;

            #endregion

            #region 关键词出价

            if (mapData.ContainsKey("关键词出价"))
            {
                decimal kwPrice;
                if (decimal.TryParse(mapData["关键词出价"], out kwPrice))
                {
                    if (kwPrice > 999.99M)
                        kwPrice = 999.99M;

                    if (kwPrice < 0.3M)
                        kwPrice = 0.3M;

                    item.KeywordPrice = kwPrice;
                }
            }

            #endregion

            item.KeywordStatus = mapData.ContainsKey("关键词启用/暂停信息") ? AdModel.ConvertToStatus(mapData["关键词启用/暂停信息"]) : null;

            item.KeywordUrl = AdModel.ProcessStr(mapData, "关键词访问URL");
            item.KeywordMUrl = AdModel.ProcessStr(mapData, "关键词移动访问URL");

            #endregion

            #region 创意

            item.Caption = AdModel.ProcessStr(mapData, "创意标题").TrimSpace();
            item.Description1 = AdModel.ProcessStr(mapData, "创意描述1").TrimSpace();
            item.Description2 = AdModel.ProcessStr(mapData, "创意描述2").TrimSpace();

            item.AdAdvertStatus = mapData.ContainsKey("创意启用/暂停信息") ? AdModel.ConvertToStatus(mapData["创意启用/暂停信息"]) : null;

            item.DisplayUrl = AdModel.ProcessStr(mapData, "创意默认显示URL");
            item.TargetUrl = AdModel.ProcessStr(mapData, "创意默认访问URL");
            item.MDisplayUrl = AdModel.ProcessStr(mapData, "创意移动显示URL");
            item.MTargetUrl = AdModel.ProcessStr(mapData, "创意移动访问URL");

            #endregion

            // This must run after Caption, Keyword and both titles are assigned, because it reads
            // them to pick the type.
            SetAdType(item);

            return item;
        }

        /// <summary>
        /// The checks run from most to least specific: creative caption, keyword, unit title, plan
        /// title. The first non-empty one wins. A row with none of them still becomes AdPlan.
        /// </summary>
        public static void SetAdType(AdModel model)
        {
            if (!string.IsNullOrEmpty(model.Caption))
            {
                model.AdType = MaterialType.Creativity;
                return;
            }

            if (!string.IsNullOrEmpty(model.Keyword))
            {
                model.AdType = MaterialType.Keyword;
                return;
            }

            if (!string.IsNullOrEmpty(model.AdGroupTitle))
            {
                model.AdType = MaterialType.AdGroup;
                return;
            }

            if (!string.IsNullOrEmpty(model.AdPlanTitle))
            {
                model.AdType = MaterialType.AdPlan;
                return;
            }

            model.AdType = MaterialType.AdPlan;
        }

        /// <summary>
        /// The input is '|'-separated day entries. Each entry starts with a three-character weekday
        /// name followed by ';'-separated hours or hour ranges that are paused. The output is a
        /// JSON array of seven objects, one per week 1..7, each with a 24-slot hour array where 1
        /// means active and 0 means paused. Blank input returns the all-active form directly.
        /// </summary>
        public static string ConvertToSchedule(string schedule)
        {
            if (string.IsNullOrWhiteSpace(schedule))
            {
                return "[{\"week\":1,\"hour\":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{\"week\":2,\"hour\":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{\"week\":3,\"hour\":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{\"week\":4,\"hour\":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{\"week\":5,\"hour\":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{\"week\":6,\"hour\":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{\"week\":7,\"hour\":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]}]";
            }

            // Input made only of separators, such as "||", splits to nothing and returns null
            // instead of a schedule.
            string[] list = schedule.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (list == null || list.Length == 0)
                return null;

            // Weekday names map to 1 for the first entry through 7 for the last. Entries whose
            // first three characters match none of these are skipped.
            Dictionary<string, int> map = new Dictionary<string, int>() { { "星期一", 1 }, { "星期二", 2 }, { "星期三", 3 }, { "星期四", 4 }, { "星期五", 5 }, { "星期六", 6 }, { "星期日", 7 } };

            // Every hour starts active. Only hours named in the input are switched off, so an
            // entry with no parseable hours leaves its day fully active.
            Dictionary<int, int[]> data = new Dictionary<int, int[]>() 
            {
                { 1, new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }},
                { 2, new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }},
                { 3, new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }},
                { 4, new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }},
                { 5, new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }},
                { 6, new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }},
                { 7, new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }},
            };

            foreach (string str in list)
            {
                if (str.Length >= 3)
                {
                    string week = str.Substring(0, 3);
                    if (map.ContainsKey(week))
                    {
                        string[] hours = str.Substring(3).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        if (hours != null && hours.Length != 0)
                        {
                            int w = map[week];
                            int[] hs = data[w];

                            for (int i = 0; i < hours.Length; i++)
                            {
                                // Empty pieces are dropped, so "-5" splits to just "5" and counts
                                // as a single hour. A single hour h in 0..23 pauses slot h. A
                                // range a-b pauses a up to b-1, so "9-12" pauses 9, 10 and 11, and
                                // an end of 24 reaches slot 23. Numbers ToInt cannot read fall
                                // back to -1 and fail the range test. A start after the end pauses
                                // nothing, and a third part is ignored.
                                string[] h = hours[i].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                                if (h != null)
                                {
                                    if (h.Length == 1)
                                    {
                                        // Example: "星期二9-12;20" selects week 2, and this branch
                                        // together with the range branch pauses hours 9, 10, 11
                                        // and 20.
                                        int start1 = h[0].ToInt(-1);
                                        if (start1 >= 0 && start1 <= 23)
                                        {
                                            hs[start1] = 0;
                                        }
                                    }
                                    else
                                    {
                                        int start2 = h[0].ToInt(-1);
                                        int end2 = h[1].ToInt(-1);
                                        if ((start2 >= 0 && start2 <= 23) && (end2 >= 0 && end2 <= 24) && start2 <= end2)
                                        {
                                            for (int j = start2; j < end2; j++)
                                            {
                                                hs[j] = 0;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The data dictionary always holds seven days here, so the list below always has seven
            // entries.
            List<Dictionary<string, object>> dicList = new List<Dictionary<string, object>>();
            foreach (KeyValuePair<int, int[]> de in data)
            {
                dicList.Add(new Dictionary<string, object> { { "week", de.Key }, { "hour", de.Value } });
            }

            if (dicList.Count <= 0)
                return null;

            return JsonConvert.SerializeObject(dicList);
        }

        /// <summary>
        /// 推广地域
        /// </summary>
        /// <param name="region"></param>
        public static string ConverToRegion(string region)
        {
            // Returns a JSON array of integer area codes. Blank input and the text that says to
            // use the account's region both give "[0]".
            if (string.IsNullOrWhiteSpace(region))
            {
                return "[0]";
            }

            if (region == "使用账户推广地域")
            {
                return "[0]";
            }

            string[] areas = region.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

            if (areas == null || areas.Length == 0)
                return null;

            // Names are resolved against the shared AreaCaches list. Without a loaded cache no
            // name can be resolved, so the method returns null.
            List<Area> cacheAreas = AdModel.AreaCaches;
            if (cacheAreas == null || cacheAreas.Count == 0)
                return null;

            Dictionary<int, Area> dic = new Dictionary<int, Area>();
            Dictionary<int, AreaModel> pDic = new Dictionary<int, AreaModel>();

            foreach (string item in areas)
            {
                string area = item;

                // When a parenthesis exists, only the text it encloses is matched: "X(Y)" and
                // "X(Y" give "Y", and "Y)" gives "Y". A '(' at index 0 fails start > 0, so "(Y)"
                // falls to the last branch and gives "(Y".
                int start = item.IndexOf('(');
                int end = item.IndexOf(')');

                if (start > 0 && end > 0)
                {
                    area = item.Substring(start + 1, end - start - 1);
                }
                else if (start > 0)
                {
                    area = item.Substring(start + 1);
                }
                else if (end > 0)
                {
                    area = item.Substring(0, end);
                }

                // The first cached city or district whose name contains the text wins, so a short
                // fragment can match an unintended area depending on cache order. Province-level
                // areas are never matched directly.
                Area subArea = cacheAreas.Find(p => p.AreaName.Contains(area) && (p.AreaLevel == (int)LevelType.City || p.AreaLevel == (int)LevelType.District));

                // The dic check skips codes already collected, so a repeated name neither
                // duplicates a code nor adds the same child twice to its parent.
                if (subArea != null && !dic.ContainsKey(subArea.AreaCode))
                {
                    if (subArea.AreaLevel == (int)LevelType.City)
                    {
                        dic.Add(subArea.AreaCode, subArea);
                    }
                    else if (subArea.AreaLevel == (int)LevelType.District)
                    {
                        // A district is kept as a code and also recorded under its parent in pDic.
                        // That grouping lets the pass below merge or drop districts once all names
                        // are read.
                        dic.Add(subArea.AreaCode, subArea);

                        Area temp = cacheAreas.Find(p => p.AreaCode == subArea.ParentAreaCode);

                        if (temp != null)
                        {
                            if (pDic.ContainsKey(temp.AreaCode))
                            {
                                AreaModel am = pDic[temp.AreaCode];
                                if (am.Children != null)
                                {
                                    am.Children.Add(new AreaModel(subArea));
                                }
                                else
                                {
                                    am.Children = new List<AreaModel>() { new AreaModel(subArea) };
                                }
                            }
                            else
                            {
                                pDic.Add(temp.AreaCode, new AreaModel(temp) { Children = new List<AreaModel>() { new AreaModel(subArea) } });
                            }
                        }
                    }
                }
            }

            if (dic.Count == 0)
                return null;

            // This pass collapses codes. If the parent city was itself listed, its districts are
            // redundant and removed. Otherwise, if the listed children equal the parent's full
            // child count in the cache, the parent replaces them. Example: a city with three
            // cached districts, all three named, yields just the city code.
            foreach (AreaModel item in pDic.Values)
            {
                if (item.Children != null && item.Children.Count > 0)
                {
                    if (dic.ContainsKey(item.AreaCode))
                    {
                        item.Children.ForEach(p => 
                        {
                            dic.Remove(p.AreaCode);
                        });
                    }
                    else if (cacheAreas.Count(p => p.ParentAreaCode == item.AreaCode) == item.Children.Count)
                    {
                        if (!dic.ContainsKey(item.AreaCode))
                        {
                            dic.Add(item.AreaCode, item);
                        }

                        item.Children.ForEach(p =>
                        {
                            dic.Remove(p.AreaCode);
                        });
                    }
                }
            }

            // Only the codes are serialized, in the dictionary's key order, for example as a plain
            // JSON array of integers.
            return JsonConvert.SerializeObject(dic.Keys);
        }

        /// <summary>
        /// Recognised match text maps to a MatchType and anything else gives null. The current
        /// user's IsRefine flag is read on each call, so Global.CurrentUser must be available. Only
        /// refine users get the synonym-contains and exact-contains mappings; for other users those
        /// two strings fall through to null.
        /// </summary>
        public static MatchType? ConvertToMatchType(string str)
        {
            if (Global.CurrentUser.IsRefine)
            {
                switch (str)
                {
                    case "短语":
                        return MatchType.Phrase;
                    case "短语匹配":
                        return MatchType.Phrase;
                    case "普通短语匹配":
                        return MatchType.Phrase;
                    case "短语-核心包含":
                        return MatchType.Phrase;
                    case "短语-同义包含":
                        return MatchType.SynonymContains;
                    case "短语-精确包含":
                        return MatchType.ExactContains;
                    case "广泛":
                        return MatchType.Wide;
                    case "广泛匹配":
                        return MatchType.Wide;
                    case "智能短语":
                        return MatchType.AI;
                    case "智能短语匹配":
                        return MatchType.AI;
                    case "精确":
                        return MatchType.Exact;
                    case "精确匹配":
                        return MatchType.Exact;
                    default:
                        break;
                }
            }
            else
            {
                switch (str)
                {
                    case "短语":
                        return MatchType.Phrase;
                    case "短语匹配":
                        return MatchType.Phrase;
                    case "普通短语匹配":
                        return MatchType.Phrase;
                    case "短语-核心包含":
                        return MatchType.Phrase;
                    case "广泛":
                        return MatchType.Wide;
                    case "广泛匹配":
                        return MatchType.Wide;
                    case "智能短语":
                        return MatchType.AI;
                    case "智能短语匹配":
                        return MatchType.AI;
                    case "精确":
                        return MatchType.Exact;
                    case "精确匹配":
                        return MatchType.Exact;
                    default:
                        break;
                }
            }

            return null;
        }

        /// <summary>
        /// Holds the column header names that FromCsvRow looks up, kept as named constants.
        /// </summary>
        class _
        {
            public const string AdPlanTitle = "推广计划名称";
            public const string ExpAmt = "推广计划每日预算";
            public const string Device = "推广计划投放设备";
            public const string DeviceType = "推广计划设备类型";
            public const string Region = "推广计划推广地域";
            public const string PauseSchedule = "推广计划暂停推广时段";
            public const string AdPlanNegativewords = "推广计划否定关键词";
            public const string AdPlanExactNegativewords = "推广计划精确否定关键词";
            public const string AdPlanStatus = "推广计划启用/暂停信息";
            public const string AdPlanMPercent = "推广计划移动出价比例";
            public const string AdPlanPCPercent = "推广计划计算机出价比例";

            public const string AdGroupTitle = "推广单元名称";
            public const string AdGroupPrice = "推广单元出价";
            public const string AdGroupNegativewords = "推广单元否定关键词";
            public const string AdGroupExactNegativewords = "推广单元精确否定关键词";
            public const string AdGroupStatus = "推广单元启用/暂停信息";

            public const string Keyword = "关键词名称";
            public const string MatchType = "关键词匹配模式";
            public const string KeywordPrice = "关键词出价";
            public const string KeywordStatus = "关键词启用/暂停信息";
            public const string Score = "关键词质量度";
            public const string MScore = "关键词移动质量度";
            public const string KeywordUrl = "关键词访问URL";
            public const string KeywordMUrl = "关键词移动访问URL";

            public const string Caption = "创意标题";
            public const string Description1 = "创意描述1";
            public const string Description2 = "创意描述2";
            public const string AdAdvertStatus = "创意启用/暂停信息";
            public const string DisplayUrl = "创意默认显示URL";
            public const string TargetUrl = "创意默认访问URL";
            public const string MDisplayUrl = "创意移动显示URL";
            public const string MTargetUrl = "创意移动访问URL";
        }

        /// <summary>
        /// Splits on '|', trims each word, drops blank words and duplicates, and joins the rest
        /// with ';'. Null or empty input is returned unchanged. Input made only of separators, such
        /// as "|", splits to nothing and is also returned unchanged, not converted. Example: "a| b
        /// |a||c" yields a, b and c joined by semicolons.
        /// </summary>
        public static string ProcessNegativewords(string str)
        {
            if (string.IsNullOrEmpty(str))
                return str;

            string[] arr = str.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            int length = arr.Length > 200 ? 200 : arr.Length;

            if (arr != null && length > 0)
            {
                HashSet<string> set = new HashSet<string>();
                for (int i = 0; i < arr.Length; i++)
                {
                    if (!string.IsNullOrWhiteSpace(arr[i]))
                    {
                        string kw = arr[i].TrimSpace();
                        // The HashSet drops repeats after trimming, so " a" and "a" count as the
                        // same word.
                        if (!set.Contains(kw))
                        {
                            set.Add(kw);
                        }
                    }
                }

                return set.Join(";");
            }

            return str;
        }
    }
}

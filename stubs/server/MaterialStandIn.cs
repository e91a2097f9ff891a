// Stand-in for the ad platform's material API that EvroVo's DianjingService calls: the batch add, update,
// delete and status calls of plans (campaign/*), groups (group/*, with picture binding), keywords
// (keyword/*, with tag binding), creatives (creative/*) and advanced styles (zenmenia/*), and the
// download tasks (download/addTask, download/getTask) whose archive (GET /download/<task>.zip) is a zip
// holding material.csv: one row per plan, group, keyword, creative or advanced style, told apart by the
// 物料类型 column (1 plan, 2 group, 3 creative, 4 keyword, 13 advanced style), children naming their plan
// and group by title. Everything is answered from what the accounts hold here; each account starts with
// a seed (two plans, a group each, three keywords a group, the first four watched by the ranking page).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvroVo.StandIn.Server
{
    /// <summary>One account's material, keyed by platform id; each item a JSON object of its fields.</summary>
    public class MaterialStore
    {
        public Dictionary<long, JObject> Plans = new Dictionary<long, JObject>();
        public Dictionary<long, JObject> Groups = new Dictionary<long, JObject>();
        public Dictionary<long, JObject> Keywords = new Dictionary<long, JObject>();
        public Dictionary<long, JObject> Creatives = new Dictionary<long, JObject>();
        public Dictionary<long, JObject> ZenmeNias = new Dictionary<long, JObject>();

        /// <summary>The keyword ids the ranking page watches the rankings of.</summary>
        public List<long> Watched = new List<long>();
    }

    public class MaterialStandIn
    {
        /// <summary>Sensitive word: an item whose text holds it is refused with this code.</summary>
        public const int SensitiveWord = 90202;

        /// <summary>The codes a missing account, plan, group, keyword, creative or advanced style is refused with (the client's DianjingErrNo).</summary>
        public const int AccountNotExist = 20301, PlanNotExist = 30101, GroupNotExist = 40101, KeywordNotExist = 60101, CreativeNotExist = 50101,
            ZenmeNiaNotExist = 54107;

        private readonly StandInServer _server;
        private readonly object _lock = new object();
        private readonly Dictionary<long, MaterialStore> _stores = new Dictionary<long, MaterialStore>();
        private readonly Dictionary<long, byte[]> _archives = new Dictionary<long, byte[]>();
        private long _nextId = 100000;

        public MaterialStandIn(StandInServer server, AdApiStandIn api)
        {
            _server = server;
            api.Map(server, "campaign/add", false, c => Locked(() => AddPlan(c)));
            api.Map(server, "campaign/update", false, c => Locked(() => Update(c, Store(c).Plans, "planId", PlanFields, PlanNotExist)));
            api.Map(server, "campaign/delete", false, c => Locked(() => Delete(c, Store(c).Plans)));
            api.Map(server, "campaign/status", false, c => Locked(() => Status(c, Store(c).Plans)));
            api.Map(server, "group/add", false, c => Locked(() => AddGroups(c)));
            api.Map(server, "group/update", false, c => Locked(() => Update(c, Store(c).Groups, "groupId", GroupFields, GroupNotExist)));
            api.Map(server, "group/delete", false, c => Locked(() => Delete(c, Store(c).Groups)));
            api.Map(server, "group/status", false, c => Locked(() => Status(c, Store(c).Groups)));
            api.Map(server, "group/bindPicture", false, c => Locked(() => BindPictures(c, false)));
            api.Map(server, "group/unbindPicture", false, c => Locked(() => BindPictures(c, true)));
            api.Map(server, "keyword/add", false, c => Locked(() => AddKeywords(c)));
            api.Map(server, "keyword/update", false, c => Locked(() => UpdateKeywords(c)));
            api.Map(server, "keyword/delete", false, c => Locked(() => Delete(c, Store(c).Keywords)));
            api.Map(server, "keyword/status", false, c => Locked(() => Status(c, Store(c).Keywords)));
            api.Map(server, "tag/bind", false, c => Locked(() => BindTags(c, false)));
            api.Map(server, "tag/unbind", false, c => Locked(() => BindTags(c, true)));
            api.Map(server, "creative/add", false, c => Locked(() => AddCreatives(c)));
            api.Map(server, "creative/update", false, c => Locked(() => UpdateCreatives(c)));
            api.Map(server, "creative/delete", false, c => Locked(() => Delete(c, Store(c).Creatives)));
            api.Map(server, "creative/status", false, c => Locked(() => Status(c, Store(c).Creatives)));
            api.Map(server, "zenmenia/add", false, c => Locked(() => AddZenmeNias(c)));
            api.Map(server, "zenmenia/update", false, c => Locked(() => UpdateZenmeNias(c)));
            api.Map(server, "zenmenia/delete", false, c => Locked(() => Delete(c, Store(c).ZenmeNias)));
            api.Map(server, "zenmenia/status", false, c => Locked(() => Status(c, Store(c).ZenmeNias)));
            api.Map(server, "download/addTask", false, c => Locked(() => AddTask(c)));
            api.Map(server, "download/getTask", false, c => Locked(() => GetTask(c)));
            server.Map("/download/archive", context =>
            {
                byte[] archive;
                lock (_lock)
                {
                    _archives.TryGetValue(long.TryParse(context.Request.QueryString["task"], out var id) ? id : 0, out archive);
                }
                if (archive == null)
                {
                    StandInServer.Reply(context, 404, "no such task", "text/plain");
                    return;
                }
                context.Response.ContentType = "application/zip";
                context.Response.ContentLength64 = archive.Length;
                context.Response.OutputStream.Write(archive, 0, archive.Length);
                context.Response.Close();
            });
        }

        /// <summary>Text that makes an item refused as a sensitive word ("违禁" unless set).</summary>
        public string SensitiveText { get; set; } = "违禁";

        /// <summary>The material the account holds (seeded on first use).</summary>
        public MaterialStore For(long accountId)
        {
            lock (_lock)
            {
                if (!_stores.TryGetValue(accountId, out var store))
                {
                    _stores[accountId] = store = Seed();
                }
                return store;
            }
        }

        /// <summary>Two plans, a group each, three keywords a group, the first tagged; the first four keywords watched.</summary>
        private MaterialStore Seed()
        {
            var store = new MaterialStore();
            for (var p = 1; p <= 2; p++)
            {
                var planId = ++_nextId;
                store.Plans.Add(planId, new JObject { { "id", planId }, { "title", "推广计划" + p }, { "exp_amt", 100m * p }, { "type", 1 }, { "device", 0 }, { "status", 1 } });
                var groupId = ++_nextId;
                store.Groups.Add(groupId, new JObject
                {
                    { "id", groupId }, { "planId", planId }, { "title", "推广组" + p }, { "price", 1.5m * p }, { "status", 1 }, { "pictures", new JArray() }
                });
                for (var k = 1; k <= 3; k++)
                {
                    var keywordId = ++_nextId;
                    store.Keywords.Add(keywordId, new JObject
                    {
                        { "id", keywordId }, { "groupId", groupId }, { "word", $"关键词{p}-{k}" }, { "price", 0.5m + k }, { "matchType", "exact" }, { "status", "1" },
                        { "tags", k == 1 ? new JArray("品牌词") : new JArray() }
                    });
                }
            }
            store.Watched.AddRange(store.Keywords.Keys.Take(4));
            return store;
        }

        private object Locked(Func<object> handler)
        {
            lock (_lock)
            {
                return handler();
            }
        }

        private MaterialStore Store(ApiCall call)
        {
            if (call.Account == null)
            {
                throw new ApiException(AccountNotExist, "user_id missing");
            }
            return For(call.Account.Id);
        }

        private static JArray List(ApiCall call, string key = "list")
        {
            return JArray.Parse(call[key] ?? "[]");
        }

        private static IEnumerable<long> Ids(ApiCall call)
        {
            return JArray.Parse(call["ids"] ?? "[]").Select(t => (long)t);
        }

        private bool Sensitive(JObject item, params string[] fields)
        {
            return fields.Any(f => ((string)item[f] ?? "").Contains(SensitiveText));
        }

        private static JObject Failure(int code, string message, string codeKey = "code")
        {
            return new JObject { { codeKey, code }, { "message", message } };
        }

        private static readonly string[] PlanFields =
        {
            "title", "exp_amt", "region", "AdPlanAreaRatio", "PlanServiceRatio", "schedule", "start_date", "end_date", "type",
            "ad_ext_type", "device", "is_search_location", "negativewords", "status", "mobileHighQualitySwitch", "mobileHighQualityPremium"
        };

        private static readonly string[] GroupFields = { "title", "price", "negativeWords", "status", "industry_tags" };

        private static void Copy(JObject from, JObject to, IEnumerable<string> fields)
        {
            foreach (var field in fields)
            {
                if (from[field] != null && from[field].Type != JTokenType.Null)
                {
                    to[field] = from[field];
                }
            }
        }

        private object AddPlan(ApiCall call)
        {
            var store = Store(call);
            var dto = JObject.Parse(call["data"] ?? "{}");
            if (Sensitive(dto, "title"))
            {
                throw new ApiException(SensitiveWord, SensitiveText);
            }
            var plan = new JObject { { "id", ++_nextId } };
            Copy(dto, plan, PlanFields);
            store.Plans.Add(_nextId, plan);
            return _nextId;
        }

        /// <summary>Items found by their id key get the fields sent; {success:[ids], failures:[{id, code, message}]}.</summary>
        private object Update(ApiCall call, Dictionary<long, JObject> items, string idKey, string[] fields, int notExist)
        {
            var success = new JArray();
            var failures = new JArray();
            foreach (JObject dto in List(call))
            {
                var id = (long)dto[idKey];
                if (!items.TryGetValue(id, out var item))
                {
                    failures.Add(new JObject { { "id", id }, { "code", notExist }, { "message", "not exist" } });
                }
                else if (Sensitive(dto, "title"))
                {
                    failures.Add(new JObject { { "id", id }, { "code", SensitiveWord }, { "message", SensitiveText } });
                }
                else
                {
                    Copy(dto, item, fields);
                    success.Add(id);
                }
            }
            return new JObject { { "success", success }, { "failures", failures } };
        }

        /// <summary>All or nothing: an unknown id refuses the whole batch.</summary>
        private object Delete(ApiCall call, Dictionary<long, JObject> items)
        {
            var ids = Ids(call).ToList();
            var store = Store(call);
            if (ids.Any(id => !items.ContainsKey(id)))
            {
                throw new ApiException(items == store.Plans ? PlanNotExist : items == store.Groups ? GroupNotExist : items == store.Keywords ? KeywordNotExist
                    : items == store.Creatives ? CreativeNotExist : ZenmeNiaNotExist, "not exist");
            }
            foreach (var id in ids)
            {
                items.Remove(id);
                if (items == store.Plans)
                {
                    foreach (var group in store.Groups.Where(g => (long)g.Value["planId"] == id).Select(g => g.Key).ToList())
                    {
                        RemoveGroup(store, group);
                    }
                }
                else if (items == store.Groups)
                {
                    RemoveGroup(store, id);
                }
            }
            return null;
        }

        private static void RemoveGroup(MaterialStore store, long groupId)
        {
            store.Groups.Remove(groupId);
            foreach (var children in new[] { store.Keywords, store.Creatives, store.ZenmeNias })
            {
                foreach (var id in children.Where(c => (long)c.Value["groupId"] == groupId).Select(c => c.Key).ToList())
                {
                    children.Remove(id);
                }
            }
        }

        /// <summary>[{id, show_status, status, ...}]: what is enabled shows as 1 (valid), what is paused as 2.</summary>
        private static object Status(ApiCall call, Dictionary<long, JObject> items)
        {
            return new JArray(Ids(call).Where(items.ContainsKey).Select(id =>
            {
                var status = StatusOf(items[id]);
                // Audit fields are fixed: every item reports audit status 1 with empty causes, so
                // nothing is ever held in review or rejected on audit here. The platform reviews
                // submitted material, and there those fields change with the outcome.
                return new JObject
                {
                    { "id", id }, { "status", status }, { "show_status", status == 1 ? 1 : 2 }, { "show_m_status", status == 1 ? 1 : 2 },
                    { "audit_status", 1 }, { "m_audit_status", 1 }, { "cause", "" }, { "m_cause", "" }, { "wildcard_tag", 0 }, { "tag_cause", "" }
                };
            }));
        }

        internal static int StatusOf(JObject item)
        {
            var status = (string)item["status"];
            return status == "pause" || status == "0" ? 0 : 1;
        }

        /// <summary>group_id_list: one id per item sent, 0 where refused; failures: [{code, message}] of the refused, in order.</summary>
        private object AddGroups(ApiCall call)
        {
            var store = Store(call);
            var ids = new JArray();
            var failures = new JArray();
            foreach (JObject dto in List(call))
            {
                if (!store.Plans.ContainsKey((long)dto["planId"]))
                {
                    ids.Add(0);
                    failures.Add(Failure(PlanNotExist, "plan not exist"));
                }
                else if (Sensitive(dto, "title"))
                {
                    ids.Add(0);
                    failures.Add(Failure(SensitiveWord, SensitiveText));
                }
                else
                {
                    var group = new JObject { { "id", ++_nextId }, { "planId", dto["planId"] }, { "pictures", new JArray() } };
                    Copy(dto, group, GroupFields);
                    store.Groups.Add(_nextId, group);
                    ids.Add(_nextId);
                }
            }
            return new JObject { { "group_id_list", ids }, { "failures", failures } };
        }

        /// <summary>{failures:[{group_id, errno}]}; the pictures sent become the group's (or leave it, unbinding).</summary>
        private object BindPictures(ApiCall call, bool unbind)
        {
            var store = Store(call);
            var failures = new JArray();
            foreach (JObject dto in List(call))
            {
                var groupId = (long)dto["group_id"];
                if (!store.Groups.TryGetValue(groupId, out var group))
                {
                    failures.Add(new JObject { { "group_id", groupId }, { "errno", GroupNotExist } });
                    continue;
                }
                var pictures = (JArray)group["pictures"];
                foreach (var picture in (JArray)dto["data"] ?? new JArray())
                {
                    var picId = unbind ? (long)picture : (long)picture["picid"];
                    foreach (var bound in pictures.Where(p => (long)p["picid"] == picId).ToList())
                    {
                        pictures.Remove(bound);
                    }
                    if (!unbind)
                    {
                        pictures.Add(picture);
                    }
                }
            }
            if (unbind && failures.Count > 0)
            {
                throw new ApiException(GroupNotExist, "group not exist");
            }
            return unbind ? null : new JObject { { "failures", failures } };
        }

        /// <summary>keyword_id_list: one id per item sent, 0 where refused; failures keyed by seq: {"<seq>":{code, message}}.</summary>
        private object AddKeywords(ApiCall call)
        {
            var store = Store(call);
            var ids = new JArray();
            var failures = new JObject();
            foreach (JObject dto in List(call))
            {
                var seq = (string)dto["seq"] ?? ids.Count.ToString();
                if (!store.Groups.ContainsKey((long)dto["groupId"]))
                {
                    ids.Add(0);
                    failures.Add(seq, Failure(GroupNotExist, "group not exist"));
                }
                else if (Sensitive(dto, "word"))
                {
                    ids.Add(0);
                    failures.Add(seq, Failure(SensitiveWord, SensitiveText));
                }
                else
                {
                    var keyword = new JObject { { "id", ++_nextId }, { "groupId", dto["groupId"] }, { "tags", new JArray() } };
                    Copy(dto, keyword, new[] { "word", "price", "matchType", "url", "mUrl", "deeplink_url", "status" });
                    store.Keywords.Add(_nextId, keyword);
                    ids.Add(_nextId);
                }
            }
            return new JObject { { "keyword_id_list", ids }, { "exist_id", new JArray() }, { "failures", failures } };
        }

        /// <summary>{keyword_ids, fail_keyword_ids, affected_records, failures:{"<id>":{code, message}}}.</summary>
        private object UpdateKeywords(ApiCall call)
        {
            var store = Store(call);
            var ok = new JArray();
            var failed = new JArray();
            var failures = new JObject();
            foreach (JObject dto in List(call))
            {
                var id = (long)dto["id"];
                if (!store.Keywords.TryGetValue(id, out var keyword) || Sensitive(dto, "word"))
                {
                    failed.Add(id);
                    failures.Add(id.ToString(), keyword == null ? Failure(KeywordNotExist, "not exist") : Failure(SensitiveWord, SensitiveText));
                    continue;
                }
                Copy(dto, keyword, new[] { "word", "price", "matchType", "url", "mUrl", "deeplink_url", "status" });
                ok.Add(id);
            }
            return new JObject { { "keyword_ids", ok }, { "fail_keyword_ids", failed }, { "affected_records", ok.Count }, { "failures", failures } };
        }

        /// <summary>data {"<keyword id>":["tag", ...]}; {failures:[{id, code}]}.</summary>
        private object BindTags(ApiCall call, bool unbind)
        {
            var store = Store(call);
            var failures = new JArray();
            foreach (var pair in JObject.Parse(call["data"] ?? "{}"))
            {
                if (!long.TryParse(pair.Key, out var id) || !store.Keywords.TryGetValue(id, out var keyword))
                {
                    failures.Add(new JObject { { "id", pair.Key }, { "code", KeywordNotExist } });
                    continue;
                }
                keyword["tags"] = unbind ? new JArray() : pair.Value;
            }
            return new JObject { { "failures", failures } };
        }

        private static readonly string[] CreativeFields =
        {
            "caption", "description", "display_url", "target_url", "m_display_url", "m_target_url", "deeplink_url", "status", "attribute"
        };

        /// <summary>creative_id_list: one id per item sent, 0 where refused; failures keyed by seq: {"<seq>":{errno, message}}.</summary>
        private object AddCreatives(ApiCall call)
        {
            var store = Store(call);
            var ids = new JArray();
            var failures = new JObject();
            foreach (JObject dto in List(call))
            {
                var seq = (string)dto["seq"] ?? ids.Count.ToString();
                if (!store.Groups.ContainsKey((long)dto["ad_group_id"]) || Sensitive(dto, "caption", "description"))
                {
                    ids.Add(0);
                    failures.Add(seq, store.Groups.ContainsKey((long)dto["ad_group_id"])
                        ? Failure(SensitiveWord, SensitiveText, "errno") : Failure(GroupNotExist, "group not exist", "errno"));
                    continue;
                }
                var creative = new JObject { { "id", ++_nextId }, { "groupId", dto["ad_group_id"] } };
                Copy(dto, creative, CreativeFields);
                store.Creatives.Add(_nextId, creative);
                ids.Add(_nextId);
            }
            return new JObject { { "creative_id_list", ids }, { "failures", failures } };
        }

        /// <summary>{fail_advert_ids, affected_records, failures:[{errno, message}]} (failures in the order of fail_advert_ids).</summary>
        private object UpdateCreatives(ApiCall call)
        {
            var store = Store(call);
            var failed = new JArray();
            var failures = new JArray();
            var affected = 0;
            foreach (JObject dto in List(call))
            {
                var id = (long)dto["advertId"];
                if (!store.Creatives.TryGetValue(id, out var creative) || Sensitive(dto, "caption", "description"))
                {
                    failed.Add(id);
                    failures.Add(creative == null ? Failure(CreativeNotExist, "not exist", "errno") : Failure(SensitiveWord, SensitiveText, "errno"));
                    continue;
                }
                Copy(dto, creative, CreativeFields);
                affected++;
            }
            return new JObject { { "fail_advert_ids", failed }, { "affected_records", affected }, { "failures", failures } };
        }

        /// <summary>{success:[the items sent, with id], failures:[the items sent, with code and message]}.</summary>
        private object AddZenmeNias(ApiCall call)
        {
            var store = Store(call);
            var success = new JArray();
            var failures = new JArray();
            foreach (JObject dto in List(call))
            {
                if (!store.Groups.ContainsKey((long)dto["group_id"]) || Sensitive(dto, "Title"))
                {
                    var failure = Echo(dto);
                    failure.Merge(store.Groups.ContainsKey((long)dto["group_id"]) ? Failure(SensitiveWord, SensitiveText) : Failure(GroupNotExist, "group not exist"));
                    failures.Add(failure);
                    continue;
                }
                var zenmeNia = new JObject { { "id", ++_nextId }, { "groupId", dto["group_id"] } };
                Copy(dto, zenmeNia, new[] { "ad_type", "device_type", "Title", "status", "data" });
                store.ZenmeNias.Add(_nextId, zenmeNia);
                var done = Echo(dto);
                done["id"] = _nextId;
                success.Add(done);
            }
            return new JObject { { "success", success }, { "failures", failures } };
        }

        private object UpdateZenmeNias(ApiCall call)
        {
            var store = Store(call);
            var success = new JArray();
            var failures = new JArray();
            foreach (JObject dto in List(call))
            {
                if (!store.ZenmeNias.TryGetValue((long)dto["id"], out var zenmeNia) || Sensitive(dto, "Title"))
                {
                    var failure = Echo(dto);
                    failure.Merge(zenmeNia == null ? Failure(ZenmeNiaNotExist, "not exist") : Failure(SensitiveWord, SensitiveText));
                    failures.Add(failure);
                    continue;
                }
                Copy(dto, zenmeNia, new[] { "Title", "status", "data" });
                success.Add(Echo(dto));
            }
            return new JObject { { "success", success }, { "failures", failures } };
        }

        /// <summary>A style sent, as the replies list it: without its data, which their items' JRaw Data cannot take.</summary>
        private static JObject Echo(JObject dto)
        {
            var echo = (JObject)dto.DeepClone();
            echo.Remove("data");
            return echo;
        }

        /// <summary>Builds the task's archive at once from what the account holds now; the task id.</summary>
        private object AddTask(ApiCall call)
        {
            var store = Store(call);
            var planIds = JArray.Parse(call["plan_ids"] ?? "[]").Select(t => (long)t).ToList();
            var id = ++_nextId;
            _archives[id] = Archive(store, planIds);
            return id;
        }

        /// <summary>{id, status (2: its data file is ready), url}.</summary>
        private object GetTask(ApiCall call)
        {
            var id = long.Parse(call["task_id"] ?? "0");
            if (!_archives.TryGetValue(id, out var archive))
            {
                throw new ApiException(AccountNotExist, "no such task");
            }
            // The task reports status 2 and its url on the very first poll, because the archive
            // was built when the task was added. The platform's download tasks are polled until
            // their file is ready, so a not-yet-ready status never occurs here.
            return new JObject
            {
                { "id", id }, { "status", 2 }, { "url", _server.BaseAddress + "download/archive?task=" + id }, { "size", archive.Length }
            };
        }

        private static readonly string[] Columns =
        {
            "ID", "物料类型", "推广计划名称", "推广计划每日预算", "推广计划设备类型", "推广计划状态", "推广计划系统状态", "推广计划推广地域",
            "推广计划推广地域系数", "推广计划推广时段系数", "搜索地域意图定位", "推广计划推广时段", "移动优质流量时段投放开关", "移动优质流量时段溢价系数",
            "推广计划开始时间", "推广计划结束时间", "移动搜索出价比例", "计划否定关键词", "计划精确否定关键词", "计划类型",
            "推广组名称", "推广组出价", "推广组状态", "推广组系统状态", "推广组创意配图", "推广组投放业务", "组否定关键词", "组精确否定关键词",
            "关键词", "关键词匹配模式", "关键词出价", "关键词状态", "关键词系统状态", "关键词移动系统状态", "关键词质量度", "关键词移动质量度",
            "链接网址", "关键词移动链接网址", "应用调起网址", "标签",
            "创意标题", "创意描述1", "创意描述2", "创意状态", "创意系统状态", "创意移动系统状态", "创意偏好", "显示网址", "创意移动显示网址", "创意移动链接网址",
            "凤舞数据", "拒绝原因", "移动拒绝原因"
        };

        /// <summary>A zip holding material.csv (UTF-8): the plans asked for (all when none) and everything under them.</summary>
        private static byte[] Archive(MaterialStore store, ICollection<long> planIds)
        {
            var csv = new StringBuilder();
            csv.AppendLine(string.Join(",", Columns));
            foreach (var plan in store.Plans.Values.Where(p => planIds.Count == 0 || planIds.Contains((long)p["id"])))
            {
                var planRow = new Dictionary<string, string>
                {
                    ["推广计划名称"] = (string)plan["title"]
                };
                var row = new Dictionary<string, string>(planRow)
                {
                    ["ID"] = (string)plan["id"], ["物料类型"] = "1", ["推广计划每日预算"] = (string)plan["exp_amt"], ["推广计划设备类型"] = (string)plan["device"],
                    ["推广计划状态"] = StatusOf(plan).ToString(), ["推广计划系统状态"] = StatusOf(plan) == 1 ? "1" : "2", ["推广计划推广地域"] = (string)plan["region"],
                    ["推广计划推广地域系数"] = (string)plan["AdPlanAreaRatio"], ["推广计划推广时段系数"] = (string)plan["PlanServiceRatio"],
                    ["搜索地域意图定位"] = (string)plan["is_search_location"], ["推广计划推广时段"] = (string)plan["schedule"],
                    ["移动优质流量时段投放开关"] = (string)plan["mobileHighQualitySwitch"], ["移动优质流量时段溢价系数"] = (string)plan["mobileHighQualityPremium"],
                    ["推广计划开始时间"] = (string)plan["start_date"], ["推广计划结束时间"] = (string)plan["end_date"], ["计划类型"] = (string)plan["type"],
                    ["移动搜索出价比例"] = (string)JObject.Parse((string)plan["ad_ext_type"] ?? "{}").SelectToken("mobile.percent")
                };
                Negativewords((string)plan["negativewords"], row, "计划否定关键词", "计划精确否定关键词");
                Write(csv, row);
                foreach (var group in store.Groups.Values.Where(g => (long)g["planId"] == (long)plan["id"]))
                {
                    var groupRow = new Dictionary<string, string>(planRow) { ["推广组名称"] = (string)group["title"] };
                    row = new Dictionary<string, string>(groupRow)
                    {
                        ["ID"] = (string)group["id"], ["物料类型"] = "2", ["推广组出价"] = (string)group["price"], ["推广组状态"] = StatusOf(group).ToString(),
                        ["推广组系统状态"] = StatusOf(group) == 1 ? "1" : "2", ["推广组投放业务"] = (string)group["industry_tags"],
                        ["推广组创意配图"] = ((JArray)group["pictures"]).Count == 0 ? "" : group["pictures"].ToString(Formatting.None)
                    };
                    Negativewords((string)group["negativeWords"], row, "组否定关键词", "组精确否定关键词");
                    Write(csv, row);
                    var groupId = (long)group["id"];
                    foreach (var keyword in store.Keywords.Values.Where(k => (long)k["groupId"] == groupId))
                    {
                        // Quality scores are a fixed 3, on PC and mobile alike, for every keyword.
                        // The platform rates each keyword on its own.
                        Write(csv, new Dictionary<string, string>(groupRow)
                        {
                            ["ID"] = (string)keyword["id"], ["物料类型"] = "4", ["关键词"] = (string)keyword["word"], ["关键词匹配模式"] = (string)keyword["matchType"],
                            ["关键词出价"] = (string)keyword["price"], ["关键词状态"] = StatusOf(keyword).ToString(), ["关键词系统状态"] = StatusOf(keyword) == 1 ? "1" : "2",
                            ["关键词移动系统状态"] = StatusOf(keyword) == 1 ? "1" : "2", ["关键词质量度"] = "3", ["关键词移动质量度"] = "3",
                            ["链接网址"] = (string)keyword["url"], ["关键词移动链接网址"] = (string)keyword["mUrl"], ["应用调起网址"] = (string)keyword["deeplink_url"],
                            ["标签"] = string.Join(",", ((JArray)keyword["tags"]).Select(t => (string)t))
                        });
                    }
                    foreach (var creative in store.Creatives.Values.Where(c => (long)c["groupId"] == groupId))
                    {
                        var descriptions = ((string)creative["description"] ?? "").Split(new[] { "^^" }, 2, StringSplitOptions.None);
                        Write(csv, new Dictionary<string, string>(groupRow)
                        {
                            ["ID"] = (string)creative["id"], ["物料类型"] = "3", ["创意标题"] = (string)creative["caption"], ["创意描述1"] = descriptions[0],
                            ["创意描述2"] = descriptions.Length > 1 ? descriptions[1] : "", ["创意状态"] = StatusOf(creative).ToString(),
                            ["创意系统状态"] = StatusOf(creative) == 1 ? "1" : "2", ["创意移动系统状态"] = StatusOf(creative) == 1 ? "1" : "2",
                            ["创意偏好"] = (string)creative["attribute"], ["显示网址"] = (string)creative["display_url"], ["链接网址"] = (string)creative["target_url"],
                            ["创意移动显示网址"] = (string)creative["m_display_url"], ["创意移动链接网址"] = (string)creative["m_target_url"],
                            ["应用调起网址"] = (string)creative["deeplink_url"]
                        });
                    }
                    foreach (var zenmeNia in store.ZenmeNias.Values.Where(z => (long)z["groupId"] == groupId))
                    {
                        // The style's fields as the client reads them: status as its description text.
                        var data = new JObject
                        {
                            { "title", zenmeNia["Title"] }, { "device_type", zenmeNia["device_type"] }, { "ad_type", zenmeNia["ad_type"] },
                            { "status", StatusOf(zenmeNia) == 1 ? "启用" : "暂停" }, { "audit_status", StatusOf(zenmeNia) == 1 ? "有效" : "暂停投放" }, { "data", (zenmeNia["data"] ?? new JObject()).ToString(Formatting.None) }
                        };
                        Write(csv, new Dictionary<string, string>(groupRow)
                        {
                            ["ID"] = (string)zenmeNia["id"], ["物料类型"] = "13", ["凤舞数据"] = data.ToString(Formatting.None)
                        });
                    }
                }
            }
            using (var stream = new MemoryStream())
            {
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                using (var writer = new StreamWriter(zip.CreateEntry("material.csv").Open(), new UTF8Encoding(false)))
                {
                    writer.Write(csv.ToString());
                }
                return stream.ToArray();
            }
        }

        /// <summary>{"phrase":[...],"exact":[...]} as the two ';'-separated columns.</summary>
        internal static void Negativewords(string json, Dictionary<string, string> row, string phraseColumn, string exactColumn)
        {
            var words = string.IsNullOrEmpty(json) ? new JObject() : JObject.Parse(json);
            row[phraseColumn] = string.Join(";", (words["phrase"] ?? new JArray()).Select(w => (string)w));
            row[exactColumn] = string.Join(";", (words["exact"] ?? new JArray()).Select(w => (string)w));
        }

        private static void Write(StringBuilder csv, Dictionary<string, string> row)
        {
            csv.AppendLine(string.Join(",", Columns.Select(c => row.TryGetValue(c, out var v) && v != null ? "\"" + v.Replace("\"", "\"\"") + "\"" : "")));
        }
    }
}

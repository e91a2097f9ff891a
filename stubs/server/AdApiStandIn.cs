// Stand-in for the ad platform's API that EvroVo's DianjingService calls: POST /eapi/<service>/<action>
// with form fields (lists as JSON text), signed with md5(sorted "k=v" + salt), answered with
// {"errno":..,"data":..,"message":..}. Holds seed accounts, CRM and passport sessions, the client's
// version manifest, the error-code table and the PVs it receives (GET /_debug/pv gives them back).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvroVo.StandIn.Server
{
    public class AdAccount
    {
        public long Id;
        public string UserName;
        public int Industry = 1;
        public string CompanyName;
        public string CompanyAddress = "";
        public int AreaId = 1;
        public string Website;
        public string AllowWebsite = "";
        public string MobileAllowWebsite = "";
        public decimal Balance = 5000m;
        public decimal Budget = 100m;
        public string Ips = "[]";
        public int IpExcludeLimit = 20;
        public string LoginSource = "crm";
        public string CrmRoleId;
    }

    public class CrmAdvisor
    {
        public string UserName;
        public string Md5Password;
        public string AdvisorId;
        public List<long> AccountIds = new List<long>();
    }

    public class ApiException : Exception
    {
        public ApiException(int errno, string message = "") : base(message)
        {
            Errno = errno;
        }

        public int Errno { get; }
    }

    /// <summary>One call: its form fields, the accounts its session may act for, and its user.</summary>
    public class ApiCall
    {
        public Dictionary<string, string> Form;
        public ICollection<long> AccountIds;
        public AdAccount Account;
        public PassportSession Passport;

        public string this[string key] => Form.TryGetValue(key, out var value) ? value : null;
    }

    public partial class AdApiStandIn
    {
        private const int ReqExpire = 10010, ParamCallId = 90006, ParamSignature = 90007, PermUserData = 90003,
            InvalidAccessToken = 80102, AccountNotExist = 20301, PasswordWrong = 5009, BudgetBelowMini = 20501,
            ExcludeIpMax = 20102, ExcludeIpWrong = 20104;

        private readonly StandInServer _server;
        private readonly PassportStandIn _passport;
        private readonly object _lock = new object();
        private readonly Dictionary<long, AdAccount> _accounts = new Dictionary<long, AdAccount>();
        private readonly Dictionary<string, CrmAdvisor> _advisors = new Dictionary<string, CrmAdvisor>(StringComparer.OrdinalIgnoreCase);
        // token -> (account id, salt) of a CRM sign-in
        private readonly Dictionary<string, Tuple<long, string>> _tokens = new Dictionary<string, Tuple<long, string>>();
        private readonly HashSet<string> _callIds = new HashSet<string>();
        private readonly List<JToken> _pvs = new List<JToken>();

        public AdApiStandIn(StandInServer server, PassportStandIn passport)
        {
            _server = server;
            _passport = passport;
            foreach (var account in new[]
            {
                new AdAccount { Id = 1001, UserName = "crm_demo_a", CompanyName = "演示公司甲", Website = "a.demo.test" },
                new AdAccount { Id = 1002, UserName = "crm_demo_b", CompanyName = "演示公司乙", Website = "b.demo.test", CrmRoleId = "7" },
                new AdAccount { Id = 2001, UserName = "dj_demo", CompanyName = "演示公司丙", Website = "c.demo.test", LoginSource = "passport" }
            })
            {
                _accounts.Add(account.Id, account);
            }
            var advisor = new CrmAdvisor { UserName = "crm_demo", Md5Password = PassportStandIn.Md5("123456"), AdvisorId = "9001" };
            advisor.AccountIds.AddRange(new long[] { 1001, 1002 });
            _advisors.Add(advisor.UserName, advisor);

            Map(server, "crm/login", true, CrmLogin);
            Map(server, "account/saltCode", false, SaltCode);
            Map(server, "account/einfo", false, Einfo);
            Map(server, "account/regionList", false, c => Regions);
            Map(server, "account/info", false, AccountInfo);
            Map(server, "account/updateBudget", false, UpdateBudget);
            Map(server, "account/updateExcludeIp", false, UpdateExcludeIp);
            Map(server, "report/account", false, c => AccountReport(c));
            Map(server, "report/campaign", false, c => IdReport(c, "ad_plan_id"));
            Map(server, "report/group", false, c => IdReport(c, "ad_group_id"));
            Map(server, "report/creative", false, c => IdReport(c, "ad_advert_id"));
            Map(server, "report/keyword", false, c => IdReport(c, "ad_keyword_id"));
            Map(server, "client/checkVersion", true, c => Version);
            Map(server, "client/noticeList", true, c => Notices);
            Map(server, "client/errorCodeList", true, c => new JObject { { "list", ErrorCodes } });
            Map(server, "client/savePv", true, SavePv);
            MapReferenceData(server);
            MapRanking(server);
            MapUploads(server);
            MapBookReports(server);
            server.Map("/_debug/pv", context => StandInServer.Reply(context, 200, JsonConvert.SerializeObject(Pvs), "application/json"));
        }

        /// <summary>What client/checkVersion answers: version_num, md5_sign, url, intro, enable_skip.</summary>
        public JObject Version { get; set; } = new JObject
        {
            { "version_num", "1.0.0.0" }, { "md5_sign", "" }, { "url", "" }, { "intro", "" }, { "enable_skip", 3 }
        };

        public JArray Notices { get; } = new JArray
        {
            new JObject { { "id", 1 }, { "title", "欢迎使用" }, { "content", "本地替身服务" }, { "url", "" }, { "create_time", "2020-01-01 00:00:00" } }
        };

        public JArray ErrorCodes { get; } = new JArray
        {
            new JObject { { "id", 5009 }, { "description", "password wrong" }, { "client_description", "用户名或密码错误" } },
            new JObject { { "id", 20501 }, { "description", "budget below minimum" }, { "client_description", "预算须为0，或不低于30元且为10的整数倍" } },
            new JObject { { "id", 80102 }, { "description", "invalid access token" }, { "client_description", "登录已失效，请重新登录" } }
        };

        /// <summary>China's regions: areacode, areaname, arealevel, parentareacode.</summary>
        public JArray Regions { get; } = new JArray(new[]
        {
            new object[] { 1, "北京", 1, 0 }, new object[] { 101, "北京市", 2, 1 },
            new object[] { 2, "上海", 1, 0 }, new object[] { 201, "上海市", 2, 2 },
            new object[] { 3, "广东", 1, 0 }, new object[] { 301, "广州", 2, 3 }, new object[] { 302, "深圳", 2, 3 }
        }.Select(r => new JObject { { "areacode", (int)r[0] }, { "areaname", (string)r[1] }, { "arealevel", (int)r[2] }, { "parentareacode", (int)r[3] } }));

        /// <summary>The client's identifier ("from") and the secret anonymous calls are signed with.</summary>
        public string ClientFrom { get; set; } = "evrovo_client";

        public string ClientSecret { get; set; } = "standin_client_secret";

        /// <summary>Every PV received, oldest first.</summary>
        public IList<JToken> Pvs
        {
            get
            {
                lock (_lock)
                {
                    return _pvs.ToList();
                }
            }
        }

        public AdAccount FindAccount(long id)
        {
            lock (_lock)
            {
                return _accounts.TryGetValue(id, out var account) ? account : null;
            }
        }

        public static Dictionary<string, string> ParseForm(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (var pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split(new[] { '=' }, 2);
                form[WebUtility.UrlDecode(kv[0])] = WebUtility.UrlDecode(kv.Length > 1 ? kv[1] : "");
            }
            return form;
        }

        internal void Map(StandInServer server, string resource, bool anonymous, Func<ApiCall, object> handler)
        {
            server.Map("/eapi/" + resource, context =>
            {
                JObject reply;
                try
                {
                    var call = Open(context.Request, anonymous);
                    object data;
                    lock (_lock)
                    {
                        data = handler(call);
                    }
                    reply = new JObject { { "errno", 0 }, { "data", data == null ? null : JToken.FromObject(data) }, { "message", "" } };
                }
                catch (ApiException e)
                {
                    reply = new JObject { { "errno", e.Errno }, { "data", null }, { "message", e.Message } };
                }
                StandInServer.Reply(context, 200, reply.ToString(Formatting.None), "application/json");
            });
        }

        /// <summary>Checks timestamp, call_id, session and signature, and finds the call's account.</summary>
        private ApiCall Open(HttpListenerRequest request, bool anonymous)
        {
            var call = new ApiCall { Form = CreativeStandIn.ReadForm(request) };
            if (!long.TryParse(call["timestamp"], out var timestamp) || Math.Abs(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - timestamp) > 600)
            {
                throw new ApiException(ReqExpire, "request expired");
            }
            lock (_lock)
            {
                if (string.IsNullOrEmpty(call["call_id"]) || !_callIds.Add(call["call_id"]))
                {
                    throw new ApiException(ParamCallId, "Invalid/Used call_id parameter");
                }
            }

            string salt = null;
            if (!anonymous)
            {
                Tuple<long, string> token = null;
                lock (_lock)
                {
                    if (call["token"] != null && _tokens.TryGetValue(call["token"], out token))
                    {
                        call.AccountIds = new[] { token.Item1 };
                        salt = token.Item2;
                    }
                }
                if (token == null)
                {
                    call.Passport = _passport.Session(request.Cookies["Q"]?.Value, request.Cookies["T"]?.Value);
                    if (call.Passport == null)
                    {
                        throw new ApiException(InvalidAccessToken, "Invalid access Token");
                    }
                    call.AccountIds = call.Passport.User.AccountIds;
                    salt = call.Passport.Salt;
                }
            }

            var signed = new StringBuilder();
            foreach (var key in call.Form.Keys.Where(k => k != "sig").OrderBy(k => k, StringComparer.Ordinal))
            {
                signed.Append(key).Append('=').Append(call.Form[key]);
            }
            signed.Append(salt ?? ClientSecret);
            if (call["from"] != ClientFrom || !string.Equals(PassportStandIn.Md5(signed.ToString()), call["sig"], StringComparison.OrdinalIgnoreCase))
            {
                throw new ApiException(ParamSignature, "Incorrect signature");
            }

            if (!anonymous && long.TryParse(call["user_id"], out var userId))
            {
                if (!call.AccountIds.Contains(userId))
                {
                    throw new ApiException(PermUserData, "No permission to access user data !");
                }
                lock (_lock)
                {
                    call.Account = _accounts[userId];
                }
            }
            return call;
        }

        private static AdAccount Required(ApiCall call)
        {
            if (call.Account == null)
            {
                throw new ApiException(AccountNotExist, "user_id missing");
            }
            return call.Account;
        }

        private static string NewSecret()
        {
            return Guid.NewGuid().ToString("N");
        }

        private object CrmLogin(ApiCall call)
        {
            if (call["username"] == null || !_advisors.TryGetValue(call["username"], out var advisor))
            {
                throw new ApiException(AccountNotExist, "用户不存在");
            }
            if (!string.Equals(advisor.Md5Password, call["passwd"], StringComparison.OrdinalIgnoreCase))
            {
                throw new ApiException(PasswordWrong, "密码错误");
            }
            var list = new JArray();
            foreach (var id in advisor.AccountIds)
            {
                var account = _accounts[id];
                string token = NewSecret(), salt = NewSecret();
                _tokens[token] = Tuple.Create(id, salt);
                var item = new JObject
                {
                    // The client reads every field but id as a string.
                    { "id", id }, { "user_name", account.UserName }, { "token", token }, { "saltCode", salt },
                    { "advisor_id", advisor.AdvisorId }, { "area_id", account.AreaId.ToString() }, { "login_source", account.LoginSource }
                };
                if (account.CrmRoleId != null)
                {
                    item.Add("crm_role_id", account.CrmRoleId);
                }
                list.Add(item);
            }
            return list;
        }

        private object SaltCode(ApiCall call)
        {
            if (call.Passport == null)
            {
                throw new ApiException(InvalidAccessToken, "passport session required");
            }
            return call.Passport.Salt ?? (call.Passport.Salt = NewSecret());
        }

        private object Einfo(ApiCall call)
        {
            var user = _passport.FindUser(call["access_uid"]);
            if (user == null || call.Passport == null || call.Passport.User != user)
            {
                throw new ApiException(PermUserData, "No permission to access user data !");
            }
            return new JArray(user.AccountIds.Select(id => _accounts[id]).Select(a => new JObject
            {
                { "id", a.Id }, { "user_name", a.UserName }, { "area_id", a.AreaId.ToString() }, { "login_source", a.LoginSource }
            }));
        }

        private object AccountInfo(ApiCall call)
        {
            var a = Required(call);
            return new JObject
            {
                { "user_name", a.UserName }, { "user_industry", a.Industry }, { "company_name", a.CompanyName },
                { "company_address", a.CompanyAddress }, { "is_medical", 0 }, { "is_ocpc", 0 }, { "is_advert_murl_white", 1 },
                { "ip_exclude_limit", a.IpExcludeLimit }, { "is_deeplink", 0 }, { "plan_device_type", 0 }, { "balance", a.Balance },
                { "quota_dianjing", a.Budget }, { "ips", a.Ips }, { "website", a.Website }, { "allowwebsite", a.AllowWebsite },
                { "mobile_allowwebsite", a.MobileAllowWebsite }, { "area_id", a.AreaId }, { "star_level", 3 }, { "industry_tags_access", 0 }
            };
        }

        private object UpdateBudget(ApiCall call)
        {
            var a = Required(call);
            if (!decimal.TryParse(call["budget"], out var budget) || !(budget == 0 || (budget >= 30 && budget % 10 == 0)))
            {
                throw new ApiException(BudgetBelowMini, "budget must be 0, or at least 30 and a multiple of 10");
            }
            a.Budget = budget;
            return null;
        }

        private object UpdateExcludeIp(ApiCall call)
        {
            var a = Required(call);
            JArray ips;
            try
            {
                ips = JArray.Parse(call["ips"] ?? "[]");
            }
            catch (JsonException)
            {
                throw new ApiException(ExcludeIpWrong, "ips must be a JSON array");
            }
            if (ips.Count > a.IpExcludeLimit)
            {
                throw new ApiException(ExcludeIpMax, "too many ips");
            }
            a.Ips = ips.ToString(Formatting.None);
            return null;
        }

        private object SavePv(ApiCall call)
        {
            _pvs.AddRange(JArray.Parse(call["list"] ?? "[]"));
            return null;
        }

        /// <summary>
        /// The account's consumption from start_date to end_date: one row per day (group_by_day=1,
        /// with create_date) or one row in all.
        /// </summary>
        private object AccountReport(ApiCall call)
        {
            var a = Required(call);
            var days = Days(call);
            var device = Device(call);
            if (call["group_by_day"] == "1")
            {
                return new JArray(days.Select(d => Row(Stats("account:" + a.Id, new[] { d }, device), d)));
            }
            return new JArray(Row(Stats("account:" + a.Id, days, device), null));
        }

        /// <summary>The report of the ids sent, keyed by id, each row naming its id under idKey.</summary>
        private object IdReport(ApiCall call, string idKey)
        {
            var a = Required(call);
            var days = Days(call);
            var device = Device(call);
            var ids = JArray.Parse(call["ids"] ?? "[]").Select(t => (long)t).Distinct();
            if (call["group_by_day"] == "1")
            {
                return new JArray(ids.SelectMany(id => days.Select(d =>
                {
                    var row = Row(Stats(idKey + ":" + a.Id + ":" + id, new[] { d }, device), d);
                    row.AddFirst(new JProperty(idKey, id));
                    return row;
                })));
            }
            var result = new JObject();
            foreach (var id in ids)
            {
                var row = Row(Stats(idKey + ":" + a.Id + ":" + id, days, device), null);
                row.AddFirst(new JProperty(idKey, id));
                result.Add(id.ToString(), row);
            }
            return result;
        }

        private static List<DateTime> Days(ApiCall call)
        {
            if (!DateTime.TryParse(call["start_date"], out var start) || !DateTime.TryParse(call["end_date"], out var end) || end < start)
            {
                throw new ApiException(100101, "start_date/end_date");
            }
            var days = new List<DateTime>();
            for (var d = start.Date; d <= end.Date; d = d.AddDays(1))
            {
                days.Add(d);
            }
            return days;
        }

        /// <summary>0 all devices, 3 computers, 4 mobiles.</summary>
        private static int[] Device(ApiCall call, string field = "device")
        {
            switch (call[field])
            {
                case "3": return new[] { 3 };
                case "4": return new[] { 4 };
                default: return new[] { 3, 4 };
            }
        }

        /// <summary>Views, clicks and costs of one thing over days and devices; the same inputs always give the same figures.</summary>
        public static Tuple<long, long, decimal> Stats(string key, IEnumerable<DateTime> days, int[] devices)
        {
            long views = 0, clicks = 0;
            decimal costs = 0;
            foreach (var day in days)
            {
                foreach (var device in devices)
                {
                    // Unlike a real report, which reflects traffic actually served, these figures
                    // are made up from a hash of the key, day and device. Any account, id or date
                    // range therefore gets nonzero views, clicks and costs, even an id that was
                    // never created, and asking again gives the same numbers.
                    uint h = 2166136261;
                    foreach (var c in key + "|" + day.ToString("yyyyMMdd") + "|" + device)
                    {
                        h = (h ^ c) * 16777619;
                    }
                    long v = 100 + h % 900, k = v * (1 + (h >> 10) % 9) / 100;
                    views += v;
                    clicks += k;
                    costs += k * (0.5m + (h >> 20) % 150 / 100m);
                }
            }
            return Tuple.Create(views, clicks, costs);
        }

        private static JObject Row(Tuple<long, long, decimal> stats, DateTime? day)
        {
            var row = new JObject
            {
                { "costs", stats.Item3 }, { "views", stats.Item1 }, { "clicks", stats.Item2 },
                { "avg_cost", stats.Item2 == 0 ? 0 : Math.Round(stats.Item3 / stats.Item2, 2) },
                { "click_rate", stats.Item1 == 0 ? 0 : Math.Round((decimal)stats.Item2 / stats.Item1, 4) }
            };
            if (day.HasValue)
            {
                row.Add("create_date", day.Value.ToString("yyyy-MM-dd"));
            }
            return row;
        }
    }
}

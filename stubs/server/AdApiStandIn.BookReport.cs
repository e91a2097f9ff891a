// Stand-in for the ad platform's booked reports that EvroVo's reports page calls through
// BookReportService: bookreport/add keeps a booking as a main task with one task, bookreport/list
// gives a main task's tasks (a task is finished on the first list after its add),
// bookreport/downloadKey gives a finished task's file address, and the file itself (GET
// /bookreport/file?key=...): a CSV of the account's figures (Stats, as report/* gives them) for the
// level, devices and dates booked, summed or day by day.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace EvroVo.StandIn.Server
{
    public partial class AdApiStandIn
    {
        private const int ReportParameter = 90201, ReportReady = 1, ReportSuccess = 2;

        private int _lastMainTask;

        /// <summary>The booked tasks by task id: the client's fields and the account, level, devices and dates.</summary>
        public Dictionary<int, JObject> BookedReports { get; } = new Dictionary<int, JObject>();

        private void MapBookReports(StandInServer server)
        {
            ErrorCodes.Add(new JObject { { "id", ReportParameter }, { "description", "parameter error" }, { "client_description", "参数错误：不提供该类型或层级的报告，或报告尚未生成" } });
            Map(server, "bookreport/add", false, AddBookReport);
            Map(server, "bookreport/list", false, BookReportList);
            Map(server, "bookreport/downloadKey", false, BookReportKey);
            server.Map("/bookreport/file", context =>
            {
                string csv;
                lock (_lock)
                {
                    var task = BookedReports.Values.FirstOrDefault(t => (string)t["file"] == context.Request.QueryString["key"] && (int)t["status"] == ReportSuccess);
                    csv = task == null ? null : ReportCsv(task);
                }
                if (csv == null)
                {
                    StandInServer.Reply(context, 404, "no such report", "text/plain");
                    return;
                }
                StandInServer.Reply(context, 200, "\uFEFF" + csv, "text/csv");
            });
        }

        /// <summary>The item keys (and names) of a level: the account (1), its plans (2), groups (3) or keywords (5).</summary>
        private IEnumerable<Tuple<string, string>> ReportItems(AdAccount a, int level)
        {
            switch (level)
            {
                case 1: return new[] { Tuple.Create((string)null, "account:" + a.Id) };
                case 2: return Material(a).Plans.Values.Select(p => Tuple.Create((string)p["title"], "ad_plan_id:" + a.Id + ":" + p["id"]));
                case 3: return Material(a).Groups.Values.Select(g => Tuple.Create((string)g["title"], "ad_group_id:" + a.Id + ":" + g["id"]));
                case 5: return Material(a).Keywords.Values.Select(k => Tuple.Create((string)k["word"], "ad_keyword_id:" + a.Id + ":" + k["id"]));
                default: return null;
            }
        }

        /// <summary>Books a data report (report_type 1) of a level the figures are kept for.</summary>
        private object AddBookReport(ApiCall call)
        {
            var a = Required(call);
            Days(call);
            if (call["report_type"] != "1" || ReportItems(a, int.TryParse(call["query_ceng"], out var level) ? level : 0) == null)
            {
                throw new ApiException(ReportParameter, "report_type/query_ceng not served");
            }
            var main = ++_lastMainTask;
            var now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            BookedReports[main * 10 + 1] = new JObject
            {
                { "id", main * 10 + 1 }, { "main_task_id", main }, { "task_id", main * 10 + 1 }, { "ad_user_id", a.Id }, { "baogao_name", call["name"] },
                { "baogao_name_ceng", call["query_ceng"] }, { "baogao_name_baogao", call["report_type"] }, { "time_range", call["date_range"] },
                { "status", ReportReady }, { "key", "" }, { "create_date", now }, { "update_time", now }, { "query_ceng", level },
                { "group_day", call["group_day"] }, { "source_type", call["source_type"] }, { "start_date", call["start_date"] }, { "end_date", call["end_date"] }
            };
            return new JObject { { "main_task_id", main }, { "task_id", main * 10 + 1 } };
        }

        /// <summary>The account's tasks of main_task_id; a ready one is finished now, its file keyed.</summary>
        private object BookReportList(ApiCall call)
        {
            var a = Required(call);
            var tasks = BookedReports.Values.Where(t => (long)t["ad_user_id"] == a.Id && (string)t["main_task_id"] == call["main_task_id"]).ToList();
            foreach (var task in tasks.Where(t => (int)t["status"] == ReportReady))
            {
                task["status"] = ReportSuccess;
                task["file"] = NewSecret();
                task["key"] = _server.BaseAddress + "bookreport/file?key=" + task["file"];
                task["update_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            return new JArray(tasks);
        }

        /// <summary>A finished task of the account, its key the file's address.</summary>
        private object BookReportKey(ApiCall call)
        {
            var a = Required(call);
            if (!BookedReports.TryGetValue(int.TryParse(call["task_id"], out var id) ? id : 0, out var task) || (long)task["ad_user_id"] != a.Id
                || (int)task["status"] != ReportSuccess)
            {
                throw new ApiException(ReportParameter, "task_id not finished");
            }
            return task;
        }

        /// <summary>
        /// One line per item (per item and day when group_day is 1): 日期, 账户, the item's name
        /// below the account level, 展示, 点击, 消费.
        /// </summary>
        private string ReportCsv(JObject task)
        {
            var a = _accounts[(long)task["ad_user_id"]];
            var level = (int)task["query_ceng"];
            var byDay = (string)task["group_day"] == "1";
            var call = new ApiCall { Form = task.Properties().ToDictionary(p => p.Name, p => (string)p.Value) };
            var days = Days(call);
            var devices = Device(call, "source_type");
            var csv = new StringBuilder((byDay ? "日期," : "") + "账户," + (level == 1 ? "" : "名称,") + "展示,点击,消费\r\n");
            foreach (var item in ReportItems(a, level))
            {
                foreach (var span in byDay ? days.Select(d => new[] { d }) : new[] { days.ToArray() })
                {
                    var stats = Stats(item.Item2, span, devices);
                    csv.Append(byDay ? span[0].ToString("yyyy-MM-dd") + "," : "").Append(a.UserName).Append(',').Append(item.Item1 == null ? "" : item.Item1 + ",")
                        .Append(stats.Item1).Append(',').Append(stats.Item2).Append(',').Append(stats.Item3.ToString("0.00", CultureInfo.InvariantCulture)).Append("\r\n");
                }
            }
            return csv.ToString();
        }
    }
}

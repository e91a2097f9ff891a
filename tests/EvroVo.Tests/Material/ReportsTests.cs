/*
 * Books two reports through the reports view model, downloads each one, and checks the listed
 * entries and the text of every stored report file against figures recomputed from the server's
 * statistics. The DataDomain body returns one string array: first the listed reports, then the
 * contents of each stored file, in the order the assertion expects.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models;
using EvroVo.Module.Material.ViewModels;
using EvroVo.StandIn.Server;
using EvroVo.Tests.Data;
using EvroVo.Tests.Service;
using Prism.Events;
using Xunit;

namespace EvroVo.Tests.Material
{
    /// <summary>
    /// The reports page's view model over the stand-in: bookings listed with their statuses, and
    /// their files downloaded into the report folder. Runs in a DataDomain, signed in as 1002.
    /// </summary>
    [Collection("Global")]
    public class ReportsTests : IClassFixture<StandInFixture>
    {
        private readonly StandInFixture fixture;

        public ReportsTests(StandInFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void TwoBookedReportsAreListedFinishedAndDownloadedWithTheirRows()
        {
            string[] r;
            using (var world = new DataDomain())
            {
                r = (string[])world.Run(() =>
                {
                    SyncTests.SignIn();
                    // Points the report folder at the test's base directory, so the downloads have
                    // a folder that exists.
                    SettingModel.Current.ReportPath = AppDomain.CurrentDomain.BaseDirectory;
                    var vm = new EffectManageViewModel(new EventAggregator());
                    vm.SelectedQueryCeng = QueryCengEnum.AdPlan;
                    // Each booking is awaited before the next one starts. The expected list shows
                    // the later product booking first.
                    vm.BookCmd.ExecuteAsync(null).Wait();
                    vm.SelectedQueryCeng = QueryCengEnum.Product;
                    vm.SelectedGroupDay = GroupDay.Day;
                    vm.BookCmd.ExecuteAsync(null).Wait();
                    foreach (var item in vm.Reports)
                    {
                        vm.DownloadCmd.ExecuteAsync(item).Wait();
                    }
                    // The files are read back through the repository's stored entries, so the
                    // check covers what was saved and not only what the view model lists.
                    var stored = DBContext.GetRepository<IBookReportRepository>().FindItemsAsync(SyncTests.User).Result;
                    return vm.Reports.Select(i => $"{i.Report.Name} {i.Report.DateRange} {i.StatusText}")
                        .Concat(stored.Select(p => File.ReadAllText(p.FilePath))).ToArray();
                });
            }

            // The last seven days, oldest first: i = 1 gives today minus 7, and i = 7 gives
            // yesterday.
            var days = Enumerable.Range(1, 7).Select(i => DateTime.Today.AddDays(i - 8)).ToArray();
            Func<string, DateTime[], string> figures = (key, span) =>
            {
                // Item1, Item2 and Item3 are views, clicks and cost. Cost is written with two
                // decimals and an invariant-culture dot, and each line ends with CRLF.
                var stats = AdApiStandIn.Stats(key, span, new[] { 3, 4 });
                return $"{stats.Item1},{stats.Item2},{stats.Item3.ToString("0.00", CultureInfo.InvariantCulture)}\r\n";
            };
            var range = $"{days[0]:yyyy-MM-dd}~{days[6]:yyyy-MM-dd}";
            // The day-grouped report has one line per day for the account. The total report has
            // one line per plan of account 1002, summed over all seven days.
            Assert.Equal(new[]
            {
                $"基础报告-数据报告-产品线-分日 {range} 生成成功", $"基础报告-数据报告-推广计划-合计 {range} 生成成功",
                "日期,账户,展示,点击,消费\r\n" + string.Concat(days.Select(d => $"{d:yyyy-MM-dd},crm_demo_b," + figures("account:1002", new[] { d }))),
                "账户,名称,展示,点击,消费\r\n" + string.Concat(fixture.Server.Material.For(1002).Plans.Values.Select(p => $"crm_demo_b,{p["title"]}," + figures("ad_plan_id:1002:" + p["id"], days)))
            }, r);
        }
    }
}

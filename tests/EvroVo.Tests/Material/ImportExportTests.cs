/*
 * Tests the CSV export and both import modes over a signed-in account's store, each test in its
 * own DataDomain. The helpers insert a downloaded plan, groups with server IDs, keywords and
 * creatives through the repositories. ExportViewModel.WriteCsv writes the chosen plans and groups
 * to a file that is read back and split on commas. ImportViewModel.Import reads a GBK file, writes
 * a result file with a status for each row, and returns a pair of counts. Results leave the
 * DataDomain as an object array and are asserted outside it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models;
using EvroVo.Module.Material.ViewModels;
using EvroVo.Tests.Data;
using Prism.Events;
using Xunit;

namespace EvroVo.Tests.Material
{
    /// <summary>
    /// The export's CSV layout read back row by row, and an import of a filled-in template.
    /// Each test runs in a DataDomain of its own, signed in as one account.
    /// </summary>
    public class ImportExportTests
    {
        /// <summary>
        /// The async insert is waited on, so the plan is stored before its local ID is used by
        /// groups.
        /// </summary>
        private static AdPlan Plan(string title)
        {
            var plan = PlansGroupsTests.Downloaded(title, 100);
            DBContext.GetRepository<IAdPlanRepository>().InsertAsync(plan).Wait();
            return plan;
        }

        /// <summary>
        /// A group holds the plan's local and server IDs plus its own server ID, with LocalStatus
        /// 0. That server ID is what the export writes in the ID column.
        /// </summary>
        private static AdGroup Group(AdPlan plan, string title, long groupId)
        {
            var group = new AdGroup { AdUserID = PlansGroupsTests.User, AdPlanLocalID = plan.ID, AdPlanID = plan.AdPlanID, AdGroupID = groupId, Title = title, Price = 1m, LocalStatus = 0 };
            DBContext.GetRepository<IAdGroupRepository>().Insert(group);
            return group;
        }

        /// <summary>
        /// Keywords, and creatives below, link to their group and plan only by local IDs.
        /// </summary>
        private static void Keyword(AdGroup group, string word)
        {
            DBContext.GetRepository<IAdSearchKeywordsRepository>().Insert(new AdSearchKeywords { AdUserID = PlansGroupsTests.User, AdPlanLocalID = group.AdPlanLocalID, AdGroupLocalID = group.ID, Keyword = word, Url = "http://a.example", LocalStatus = 0 });
        }

        private static void Creative(AdGroup group, string caption)
        {
            DBContext.GetRepository<IAdAdvertRepository>().Insert(new AdAdvert { AdUserID = PlansGroupsTests.User, AdPlanLocalID = group.AdPlanLocalID, AdGroupLocalID = group.ID, Caption = caption, Description1 = "d", LocalStatus = 0 });
        }

        [Fact]
        public void ExportWritesEachPlanThenEachChosenGroupWithItsKeywordsAndCreatives()
        {
            using (var world = new DataDomain())
            {
                var r = (object[])world.Run(() =>
                {
                    PlansGroupsTests.SignIn();
                    var a = Plan("planA");
                    var a1 = Group(a, "a1", 601);
                    var a2 = Group(a, "a2", 602);
                    Keyword(a1, "wa1");
                    Creative(a1, "ca1");
                    Keyword(a2, "wa2");
                    var b = Plan("planB");
                    var b1 = Group(b, "b1", 603);
                    var b2 = Group(b, "b2", 604);
                    Keyword(b1, "wb1");
                    Creative(b1, "cb1");
                    Keyword(b2, "wb2");

                    // The file goes to the test's base directory and is read back in the system
                    // default encoding.
                    var viewModel = new ExportViewModel();
                    viewModel.FilePath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "export.csv");
                    var steps = 0;
                    // The whole of plan A, and of plan B its group b1 only.
                    viewModel.WriteCsv(new Dictionary<long, List<long>> { { a.ID, null }, { b.ID, new List<long> { b1.ID } } }, () => steps++);
                    return new object[] { File.ReadAllLines(viewModel.FilePath, Encoding.Default), steps };
                });

                // Cells are found by looking their title up in the header row, which comes first.
                var lines = ((string[])r[0]).Select(l => l.Split(',')).ToList();
                var titles = lines[0].ToList();
                System.Func<string[], string, string> cell = (row, title) => row[titles.IndexOf(title)];
                Assert.Equal(new[] { "物料类型", "ID", "推广账户" }, titles.Take(3));
                // Groups and their keywords come newest first, as the queries order them.
                Assert.Equal(new[] { "推广计划", "推广组", "关键词", "推广组", "关键词", "创意", "推广计划", "推广组", "关键词", "创意" }, lines.Skip(1).Select(row => row[0]));
                // Plan A's groups run a2 before a1, each followed by its keywords and then its
                // creatives. b2 is left out because only b1 was chosen.
                Assert.Equal(new[] { "planA", "planB" }, lines.Where(row => row[0] == "推广计划").Select(row => cell(row, "推广计划名称")));
                Assert.Equal(new[] { "planA|a2", "planA|a1", "planB|b1" }, lines.Where(row => row[0] == "推广组").Select(row => cell(row, "推广计划名称") + "|" + cell(row, "推广组名称")));
                Assert.Equal(new[] { "planA|a2|wa2", "planA|a1|wa1", "planB|b1|wb1" }, lines.Where(row => row[0] == "关键词").Select(row => cell(row, "推广计划名称") + "|" + cell(row, "推广组名称") + "|" + cell(row, "关键词")));
                Assert.Equal(new[] { "planA|ca1", "planB|cb1" }, lines.Where(row => row[0] == "创意").Select(row => cell(row, "推广计划名称") + "|" + cell(row, "创意标题")));
                // Row 2 is the first group row, a2, and its ID column holds the server ID 602
                // rather than the local ID.
                Assert.Equal("602", lines[2][1]);
                // Every data row names the signed-in account.
                Assert.All(lines.Skip(1), row => Assert.Equal("user", cell(row, "推广账户")));
                // The progress callback ran twice, once for each of the two plans.
                Assert.Equal(2, (int)r[1]);
            }
        }

        [Fact]
        public void ImportOfTheAddTemplateInsertsTheGoodRowAndReportsTheBadOne()
        {
            using (var world = new DataDomain())
            {
                var r = (object[])world.Run(() =>
                {
                    PlansGroupsTests.SignIn();
                    var group = Group(Plan("plan"), "group", 601);
                    var gbk = Encoding.GetEncoding("GBK");
                    var file = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "import.csv");
                    // Writes the template for the current account; only its header line is reused,
                    // so the test's rows follow its columns.
                    ImportTemplateBuilder.WritTemplateFile(file, false, Global.CurrentUser);
                    // The user fills the template in and deletes its hint rows.
                    var titles = File.ReadAllLines(file, gbk)[0].Split(',').ToList();
                    // Fills only the named columns, each placed at its header title's index; every
                    // other cell stays empty.
                    System.Func<string, string, string> row = (groupTitle, word) =>
                    {
                        var fields = new string[titles.Count];
                        fields[titles.IndexOf("物料类型")] = "关键词";
                        fields[titles.IndexOf("推广计划名称")] = "plan";
                        fields[titles.IndexOf("推广组名称")] = groupTitle;
                        fields[titles.IndexOf("关键词")] = word;
                        fields[titles.IndexOf("关键词匹配方式")] = "精确";
                        fields[titles.IndexOf("关键词链接网址")] = "http://a.example";
                        return string.Join(",", fields);
                    };
                    // The good row names the existing group, and the bad row names a group that
                    // does not exist.
                    File.WriteAllLines(file, new[] { string.Join(",", titles), row("group", "good"), row("missing", "bad") }, gbk);

                    var viewModel = new ImportViewModel(new EventAggregator()) { FilePath = file };
                    var resultFile = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "result.csv");
                    // Writes each data row to the result file with a status in its last column.
                    // Here both counts are 1, for one good row and one bad row.
                    var counts = viewModel.Import(resultFile, () => { });
                    var keywords = DBContext.GetRepository<IAdSearchKeywordsRepository>();
                    // Find with only the user ID returns the single stored keyword, whose fields
                    // the test then reads.
                    var stored = keywords.Find(new AdSearchKeywordsModel { AdUserID = PlansGroupsTests.User });
                    return new object[] { counts.Item1, counts.Item2, File.ReadAllLines(resultFile, gbk).Skip(1).Select(l => l.Split(',').Last()).ToArray(),
                        keywords.Count(), stored.Keyword, (int?)stored.MatchType, (int?)stored.LocalStatus, stored.AdGroupLocalID == group.ID };
                });

                Assert.Equal(1, (int)r[0]);
                Assert.Equal(1, (int)r[1]);
                Assert.Equal(new[] { "导入成功！", "导入失败！推广组不存在" }, (string[])r[2]);
                Assert.Equal(1, (int)r[3]);
                Assert.Equal("good", (string)r[4]);
                // "精确" is stored as MatchType.Exact, the new keyword gets LocalStatus 1, and it is
                // linked through the group title to the group's local ID.
                Assert.Equal((int)MatchType.Exact, (int?)r[5]);
                Assert.Equal(1, (int?)r[6]);
                Assert.True((bool)r[7]);
            }
        }
        [Fact]
        public void ImportOfTheUpdateTemplateChangesTheItemWithTheRowsIdAndMarksItModified()
        {
            using (var world = new DataDomain())
            {
                var r = (object[])world.Run(() =>
                {
                    PlansGroupsTests.SignIn();
                    var group = Group(Plan("plan"), "group", 601);
                    var keywords = DBContext.GetRepository<IAdSearchKeywordsRepository>();
                    // A downloaded keyword with server ID 9001, price 1 and LocalStatus 0.
                    keywords.Insert(new AdSearchKeywords { AdUserID = PlansGroupsTests.User, AdPlanLocalID = group.AdPlanLocalID, AdGroupLocalID = group.ID, AdSearchKeywordsID = 9001, Keyword = "word", Price = 1m, Url = "http://a.example", LocalStatus = 0 });
                    var gbk = Encoding.GetEncoding("GBK");
                    var file = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "update.csv");
                    // The update file holds only the type, ID and changed columns. The empty
                    // keyword cell leaves the text as it was, and 9002 matches no stored keyword.
                    File.WriteAllLines(file, new[] { "物料类型,ID,关键词,关键词出价", "关键词,9001,,2.5", "关键词,9002,,3" }, gbk);

                    // Update mode finds each row's item by the server ID in the ID column, not by
                    // names.
                    var viewModel = new ImportViewModel(new EventAggregator()) { FilePath = file, SelectImportType = ImportType.Update };
                    var resultFile = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "result.csv");
                    var counts = viewModel.Import(resultFile, () => { });
                    // Found by server ID: the text stays "word", the price becomes 2.5 and
                    // LocalStatus becomes 2.
                    var stored = keywords.Find(new AdSearchKeywordsModel { AdUserID = PlansGroupsTests.User, AdSearchKeywordsID = 9001 });
                    return new object[] { counts.Item1, counts.Item2, File.ReadAllLines(resultFile, gbk).Last(), stored.Keyword, stored.Price, (int?)stored.LocalStatus };
                });

                Assert.Equal(1, (int)r[0]);
                Assert.Equal(1, (int)r[1]);
                // The last line of the result file is the 9002 row, which failed because no
                // keyword has that ID.
                Assert.EndsWith("导入失败！关键词不存在", (string)r[2]);
                Assert.Equal("word", (string)r[3]);
                Assert.Equal(2.5m, (decimal?)r[4]);
                Assert.Equal(2, (int?)r[5]);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using EvroVo.Domain;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;
using EvroVo.Module.Material.ViewModels;
using EvroVo.Tests.Data;
using EvroVo.Tests.Domain;
using EvroVo.Tests.Service;
using EvroVo.Common.Utils;
using EvroVo.Service.Services;
using EvroVo.StandIn.Server;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Prism.Events;
using Xunit;

namespace EvroVo.Tests.Material
{
    /// <summary>
    /// The keywords tab's work on the local database. Each test runs in a DataDomain of its own,
    /// signed in as one account; the list's data provider only records what the tab hands it (its
    /// own Update raises the grid's change on WPF's dispatcher).
    /// </summary>
    [Collection("Global")]
    public class KeywordsTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// Account id that every row in the restore test is stored under; Store and
        /// QueryMaterialIds both take it, so they must agree or the provider finds no keywords.
        /// </summary>
        private const long User = 41;

        /// <summary>
        /// Update does not call the base, so the test sees only the ids the tab passes, and it
        /// waits on Updated instead of a grid refresh.
        /// </summary>
        private class RecordingProvider : KeywordDataSourceProvider
        {
            /// <summary>
            /// The test waits on this for up to 30 seconds, so a restore that never calls Update
            /// fails the test instead of hanging it.
            /// </summary>
            public readonly ManualResetEventSlim Updated = new ManualResetEventSlim();
            /// <summary>
            /// Null until Update runs; it then holds the removeIDs list reference as passed.
            /// </summary>
            public List<long> Removed;

            public override void Update(IEnumerable<MaterialIdModel> insertIds = null, List<long> removeIDs = null)
            {
                Removed = removeIDs;
                Updated.Set();
            }
        }

        /// <summary>
        /// A plan and a group; keywords in it stored as the download stores them (their values
        /// backed up as in sync online), then edited locally as edit adds: the new values and
        /// local state.
        /// </summary>
        private static List<long> Store(long user, params Tuple<AdSearchKeywords, AdSearchKeywords>[] keywords)
        {
            DomainTestContext.Ensure();
            // Store replaces CurrentUser with a fresh Account, so anything set on the user earlier
            // is lost; the parameterless GetRepository calls below work for this account.
            Global.CurrentUser = new Account { UserId = user, UserName = "user" };
            // The plan's values equal their backups and LocalStatus is 0, so it counts as
            // unchanged; its online id 700 is copied onto the group and onto every keyword.
            var plan = new AdPlan { AdUserID = user, AdPlanID = 700, Title = "plan", TitleBackup = "plan", Status = 1, StatusBackup = 1, LocalStatus = 0 };
            DBContext.GetRepository<IAdPlanRepository>().InsertAsync(plan).Wait();
            // The group links to the plan through the local ID that the awaited insert just
            // assigned, so the plan must be inserted first.
            var group = new AdGroup { AdUserID = user, AdPlanLocalID = plan.ID, AdPlanID = 700, AdGroupID = 800, Title = "group", Price = 1m, Status = 1, LocalStatus = 0 };
            DBContext.GetRepository<IAdGroupRepository>().Insert(group);
            var repository = DBContext.GetRepository<IAdSearchKeywordsRepository>();
            var ids = new List<long>();
            foreach (var keyword in keywords)
            {
                // Item1 is the row as downloaded; its plan and group ids are overwritten here, so
                // callers leave them unset.
                var synced = keyword.Item1;
                synced.AdUserID = user;
                synced.AdPlanID = 700;
                synced.AdPlanLocalID = plan.ID;
                synced.AdGroupID = 800;
                synced.AdGroupLocalID = group.ID;
                repository.Insert(synced);
                // Only keywords with an online id get backups, and a keyword with id 0 has nothing
                // to go back to. The tag backup takes Tag as it is now, so a synced keyword with
                // no Tag backs up an empty tag.
                if (synced.AdSearchKeywordsID != 0)
                {
                    repository.UpdateBackup(new SimpleKeywordModel { ID = synced.ID, AdSearchKeywordsID = synced.AdSearchKeywordsID });
                    repository.UpdateTagBackup(new SimpleTagBindModel { ID = synced.ID, Tag = synced.Tag, TagStatus = 0 });
                }
                // Item2, when given, is the local edit; UpdatePart writes it onto the same row
                // once it carries the synced row's ID.
                if (keyword.Item2 != null)
                {
                    keyword.Item2.ID = synced.ID;
                    repository.UpdatePart(keyword.Item2);
                }
                ids.Add(synced.ID);
            }
            // The maps the edits use (it starts the PV and error-code managers too).
            DomainModule.Init();
            // Ids come back in argument order, so ids[1] belongs to the second tuple's keyword.
            return ids;
        }

        [Fact]
        public void RestoreTakesEditedAndDeletedKeywordsBackToTheirBackupsAndDropsLocallyAddedOnes()
        {
            using (var world = new DataDomain())
            {
                // The result is cast back to an object array, and the assertions after Run compare
                // these plain values without touching the database.
                var r = (object[])world.Run(() =>
                {
                    // Four keywords. "edited" is online, with a full local edit and an error.
                    // "added" is local-only. "deleted" is online and marked for delete. "tagged"
                    // is online, with a price and tag edit but no LocalStatus change.
                    var ids = Store(User,
                        Tuple.Create(new AdSearchKeywords { AdSearchKeywordsID = 9001, Keyword = "edited", Price = 1m, Url = "http://a.test", Status = 1, Tag = ",1," },
                            new AdSearchKeywords { Price = 3m, Url = "http://b.test", Status = 0, Tag = ",2,", TagStatus = (int)TagStatus.Modify, LocalStatus = (int)LocalOperateState.Modify, IsError = true, Errors = "x" }),
                        Tuple.Create(new AdSearchKeywords { Keyword = "added", Price = 2m, LocalStatus = (int)LocalOperateState.New }, (AdSearchKeywords)null),
                        Tuple.Create(new AdSearchKeywords { AdSearchKeywordsID = 9003, Keyword = "deleted", Price = 4m },
                            new AdSearchKeywords { LocalStatus = (int)LocalOperateState.Delete }),
                        Tuple.Create(new AdSearchKeywords { AdSearchKeywordsID = 9004, Keyword = "tagged", Price = 5m },
                            new AdSearchKeywords { Price = 6m, Tag = ",2,", TagStatus = (int)TagStatus.Modify }));
                    var viewModel = new KeywordsManageViewModel(new EventAggregator());
                    var provider = new RecordingProvider();
                    viewModel.DataProvider = provider;
                    // Loads this account's keywords into the provider, so Count is the number of
                    // rows the tab would show.
                    provider.QueryMaterialIds(User, null, null);
                    // Selecting every index makes restore act on all four keywords at once.
                    viewModel.SelectedIndexs = Enumerable.Range(0, provider.Count).ToList();

                    viewModel.RestoreCmd.Execute();

                    // Restore reports the rows it removed through Update; waiting here also puts
                    // the reads below after the restore's writes.
                    Assert.True(provider.Updated.Wait(TimeSpan.FromSeconds(30)));
                    // Keyed by Keyword, so a missing row shows as a missing key rather than as a
                    // shifted index.
                    var stored = DBContext.GetRepository<IAdSearchKeywordsRepository>().FindItemsByIds(ids).ToDictionary(k => k.Keyword);
                    var edited = stored["edited"];
                    return new object[]
                    {
                        string.Join(",", stored.Keys.OrderBy(k => k)),
                        $"{edited.Price}|{edited.Url}|{edited.Status}|{edited.Tag}|{edited.TagStatus}|{edited.LocalStatus}|{edited.IsError}|{edited.Errors}",
                        $"{stored["deleted"].Price}|{stored["deleted"].LocalStatus}",
                        $"{stored["tagged"].Price}|{stored["tagged"].Tag}|{stored["tagged"].TagStatus}|{stored["tagged"].LocalStatus}",
                        provider.Removed.ToArray(), ids[1]
                    };
                });

                // Only three keys remain: the local-only keyword was deleted from the database,
                // not just marked.
                Assert.Equal("deleted,edited,tagged", r[0]);
                // The edited keyword is back to price 1, with its backed-up URL and tag and status
                // Enable. Both states are Default, and its error flag and text are cleared.
                Assert.Equal("1|http://a.test|Enable|,1,|Default|Default|False|", r[1]);
                // The deleted keyword is kept, with its price unchanged and its delete mark
                // cleared.
                Assert.Equal("4|Default", r[2]);
                // A keyword in sync keeps its values; only its pending tag edit goes back.
                Assert.Equal("6||Default|Default", r[3]);
                // Removed holds exactly one id, that of the second stored keyword, the one added
                // locally.
                Assert.Equal(new[] { (long)r[5] }, (long[])r[4]);
            }
        }

        /// <summary>
        /// A DataDomain has no configuration file of its own: it is given the test settings,
        /// whose addresses are the stand-in's (Mono reads the setup's ConfigurationFile).
        /// </summary>
        private static void UseTestSettings()
        {
            // The config file is expected beside the test assembly, under the test executable's
            // config name.
            var path = Path.Combine(Path.GetDirectoryName(typeof(KeywordsTests).Assembly.Location), "EvroVo.Tests.exe.config");
            // This must come before any setting is read in this domain, which is why it is the
            // first call in the test body.
            AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", path);
            // The non-public property is looked up by reflection; where the runtime lacks it the
            // lookup yields null and only APP_CONFIG_FILE applies.
            var setup = typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(AppDomain.CurrentDomain) as AppDomainSetup;
            if (setup != null)
            {
                setup.ConfigurationFile = path;
            }
        }

        [Fact]
        public void ChoosingAReportSpanLoadsTheKeywordsFiguresForItFromTheApiIntoTheReportTable()
        {
            using (var world = new DataDomain())
            {
                var r = (object[])world.Run(() =>
                {
                    UseTestSettings();
                    DomainTestContext.Ensure();
                    ServiceRegister.Register();
                    var login = new DianjingService().LoginCustomer("crm_demo", CommonHelper.GetMd5Hash("123456")).Result;
                    dynamic item = (login.Data as IEnumerable<object>).First();
                    var ids = Store(1001,
                        Tuple.Create(new AdSearchKeywords { AdSearchKeywordsID = 100111, Keyword = "a" }, (AdSearchKeywords)null),
                        Tuple.Create(new AdSearchKeywords { AdSearchKeywordsID = 100112, Keyword = "b" }, (AdSearchKeywords)null),
                        Tuple.Create(new AdSearchKeywords { Keyword = "not online", LocalStatus = (int)LocalOperateState.New }, (AdSearchKeywords)null));
                    // Token, salt and login state are set after Store, because Store replaces
                    // CurrentUser with a new Account.
                    Global.CurrentUser.Token = item["token"];
                    Global.CurrentUser.SaltCode = item["saltCode"];
                    Global.CurrentUser.LoginStatus = LoginState.LoginSuccess;
                    Global.CurrentUser.LoginTime = DateTime.Now;
                    var loaded = new ManualResetEventSlim();
                    // The filter lets through only events carrying the RefreshUI flag. The handler
                    // runs on the publishing thread and, with keepSubscriberReferenceAlive true,
                    // is held strongly until it fires.
                    Global.EventAggregator.GetEvent<MaterialItemsSourceChangedEvent>().Subscribe(p => loaded.Set(), ThreadOption.PublisherThread, true,
                        p => (p.MaterialType & MaterialNotifyType.RefreshUI) != 0);
                    var viewModel = new KeywordsManageViewModel(Global.EventAggregator);
                    // Seven days before today; with EndDate set to yesterday, the span covers
                    // seven whole days.
                    var start = DateTime.Today.AddDays(-7);

                    Global.EventAggregator.GetEvent<MaterialReportShowEvent>().Publish(new MaterialReportChangeModel
                    {
                        ReportSpanSelect = DataReportSpanSelect.LastSevenDays,
                        DeviceType = ReportDeviceType.PC,
                        StartDate = start,
                        EndDate = DateTime.Today.AddDays(-1)
                    });

                    // Loading counts as done when the tab raises RefreshUI; the 30 seconds bound a
                    // call that never returns.
                    Assert.True(loaded.Wait(TimeSpan.FromSeconds(30)));
                    // Checks whether the Views column is ticked in the column chooser once the
                    // report has loaded.
                    var shown = viewModel.ColumnSelectSource.Single(c => c.ColumnMemberPath == "Views").IsChecked;
                    // Rows are expected in ids order: the two online keywords, then the local one.
                    // Figures keep at most four decimals, with trailing zeros dropped.
                    var rows = DBContext.GetRepository<IAdSearchKeywordsRepository>().FindItemsByIds(ids, true, true)
                        .Select(k => $"{k.AdSearchKeywordsID}:{k.Views}:{k.Clicks}:{k.TotalCost:0.####}:{k.Ctr:0.####}:{k.CPC:0.####}").ToArray();
                    return new object[] { shown, rows, start };
                });

                Assert.True((bool)r[0]);
                var days = Enumerable.Range(0, 7).Select(i => ((DateTime)r[2]).AddDays(i)).ToArray();
                var expected = new[] { 100111L, 100112L }.Select(id =>
                {
                    var stats = AdApiStandIn.Stats("ad_keyword_id:1001:" + id, days, new[] { 3 });
                    // Ctr is clicks over views rounded to four places, and CPC is cost over clicks
                    // rounded to two; 50 clicks on 400 views, for example, gives a Ctr of 0.125.
                    return $"{id}:{stats.Item1}:{stats.Item2}:{stats.Item3:0.####}:{Math.Round((decimal)stats.Item2 / stats.Item1, 4):0.####}:{Math.Round(stats.Item3 / stats.Item2, 2):0.####}";
                }).Concat(new[] { "0:0:0:0:0:0" });
                Assert.Equal(expected, (string[])r[1]);
            }
        }

        [Fact]
        public void TagsAsTheTagEditStoresThemAreBoundAndAKeywordWithNoneLeftIsUnbound()
        {
            // Tags are stored as comma-wrapped lists such as ",1,2,"; each keyword lands in the
            // bind or the unbind set depending on whether any tag is left.
            var input = new TagBindInput(new List<object>
            {
                new AdSearchKeywords { AdSearchKeywordsID = 11, Tag = ",1,2," },
                new AdSearchKeywords { AdSearchKeywordsID = 12, Tag = "" },
                new AdSearchKeywords { AdSearchKeywordsID = 13, Tag = ",3," }
            });

            // ",1,2," becomes ["1","2"] under key 11, without empty entries from the leading and
            // trailing commas.
            Assert.Equal("{\"11\":[\"1\",\"2\"],\"13\":[\"3\"]}", input.BindJson);
            Assert.Equal(new long[] { 11, 13 }, input.BindKIds);
            // An empty Tag puts keyword 12 into the unbind JSON with an empty list, and keeps it
            // out of the bind JSON.
            Assert.Equal("{\"12\":[]}", input.UnBindJson);
            Assert.Equal(new long[] { 12 }, input.UnBindKIds);
        }
    }
}

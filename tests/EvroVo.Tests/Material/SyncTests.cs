/*
 * Runs a round trip between the fixture's server and a per-test user database. The constructor
 * reseeds account 1002 on the server with one plan, group, keyword, creative and style. Each test
 * downloads that data into a new database, changes rows locally, and uploads them through
 * UploadViewModel. It then compares the local rows and the server's store. SignIn and User are
 * also used by ReportsTests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using EvroVo.Common.Utils;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models;
using EvroVo.Module.Material.ViewModels;
using EvroVo.Service.Services;
using EvroVo.StandIn.Server;
using EvroVo.Tests.Data;
using EvroVo.Tests.Domain;
using EvroVo.Tests.Service;
using Newtonsoft.Json.Linq;
using Prism.Events;
using Xunit;

namespace EvroVo.Tests.Material
{
    /// <summary>
    /// Downloading an account's material from the stand-in into the user's database, and
    /// uploading local changes back, as the download dialog and UploadViewModel run them. Each
    /// test runs in a DataDomain of its own (a new DB folder, the schema model of the entry
    /// assembly), signed in as account 1002, which the stand-in holds.
    /// </summary>
    [Collection("Global")]
    public class SyncTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// SignIn picks account 1002 out of the login result, and the constructor looks it up and
        /// reseeds it, so the server must hold it.
        /// </summary>
        internal const long User = 1002;
        private readonly MaterialStore store;
        private readonly AdAccount account;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from this server state.
        /// The fixture is shared, so the reset must clear whatever earlier tests added or uploaded.
        /// </summary>
        public SyncTests(StandInFixture fixture)
        {
            account = fixture.Server.Api.FindAccount(User);
            // Ips starts as an empty list, which is why the budget test expects "[]" as the backup
            // and then sees its upload replace the list.
            account.Ips = "[]";
            store = fixture.Server.Material.For(User);
            foreach (var items in new[] { store.Plans, store.Groups, store.Keywords, store.Creatives, store.ZenmeNias })
            {
                items.Clear();
            }
            // The ids tie the rows together: group 21 is under plan 11, and keyword 31, creative
            // 41 and style 51 are under group 21.
            store.Plans.Add(11, new JObject { { "id", 11 }, { "title", "计划A" }, { "exp_amt", 100 }, { "device", 0 }, { "status", 1 }, { "type", 2 } });
            store.Groups.Add(21, new JObject { { "id", 21 }, { "planId", 11 }, { "title", "组A" }, { "price", 1.5 }, { "status", 1 }, { "pictures", new JArray() } });
            store.Keywords.Add(31, new JObject { { "id", 31 }, { "groupId", 21 }, { "word", "鲜花" }, { "price", 2.0 }, { "matchType", "exact" }, { "status", "1" }, { "tags", new JArray("品牌词") } });
            // The description holds two parts joined by ^^, which the download splits into
            // Description1 and Description2.
            store.Creatives.Add(41, new JObject { { "id", 41 }, { "groupId", 21 }, { "caption", "买鲜花" }, { "description", "当天送达^^全城配送" }, { "target_url", "http://a.demo.test" }, { "status", 1 } });
            store.ZenmeNias.Add(51, new JObject { { "id", 51 }, { "groupId", 21 }, { "Title", "样式" }, { "ad_type", 3 }, { "device_type", 1 }, { "status", 1 }, { "data", new JObject { { "k", "v" } } } });
        }

        /// <summary>Runs the body in a new DataDomain, signed in; the body names what it found.</summary>
        internal static string[] Run(Func<object> body)
        {
            using (var world = new DataDomain())
            {
                // The domain is disposed when the body returns, so anything the caller needs must
                // be in the returned array.
                return (string[])world.Run(body);
            }
        }

        /// <summary>Signs in to the stand-in as the account and makes it the current user.</summary>
        internal static Account SignIn()
        {
            // The domain reads the test project's settings, which point the services at the stand-in.
            File.Copy(typeof(SyncTests).Assembly.Location + ".config", AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, true);
            DomainTestContext.Ensure();
            ServiceRegister.Register();
            var login = new DianjingService().LoginCustomer("crm_demo", CommonHelper.GetMd5Hash("123456")).Result;
            // Single throws unless exactly one login entry has id 1002. Convert.ToInt64 accepts
            // whichever numeric type the id arrives as.
            dynamic item = (login.Data as IEnumerable<object>).Single(a => Convert.ToInt64(((dynamic)a)["id"]) == User);
            return Global.CurrentUser = new Account { UserId = User, UserName = "crm_demo_b", Token = item["token"], SaltCode = item["saltCode"], LoginStatus = LoginState.LoginSuccess, LoginTime = DateTime.Now };
        }

        /// <summary>Downloads the current user's material; the last step reached and its description.</summary>
        internal static string Download()
        {
            var steps = new List<string>();
            // A 10 ms poll interval keeps the waits between download steps short.
            var ok = new MaterialDownloader(Global.CurrentUser) { PollInterval = TimeSpan.FromMilliseconds(10) }
                .Run((step, description) => steps.Add(step + ":" + description), CancellationToken.None);
            // The result must be true exactly when the last step starts with Complete. Last throws
            // if no step was reported.
            Assert.Equal(ok, steps.Last().StartsWith("Complete"));
            return steps.Last();
        }

        /// <summary>
        /// Sorting by local ID returns rows in insertion order: the downloaded keyword first, then
        /// any new words in the order given.
        /// </summary>
        private static List<AdSearchKeywords> Keywords() => DBContext.GetRepository<IAdSearchKeywordsRepository>(User).FindItems(User).OrderBy(k => k.ID).ToList();

        /// <summary>Changes the price of the downloaded keyword and adds two keywords beside it.</summary>
        private static void EditLocally(params string[] newWords)
        {
            var repo = DBContext.GetRepository<IAdSearchKeywordsRepository>(User);
            // Single requires exactly one keyword in the database, as there is right after a
            // download.
            var keyword = Keywords().Single();
            keyword.Price = 3.5m;
            // The downloaded row is marked Update, and each new word is added with status Add and
            // no online id.
            keyword.LocalStatus = (int)LocalStatus.Update;
            repo.Update(keyword);
            foreach (var word in newWords)
            {
                repo.Insert(new AdSearchKeywords
                {
                    AdUserID = User, AdPlanLocalID = keyword.AdPlanLocalID, AdGroupLocalID = keyword.AdGroupLocalID, AdPlanID = keyword.AdPlanID, AdGroupID = keyword.AdGroupID,
                    Keyword = word, MatchType = (int)MatchType.Phrase, Price = 1.2m, Status = 1, LocalStatus = (int)LocalStatus.Add
                });
            }
        }

        private static UploadViewModel UploadKeywords()
        {
            // The layer argument limits the upload to keywords. The token source is never
            // cancelled, so the upload runs to its end.
            var model = new UploadViewModel(new EventAggregator(), OptLayer.Keywords);
            model.Upload(new CancellationTokenSource());
            return model;
        }

        [Fact]
        public void DownloadFillsAnEmptyUserDatabaseWithWhatTheAccountHolds()
        {
            var r = Run(() =>
            {
                SignIn();
                var last = Download();
                var plan = DBContext.GetRepository<IAdPlanRepository>(User).FindItemsAsync(User).Result.Single();
                var group = DBContext.GetRepository<IAdGroupRepository>(User).FindItems(User).Single();
                var keyword = Keywords().Single();
                var advert = DBContext.GetRepository<IAdAdvertRepository>(User).FindItems(User).Single();
                var zenmeNia = DBContext.GetRepository<IAdZenmeNiaRepository>(User).FindItems().Single();
                return new[]
                {
                    last, $"{plan.AdPlanID} {plan.Title} {plan.TitleBackup} {plan.ExpAmt:0} {plan.LocalStatus}",
                    $"{group.AdGroupID} {group.AdPlanLocalID == plan.ID} {group.Title} {group.Price:0.0} {group.PriceBackup:0.0} {group.LocalStatus}",
                    $"{keyword.AdSearchKeywordsID} {keyword.AdGroupLocalID == group.ID} {keyword.Keyword} {(MatchType)keyword.MatchType} {keyword.Price:0.0} {keyword.Tag} {keyword.LocalStatus}",
                    $"{advert.AdAdvertID} {advert.Caption} {advert.Description1} {advert.Description2} {advert.TargetUrl}",
                    $"{zenmeNia.AdZenmeNiaID} {zenmeNia.Title} {zenmeNia.AdType} {zenmeNia.Data} {zenmeNia.Status}"
                };
            });

            Assert.StartsWith("Complete:计划：1，推广组：1，关键词：1，创意：1，高级样式：1", r[0]);
            // After a download, each row has status 0 and backups equal to its values. The
            // keyword's "exact" becomes MatchType.Exact, its tag comes from the tags array, and
            // the style's data is kept as compact JSON.
            Assert.Equal(new[]
            {
                "11 计划A 计划A 100 0", "21 True 组A 1.5 1.5 0", "31 True 鲜花 Exact 2.0 品牌词 0",
                "41 买鲜花 当天送达 全城配送 http://a.demo.test", "51 样式 3 {\"k\":\"v\"} 1"
            }, r.Skip(1));
        }

        /// <summary>
        /// Produces one line per keyword: word, price, local status, whether it has an online id,
        /// and the backup price.
        /// </summary>
        private static IEnumerable<string> KeywordStates() => Keywords().Select(k => $"{k.Keyword} {k.Price:0.0} {k.LocalStatus} {k.AdSearchKeywordsID > 0} {k.PriceBackup:0.0}");

        [Fact]
        public void LocalEditsUploadedComeBackUnchangedOnTheNextDownload()
        {
            var r = Run(() =>
            {
                SignIn();
                Download();
                EditLocally("玫瑰", "百合");
                var uploaded = UploadKeywords();
                var afterUpload = KeywordStates().ToList();
                Download();
                return afterUpload.Concat(KeywordStates()).Concat(new[] { $"{uploaded.ErrorResults.Count} {uploaded.CompleteCount}" }).ToArray();
            });

            // After the upload every keyword has status 0, an online id, and a backup equal to its
            // price. A second download must give the same three lines, with 3 completed and no
            // errors.
            var synced = new[] { "鲜花 3.5 0 True 3.5", "玫瑰 1.2 0 True 1.2", "百合 1.2 0 True 1.2" };
            Assert.Equal(synced.Concat(synced).Concat(new[] { "0 3" }), r);
        }

        [Fact]
        public void KeywordsTheStandInRefusesStayPendingAndAreListedWithTheReason()
        {
            var r = Run(() =>
            {
                SignIn();
                Download();
                EditLocally("玫瑰", "违禁花");
                var uploaded = UploadKeywords();
                return Keywords().Select(k => $"{k.Keyword} {k.LocalStatus} {k.AdSearchKeywordsID > 0}").Concat(uploaded.ErrorResults.Select(e => e.Remark)).ToArray();
            });

            // The refused word keeps status 1 and no online id. Its remark names the word and the
            // reason, and the server holds only the two accepted words.
            Assert.Equal(new[] { "鲜花 0 True", "玫瑰 0 True", "违禁花 1 False", "关键词：“违禁花”上传失败，原因：您所提交的内容包含敏感词：违禁" }, r);
            Assert.Equal(new[] { "鲜花", "玫瑰" }, store.Keywords.Values.Select(k => (string)k["word"]));
        }

        [Fact]
        public void StylesAddedAndChangedLocallyGoUpAndTheAddedOneGetsItsOnlineId()
        {
            var r = Run(() =>
            {
                SignIn();
                Download();
                var styles = DBContext.GetRepository<IAdZenmeNiaRepository>(User);
                var changed = styles.FindItems().Single();
                changed.Data = "{\"k\":\"u\"}";
                // Styles mark pending changes with LocalOperateState rather than LocalStatus.
                changed.LocalStatus = (int)LocalOperateState.Modify;
                styles.Update(changed);
                styles.Insert(new AdZenmeNia
                {
                    AdUserID = User, AdPlanLocalID = changed.AdPlanLocalID, AdGroupLocalID = changed.AdGroupLocalID, AdPlanID = changed.AdPlanID, AdGroupID = changed.AdGroupID,
                    Title = "新样式", AdType = 22, Device = 1, Data = "{\"k\":\"w\"}", Status = 1, LocalStatus = (int)LocalOperateState.New
                });
                var uploaded = new UploadViewModel(new EventAggregator(), OptLayer.ZenmeNia);
                uploaded.Upload(new CancellationTokenSource());
                return styles.FindItems().OrderBy(z => z.ID).Select(z => $"{z.Title} {z.AdZenmeNiaID > 0} {z.LocalStatus}").Concat(uploaded.ErrorResults.Select(e => e.Remark)).ToArray();
            });

            // Both styles end with status 0 and an online id, with no errors listed. The server
            // holds the changed data and the new style's data.
            Assert.Equal(new[] { "样式 True 0", "新样式 True 0" }, r);
            Assert.Equal(new[] { "样式 {\"k\":\"u\"}", "新样式 {\"k\":\"w\"}" }, store.ZenmeNias.Values.Select(z => $"{z["Title"]} {z["data"].ToString(Newtonsoft.Json.Formatting.None)}"));
        }

        [Fact]
        public void AnAccountWhoseBudgetIsRefusedStaysChangedWhileItsExcludedIpsGoUp()
        {
            var r = Run(() =>
            {
                SignIn();
                Download();
                var users = DBContext.GetRepository<IUserRepository>();
                var user = users.GetItemByKey(new AdUser { ID = User });
                user.Budget = 35;
                user.ExcludeIps = "[\"1.2.3.4\"]";
                user.LocalStatus = (int)LocalStatus.Update;
                users.Update(user);
                var uploaded = new UploadViewModel(new EventAggregator(), OptLayer.Account);
                uploaded.Upload(new CancellationTokenSource());
                user = users.GetItemByKey(new AdUser { ID = User });
                return new[] { $"{user.LocalStatus} {user.BudgetBackup:0} {user.ExcludeIpsBackup}" }.Concat(uploaded.ErrorResults.Select(e => e.Name)).ToArray();
            });

            // The refused budget leaves the user at status 2 with backups unchanged, and the only
            // error names the daily budget. The server's Ips still take the uploaded list.
            Assert.Equal(new[] { "2 100 []", "账户每日预算" }, r);
            Assert.Equal("[\"1.2.3.4\"]", account.Ips);
        }

        [Fact]
        public void AFailedDownloadLeavesThePreviousDatabaseInPlace()
        {
            using (var world = new DataDomain())
            {
                // This first body leaves the keyword at price 3.5 with status 2 in this domain's
                // database.
                world.Run(() =>
                {
                    SignIn();
                    Download();
                    EditLocally();
                    return null;
                });
                // A row the client cannot read: the import stops after the new database got the plan and group.
                store.Keywords.Add(32, new JObject { { "id", "x" }, { "groupId", 21 }, { "word", "坏行" }, { "tags", new JArray() } });

                // The second Run uses the same DataDomain, so it sees the database that the first
                // body left behind.
                var r = (string[])world.Run(() => new[] { Download().Split(':')[0] }.Concat(Keywords().Select(k => $"{k.Keyword} {k.Price:0.0} {k.LocalStatus}")).ToArray());

                // The download reports Fail, and the keyword keeps its local price and status.
                Assert.Equal(new[] { "Fail", "鲜花 3.5 2" }, r);
            }
        }
    }
}

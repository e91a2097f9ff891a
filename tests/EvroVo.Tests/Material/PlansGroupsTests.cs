using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models;
using EvroVo.Domain.Services;
using EvroVo.Module.Material.Helpers;
using EvroVo.Module.Material.ViewModels;
using EvroVo.Module.Material.ViewModels.DeliveryManage;
using EvroVo.Tests.Data;
using EvroVo.Tests.Domain;
using EvroVo.Tests.Service;
using Prism.Events;
using Xunit;

namespace EvroVo.Tests.Material
{
    /// <summary>
    /// The groups tab's batch price rules and restore, stored with the local state the uploader
    /// reads; the batch group dialog's row validation; the plans' report file.
    /// Each test of the local data runs in a DataDomain of its own, signed in as one account.
    /// </summary>
    [Collection("Global")]
    public class PlansGroupsTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// Shared with PlansManageTests; every database test here stores and reads rows under this
        /// account.
        /// </summary>
        internal const long User = 31;

        /// <summary>
        /// Must run inside the DataDomain before any repository is requested, since it sets the
        /// account that the parameterless GetRepository calls work for.
        /// </summary>
        internal static void SignIn()
        {
            DomainTestContext.Ensure();
            Global.CurrentUser = new Account { UserId = User, UserName = "user" };
        }

        /// <summary>
        /// A plan as downloaded: its values equal their backups, local state normal.
        /// </summary>
        internal static AdPlan Downloaded(string title, decimal budget)
        {
            // Every backup equals its value and LocalStatus is 0, so the plan counts as unchanged;
            // its online id is always 500.
            return new AdPlan { AdUserID = User, AdPlanID = 500, Title = title, TitleBackup = title, ExpAmt = budget, ExpAmtBackup = budget, Status = 1, StatusBackup = 1, LocalStatus = 0 };
        }

        [Fact]
        public void BatchPriceRaisesAndLowersByAmountOrRateWithinBoundsAndStoresTheGroupsAsModified()
        {
            using (var world = new DataDomain())
            {
                var r = (object[])world.Run(() =>
                {
                    SignIn();
                    var plan = Downloaded("plan", 0);
                    DBContext.GetRepository<IAdPlanRepository>().InsertAsync(plan).Wait();
                    var groupRepository = DBContext.GetRepository<IAdGroupRepository>();
                    var ids = new List<long>();
                    // The prices reach both bounds: 998 rises past 999.99, and 0.50 later falls
                    // below zero.
                    foreach (var price in new[] { 1.00m, 998.00m, 0.50m })
                    {
                        // AdGroupID is 600 plus the list's size before each add, giving 600, 601
                        // and 602, so every group is online.
                        var group = new AdGroup { AdUserID = User, AdPlanLocalID = plan.ID, AdGroupID = 600 + ids.Count, Title = "g" + ids.Count, Price = price, Status = 1, LocalStatus = 0 };
                        groupRepository.Insert(group);
                        // The backup records each group as synced, so the edits below turn it into
                        // modified.
                        groupRepository.UpdateBackup(new SimpleGroupModel { ID = group.ID, AdGroupID = group.AdGroupID });
                        ids.Add(group.ID);
                    }

                    var viewModel = new AdGroupManageViewModel(new EventAggregator());
                    // The plan's local id scopes the tab, and LoadDataAsync then lists this plan's
                    // three groups.
                    viewModel.NotifyCurrentUserChanged(new AdModel { AdPlanLocalID = plan.ID });
                    viewModel.LoadDataAsync().Wait();
                    // Ordered by local ID so positions match the price list above.
                    var groups = viewModel.Groups.OrderBy(g => g.ID).ToList();
                    var prices = new List<decimal?[]>();
                    // Reads prices from the database after each step, so the assertions check what
                    // was saved, not only the grid.
                    System.Func<decimal?[]> stored = () => groupRepository.FindUpdateItems(ids).OrderBy(g => g.ID).Select(g => g.Price).ToArray();

                    // Each step starts from the previous step's prices. Adding 2 gives 3.00, then
                    // 1000 capped to 999.99, then 2.50.
                    viewModel.ApplyBatchPrice(groups, BatchPriceEditType.RaisePrice, 2m, BatchPriceOptWay.Raise);
                    prices.Add(stored());
                    // Lowering by 50 percent halves them: 1.50, then 499.995 stored as 500.00,
                    // then 1.25.
                    viewModel.ApplyBatchPrice(groups, BatchPriceEditType.RaiseRate, 50m, BatchPriceOptWay.Lower);
                    prices.Add(stored());
                    // Doubling gives 3.00, then 1000 capped again to 999.99, then 2.50.
                    viewModel.ApplyBatchPrice(groups, BatchPriceEditType.RaiseRate, 100m, BatchPriceOptWay.Raise);
                    prices.Add(stored());
                    // Lowering by 2.8 gives 0.20 and 997.19, while 2.50 − 2.8 = −0.30 is stored as
                    // 0.
                    viewModel.ApplyBatchPrice(groups, BatchPriceEditType.RaisePrice, 2.8m, BatchPriceOptWay.Lower);
                    prices.Add(stored());
                    // LocalStatus 2 for each group is the modified state the uploader reads.
                    var pending = groupRepository.FindUpdateItems(User, null, ids).Select(g => System.Convert.ToInt32(g.LocalStatus)).ToArray();
                    return new object[] { prices.ToArray(), pending };
                });

                var steps = (decimal?[][])r[0];
                Assert.Equal(new decimal?[] { 3.00m, 999.99m, 2.50m }, steps[0]);
                Assert.Equal(new decimal?[] { 1.50m, 500.00m, 1.25m }, steps[1]);
                Assert.Equal(new decimal?[] { 3.00m, 999.99m, 2.50m }, steps[2]);
                Assert.Equal(new decimal?[] { 0.20m, 997.19m, 0m }, steps[3]);
                Assert.Equal(new[] { 2, 2, 2 }, (int[])r[1]);
            }
        }

        [Fact]
        public void RestoredGroupIsStoredAsItsBackupThoughItsTextsWereSyncedEmpty()
        {
            using (var world = new DataDomain())
            {
                var r = (string)world.Run(() =>
                {
                    SignIn();
                    var plan = Downloaded("plan", 0);
                    DBContext.GetRepository<IAdPlanRepository>().InsertAsync(plan).Wait();
                    var groupRepository = DBContext.GetRepository<IAdGroupRepository>();
                    var synced = new AdGroup { AdUserID = User, AdPlanLocalID = plan.ID, AdGroupID = 600, Title = "g", Price = 1m, Status = 1, LocalStatus = 0 };
                    groupRepository.Insert(synced);
                    // The backup carries only the ids, so the synced negative words and industry
                    // tags are empty, and restore must bring them back to that.
                    groupRepository.UpdateBackup(new SimpleGroupModel { ID = synced.ID, AdGroupID = synced.AdGroupID });

                    var viewModel = new AdGroupManageViewModel(new EventAggregator());
                    viewModel.NotifyCurrentUserChanged(new AdModel { AdPlanLocalID = plan.ID });
                    viewModel.LoadDataAsync().Wait();
                    var group = viewModel.Groups.Single();
                    group.Negativewords = "a";
                    group.ExactNegativewords = "b";
                    group.IndustryTags = "{\"industryTagsTitle\":\"x\"}";
                    // Save writes the three edited texts first, so restore has stored local
                    // changes to undo.
                    viewModel.SaveGroups(new[] { group });
                    viewModel.RestoreGroups(new[] { group });

                    // Read from the database, not the view model, to check what restore stored.
                    var stored = groupRepository.FindUpdateItems(new List<long> { synced.ID }).Single();
                    return string.Join("|", stored.Negativewords, stored.ExactNegativewords, stored.IndustryTags, stored.LocalStatus);
                });

                // Empty negative words, exact negative words and industry tags, and LocalStatus 0.
                Assert.Equal("|||0", r);
            }
        }

        [Fact]
        public void SummaryReportOfPlansHasALineForEachPlanTheApiSums()
        {
            var service = IdeasStandInTests.SignedIn();
            var report = service.GetPlanConsumeReport(service.Account.UserId, new DateTime(2026, 3, 1), new DateTime(2026, 3, 3), new long[] { 500, 501 }, ReportDeviceType.All).Result as ResultData;
            var writer = new StringWriter();

            // Plan ids 500 and 501 map to the names p and q; the last argument shows up as the
            // first cell of the header line.
            PlansGroupsHelper.WriteReport(writer, report.Data as IEnumerable, new Dictionary<long, string> { { 500, "p" }, { 501, "q" } }, true, "ad_plan_id", "推广计划");

            // Empty lines are dropped, so what remains is the header plus one line per plan.
            var lines = writer.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // The first cells are the header, then the plan names in the order the API returned
            // them.
            Assert.Equal(new[] { "推广计划", "p", "q" }, lines.Select(l => l.Split(',')[0]));
        }

        [Fact]
        public void BatchGroupRowWithoutAPlanIsIgnoredWhileANewPlanNameIsAdded()
        {
            using (var world = new DataDomain())
            {
                var r = (string[])world.Run(() =>
                {
                    SignIn();
                    var viewModel = new AdGroupBatchEditViewModel(new EventAggregator());
                    // The validator writes into these lists, so each starts empty and the results
                    // are read off them.
                    viewModel.AddPlans = new Dictionary<string, AdPlan>();
                    viewModel.AddGroups = new List<AdGroupModel>();
                    viewModel.UpdateGroups = new List<AdGroupModel>();
                    viewModel.UpdateGroupsForUI = new List<AdGroupModel>();
                    viewModel.IgnoreGroups = new List<AdGroupModel>();
                    // ValidateDataWithInclude is private and reached by reflection; if it were
                    // renamed, GetMethod would return null and the Invoke calls would throw.
                    var validate = typeof(AdGroupBatchEditViewModel).GetMethod("ValidateDataWithInclude", BindingFlags.NonPublic | BindingFlags.Instance);
                    // A row with no plan title.
                    validate.Invoke(viewModel, new object[] { new AdGroupModel { Title = "g1" } });
                    // A row whose plan title is not yet known.
                    validate.Invoke(viewModel, new object[] { new AdGroupModel { AdPlanTitle = "p", Title = "g2" } });
                    return new[]
                    {
                        string.Join(",", viewModel.IgnoreGroups.Select(g => g.Title + ":" + g.Errors)),
                        string.Join(",", viewModel.AddPlans.Keys),
                        string.Join(",", viewModel.AddGroups.Select(g => g.Title))
                    };
                });

                // g1 is ignored with the validator's message, plan p is added, and g2 is added as
                // a new group.
                Assert.Equal(new[] { "g1:推广计划名称不能为空;", "p", "g2" }, r);
            }
        }

        [Fact]
        public void CutGroupsOfAnotherAccountArePastedAsNewGroupsOfThePlanInScopeAndTheSourcesMarkedDeleted()
        {
            using (var world = new DataDomain())
            {
                var r = (string[])world.Run(() =>
                {
                    SignIn();
                    // A second account, whose repositories are requested by id instead of through
                    // CurrentUser.
                    const long source = 32;
                    var sourcePlan = new AdPlan { AdUserID = source, AdPlanID = 700, Title = "s", LocalStatus = 0 };
                    DBContext.GetRepository<IAdPlanRepository>(source).InsertAsync(sourcePlan).Wait();
                    var sourceGroups = DBContext.GetRepository<IAdGroupRepository>(source);
                    // The online group has AdGroupID 701 and LocalStatus 0; the local one has
                    // neither set.
                    var online = new AdGroup { AdUserID = source, AdPlanLocalID = sourcePlan.ID, AdGroupID = 701, Title = "online", Price = 1.2m, LocalStatus = 0 };
                    var local = new AdGroup { AdUserID = source, AdPlanLocalID = sourcePlan.ID, Title = "local", Price = 0.5m };
                    sourceGroups.Insert(online);
                    sourceGroups.Insert(local);
                    var plan = Downloaded("target", 0);
                    DBContext.GetRepository<IAdPlanRepository>().InsertAsync(plan).Wait();

                    var viewModel = new AdGroupManageViewModel(new EventAggregator());
                    viewModel.NotifyCurrentUserChanged(new AdModel { AdPlanLocalID = plan.ID });
                    // The second argument true pastes as a cut; the call is awaited before any
                    // rows are read.
                    viewModel.PasteAsync(new MaterialDataGridCopyModel { SourceUserID = source, MaterialIds = new List<long> { online.ID, local.ID } }, true).Wait();

                    // Pasted rows are read from the target plan through its local id.
                    var pasted = DBContext.GetRepository<IAdGroupRepository>().FindItemsByAdPlanLocalID(plan.ID).OrderBy(g => g.Title);
                    var left = DBContext.GetRepository<IAdGroupRepository>(source).FindItems(source).OrderBy(g => g.Title);
                    return new[]
                    {
                        string.Join(",", pasted.Select(g => g.Title + ":" + g.Price + ":" + g.AdGroupID + ":" + g.LocalStatus)),
                        string.Join(",", left.Select(g => g.Title + ":" + g.LocalStatus))
                    };
                });

                // Both pasted groups keep their title and price and get AdGroupID 0 and
                // LocalStatus 1. In the source account the online group is kept with LocalStatus
                // -1, and the local-only one is gone.
                Assert.Equal(new[] { "local:0.5:0:1,online:1.2:0:1", "online:-1" }, r);
            }
        }
    }
}

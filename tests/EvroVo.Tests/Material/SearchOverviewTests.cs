/*
 * Checks two private operations of the account-overview view model: reading per-day consumption
 * for a date range, and restoring an account to its synced values. NewViewModel skips the
 * constructor and sets only the event aggregator and the consumption dictionary. The tests then
 * reach private fields and methods by reflection. Both tests change Global.CurrentUser.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using EvroVo.Common.Utils;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Module.Material.ViewModels;
using EvroVo.Service.Services;
using EvroVo.StandIn.Server;
using EvroVo.Tests.Data;
using EvroVo.Tests.Domain;
using EvroVo.Tests.Service;
using OxyPlot.Axes;
using Prism.Events;
using Xunit;

namespace EvroVo.Tests.Material
{
    /// <summary>
    /// The account-overview tab's work on the current account. Its constructor builds the curve
    /// colours (PresentationCore, absent under Mono), so the view model is taken without it and
    /// given the fields its methods read.
    /// </summary>
    [Collection("Global")]
    public class SearchOverviewTests : IClassFixture<StandInFixture>
    {
        private static SearchOverviewViewModel NewViewModel(IEventAggregator ea)
        {
            // GetUninitializedObject runs no constructor and no field initializers, so every field
            // not set here stays null or zero.
            var vm = (SearchOverviewViewModel)FormatterServices.GetUninitializedObject(typeof(SearchOverviewViewModel));
            Set(vm, "_ea", ea);
            Set(vm, "consumeSource", new Dictionary<double, Consume>());
            return vm;
        }

        /// <summary>
        /// GetField returns null for a name that does not exist, so a renamed field surfaces as a
        /// NullReferenceException from SetValue.
        /// </summary>
        private static void Set(object target, string field, object value)
        {
            typeof(SearchOverviewViewModel).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        [Fact]
        public void ConsumptionOfTheChosenDaysIsReadDayByDayFromTheApi()
        {
            DomainTestContext.Ensure();
            ServiceRegister.Register();
            // Signing in provides the token and salt code for the current user. The first entry of
            // the returned list is used.
            var login = new DianjingService().LoginCustomer("crm_demo", CommonHelper.GetMd5Hash("123456")).Result;
            dynamic item = (login.Data as IEnumerable<object>).First();
            Global.CurrentUser = new Account { UserId = 1001, UserName = "crm_demo_a", Token = item["token"], SaltCode = item["saltCode"], LoginStatus = LoginState.LoginSuccess, LoginTime = DateTime.Now };
            var vm = NewViewModel(new EventAggregator());
            var first = DateTime.Today.AddDays(-3);
            // The axis bounds are OADate doubles. Today minus 3 through today minus 1 spans three
            // days, so three dictionary keys are expected.
            Set(vm, "minDateTime", DateTimeAxis.ToDouble(first));
            Set(vm, "maxDateTime", DateTimeAxis.ToDouble(DateTime.Today.AddDays(-1)));

            // Wait wraps a faulted task in an AggregateException. Only a missing-file failure is
            // tolerated; any other exception fails the test.
            try
            {
                ((Task)typeof(SearchOverviewViewModel).GetMethod("RefreshConsum", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null)).Wait();
            }
            catch (AggregateException e) when (e.InnerException is FileNotFoundException)
            {
                // Drawing the curves afterwards needs PresentationCore.
            }
            finally
            {
                // Clearing the current user keeps this sign-in from reaching later tests.
                Global.CurrentUser = null;
            }

            var consume = (Dictionary<double, Consume>)typeof(SearchOverviewViewModel).GetField("consumeSource", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(vm);
            // The keys must be the three days in ascending order, each as its OADate value.
            Assert.Equal(Enumerable.Range(0, 3).Select(i => DateTimeAxis.ToDouble(first.AddDays(i))), consume.Keys);
            foreach (var day in consume)
            {
                var stats = AdApiStandIn.Stats("account:1001", new[] { DateTimeAxis.ToDateTime(day.Key) }, new[] { 3, 4 });
                Assert.Equal(stats.Item1, day.Value.Views);
                Assert.Equal(stats.Item2, day.Value.Clicks);
                // Cost is compared to six decimal places, after widening the stat to double.
                Assert.Equal((double)stats.Item3, day.Value.Cost, 6);
            }
        }

        [Fact]
        public void RestoringTheAccountBringsBackTheSyncedBudgetIpsAndMaterial()
        {
            using (var world = new DataDomain())
            {
                var r = (object[])world.Run(() =>
                {
                    DomainTestContext.Ensure();
                    const long user = 4242;
                    var users = DBContext.GetRepository<IUserRepository>();
                    // The row starts out changed: budget 200 over a backup of 100, one excluded IP
                    // over two backed up, and local status 2.
                    users.Insert(new AdUser { ID = user, UserName = "u", Budget = 200, BudgetBackup = 100, ExcludeIps = "[\"1.1.1.1\"]", ExcludeIpsBackup = "[\"2.2.2.2\",\"3.3.3.3\"]", LocalStatus = 2 });
                    var plans = DBContext.GetRepository<IAdPlanRepository>(user);
                    // A plan without AdPlanID exists only locally. The second plan has online id 5
                    // and its synced title in TitleBackup.
                    plans.InsertAsync(new AdPlan { AdUserID = user, Title = "added", AdPlanAreaRatio = "1" }).Wait();
                    plans.InsertAsync(new AdPlan { AdUserID = user, AdPlanID = 5, Title = "edited", TitleBackup = "synced", AdPlanAreaRatio = "1", LocalStatus = (int)LocalStatus.Update }).Wait();
                    // Added locally, then given pictures or a tag: nothing synced to go back to.
                    var groups = DBContext.GetRepository<IAdGroupRepository>(user);
                    groups.Insert(new AdGroup { AdUserID = user, Title = "added", PictureStatus = 1 });
                    var keywords = DBContext.GetRepository<IAdSearchKeywordsRepository>(user);
                    keywords.Insert(new AdSearchKeywords { AdUserID = user, Keyword = "added", MatchType = 1, TagStatus = 1 });
                    Global.CurrentUser = new Account { UserId = user, UserName = "u", Budget = 200 };
                    var ea = new EventAggregator();
                    var published = new List<bool>();
                    ea.GetEvent<UserMaterialUpdateEvent>().Subscribe(p => published.Add(p.IsEmpty));
                    var vm = NewViewModel(ea);

                    // Single throws unless exactly one private instance method has a name starting
                    // with <RestoreAccount>.
                    typeof(SearchOverviewViewModel).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
                        .Single(m => m.Name.StartsWith("<RestoreAccount>")).Invoke(vm, null);

                    var stored = users.GetItemByKey(new AdUser { ID = user });
                    return new object[] { stored.Budget, stored.ExcludeIps, Global.CurrentUser.Budget, vm.DayQuota, vm.IpExcludeStateDisplay,
                        plans.FindItemsAsync(user).Result.Select(p => p.Title).ToArray(), published.ToArray(), groups.FindItems(user).Count() + keywords.FindItems(user).Count() };
                });

                // Each backup is copied over its live value. The budget becomes 100 in the
                // database, on the current user and in DayQuota, and the two backed-up IPs are
                // shown as a count of 2.
                Assert.Equal(100m, r[0]);
                Assert.Equal("[\"2.2.2.2\",\"3.3.3.3\"]", r[1]);
                Assert.Equal(100m, r[2]);
                Assert.Equal(100m, r[3]);
                Assert.Equal("已设置(2)", r[4]);
                // The local-only plan, group and keyword are gone, and the edited plan has its
                // synced title back. Exactly one material-update event was published, and it was
                // not empty.
                Assert.Equal(new[] { "synced" }, (string[])r[5]);
                Assert.Equal(new[] { false }, (bool[])r[6]);
                Assert.Equal(0, r[7]);
            }
        }
    }
}

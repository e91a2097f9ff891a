/*
 * Builds GlobalAccountViewModel in a DataDomain over three stored users and the app's event
 * aggregator. It then publishes a change to the common accounts and switches Global.CurrentUser.
 * The bar's list and selection are read both before and after, and returned in one array for the
 * assertions.
 */
using System.Linq;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Module.Material.ViewModels;
using EvroVo.Tests.Data;
using EvroVo.Tests.Domain;
using Xunit;

namespace EvroVo.Tests.Material
{
    /// <summary>
    /// The account bar: the common accounts from the local database, kept in step with the
    /// account centre's changes, and the current account among them.
    /// </summary>
    public class GlobalAccountTests
    {
        [Fact]
        public void AccountBarListsTheCommonAccountsAndFollowsTheCurrentOne()
        {
            using (var world = new DataDomain())
            {
                var r = (object[])world.Run(() =>
                {
                    DomainTestContext.Ensure();
                    var users = DBContext.GetRepository<IUserRepository>();
                    // Only 11 and 13 are common, so the bar starts with those two in that order.
                    users.Insert(new AdUser { ID = 11, UserName = "a", IsCommon = true });
                    users.Insert(new AdUser { ID = 12, UserName = "b", IsCommon = false });
                    users.Insert(new AdUser { ID = 13, UserName = "c", IsCommon = true });
                    var ea = Global.EventAggregator;

                    var vm = new GlobalAccountViewModel(ea);
                    var listed = vm.CommonUsedAccounts.Select(a => a.UserId).ToArray();
                    // Read after the view model is built: it made the first listed account, 11,
                    // the global current account and its own selection.
                    var current = Global.CurrentUser.UserId;
                    var selected = vm.CurrentUser == vm.CommonUsedAccounts[0];

                    // The published list replaces the bar's accounts in its own order, 13 then 12.
                    // It also carries 12's YesterdayCost of 8, which the bar shows as
                    // YestodayConsume.
                    ea.GetEvent<CommonUseUsersChangeEvent>().Publish(new[] { new AdUser { ID = 13, UserName = "c" }, new AdUser { ID = 12, UserName = "b", YesterdayCost = 8 } });
                    // Setting the global current account moves the bar's selection to the entry
                    // with the same ID, index 1 here.
                    Global.CurrentUser = new Account { UserId = 12, UserName = "b" };

                    return new object[] { listed, current, selected, vm.CommonUsedAccounts.Select(a => a.UserId).ToArray(),
                        vm.CurrentUser == vm.CommonUsedAccounts[1], vm.CommonUsedAccounts[1].YestodayConsume };
                });

                Assert.Equal(new long[] { 11, 13 }, (long[])r[0]);
                Assert.Equal(11L, r[1]);
                Assert.True((bool)r[2]);
                Assert.Equal(new long[] { 13, 12 }, (long[])r[3]);
                Assert.True((bool)r[4]);
                Assert.Equal(8m, r[5]);
            }
        }
    }
}

/*
 * Tests FastFilterManager, a static registry of quick filters that each hold one filter per
 * material type. The first test registers two fake lists with Config, turns the local-modify
 * filter on and off, and reads the SQL conditions each list was filtered with. The second builds
 * the plans and groups view models over a real store in a DataDomain and asks the filter which
 * rows of each tab's list it accepts. State set by Config persists between calls, so the order of
 * registrations and lookups matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvroVo.Controls.Filters;
using EvroVo.Controls.Virtualize;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models;
using EvroVo.Module.Material.FastFilters;
using EvroVo.Module.Material.ViewModels.DeliveryManage;
using EvroVo.Tests.Data;
using Prism.Events;
using Xunit;

namespace EvroVo.Tests.Material
{
    /// <summary>
    /// The delivery page's quick filters: one switch turns the filter of each material list on or
    /// off, and the lists query again with the filter's SQL condition, or keep in memory the rows
    /// its check accepts.
    /// </summary>
    public class FastFilterTests
    {
        /// <summary>A material list that keeps the conditions it was last queried with.</summary>
        private class QueriedList : IDataSourceProvider
        {
            /// <summary>
            /// Replaced on every Filter call, so it holds only the latest conditions; empty until
            /// the first call.
            /// </summary>
            public List<string> Conditions = new List<string>();

            /// <summary>
            /// The list is always empty; the tests look only at the conditions it receives.
            /// </summary>
            public int Count => 0;

            public IEnumerable<long> IDs => Enumerable.Empty<long>();

            public event EventHandler<DataSourceChangedEventArgs> DataSourceChanged;

            public Task<IEnumerable> LoadDataByPiece(int offset, int count, CancellationToken cancelToken) => Task.FromResult<IEnumerable>(new object[0]);

            /// <summary>
            /// Stores the conditions, then raises DataSourceChanged so any listener sees the
            /// change.
            /// </summary>
            public void Filter(IEnumerable<string> sqlFilters)
            {
                Conditions = sqlFilters.ToList();
                DataSourceChanged?.Invoke(this, new DataSourceChangedEventArgs());
            }
        }

        [Fact]
        public void LocalChangeFilterQueriesEachMaterialListWithItsTable()
        {
            var keywords = new QueriedList();
            var plans = new QueriedList();
            // The keyword list is registered before the filter is fetched and the plan list after.
            // The later lookup still returns the same instance, so a registration updates the
            // existing quick filter rather than replacing it.
            FastFilterManager.Config((int)MaterialType.Keyword, keywords, null);
            var modified = FastFilterManager.GetFastFilter(FastFilterType.MaterialLocalModify);
            FastFilterManager.Config((int)MaterialType.AdPlan, plans, null);

            modified.IsActive = true;

            Assert.Same(modified, FastFilterManager.GetFastFilter(FastFilterType.MaterialLocalModify));
            // Each list gets one LocalStatus=2 condition qualified by its own table name or alias:
            // k for keywords, AdPlan for plans.
            Assert.Equal(new[] { " k.LocalStatus=2 " }, keywords.Conditions);
            Assert.Equal(new[] { " AdPlan.LocalStatus=2 " }, plans.Conditions);

            // Switching one list's filter off (as the indicator does) switches the quick filter off.
            modified.FiltersSource[(int)MaterialType.Keyword].IsActive = false;

            // Turning off one type's filter turns the whole quick filter off, which clears the
            // conditions of every list, not only the keyword one.
            Assert.False(modified.IsActive);
            Assert.Empty(keywords.Conditions);
            Assert.Empty(plans.Conditions);
            // A filter type that was never configured comes back as null.
            Assert.Null(FastFilterManager.GetFastFilter(FastFilterType.CreativeQualityFilter));
        }

        [Fact]
        public void PlansAndGroupsTabsHandTheQuickFiltersTheListTheyShow()
        {
            using (var world = new DataDomain())
            {
                // world.Run returns the lambda's result across the DataDomain, so titles are
                // gathered inside and asserted outside.
                var r = (string[])world.Run(() =>
                {
                    PlansGroupsTests.SignIn();
                    var plan = PlansGroupsTests.Downloaded("p", 0);
                    var changed = PlansGroupsTests.Downloaded("p2", 0);
                    // Only p2 and g2 get the Modify local status, so they are the rows the filter
                    // should keep.
                    changed.LocalStatus = (int)LocalOperateState.Modify;
                    DBContext.GetRepository<IAdPlanRepository>().InsertAsync(plan).Wait();
                    DBContext.GetRepository<IAdPlanRepository>().InsertAsync(changed).Wait();
                    DBContext.GetRepository<IAdGroupRepository>().Insert(new AdGroup { AdUserID = PlansGroupsTests.User, AdPlanLocalID = plan.ID, Title = "g", LocalStatus = 0 });
                    DBContext.GetRepository<IAdGroupRepository>().Insert(new AdGroup { AdUserID = PlansGroupsTests.User, AdPlanLocalID = plan.ID, Title = "g2", LocalStatus = (int)LocalOperateState.Modify });
                    var plans = new PlansManageViewModel(new EventAggregator());
                    // Loading each tab hands its list to the quick filter; the filter is read only
                    // after both loads have finished.
                    plans.LoadDataAsync().Wait();
                    var groups = new AdGroupManageViewModel(new EventAggregator());
                    groups.LoadDataAsync().Wait();

                    // What the quick filter keeps of the list it holds for each tab.
                    var modified = FastFilterManager.GetFastFilter(FastFilterType.MaterialLocalModify);
                    // Runs every item of the list the type's filter holds through IsMatch with a
                    // FilterEventArgs, then joins the titles it accepted. Returns null when no
                    // list was handed over.
                    Func<MaterialType, string> kept = type =>
                    {
                        var filter = modified.FiltersSource[(int)type];
                        return filter.ItemsSource == null ? null : string.Join(",", filter.ItemsSource.Cast<dynamic>().Where(item =>
                        {
                            var e = new FilterEventArgs(item);
                            filter.IsMatch(null, e);
                            return e.Accepted;
                        }).Select(item => (string)item.Title));
                    };
                    return new[] { kept(MaterialType.AdPlan), kept(MaterialType.AdGroup) };
                });

                Assert.Equal(new[] { "p2", "g2" }, r);
            }
        }
    }
}

/*
 * Checks that the plans tab writes grid edits and deletes straight to the user's database. One
 * plan is seeded as downloaded with budget 50, and one as local-only. PlansManageViewModel loads
 * both, a budget is changed on the grid item and read back from the repository, then both plans
 * are deleted and the remaining rows are checked. Sign-in and the downloaded plan come from
 * PlansGroupsTests.
 */
using System.Linq;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models;
using EvroVo.Module.Material.ViewModels.DeliveryManage;
using EvroVo.Tests.Data;
using Prism.Events;
using Xunit;

namespace EvroVo.Tests.Material
{
    /// <summary>
    /// The plans tab's save path ends in the user's database with the local state the uploader
    /// reads. Runs in a DataDomain of its own, signed in as one account.
    /// </summary>
    public class PlansManageTests
    {
        [Fact]
        public void PlanEditedInTheGridIsStoredAsModifiedAndDeleteMarksOnlinePlansAndDropsLocalOnes()
        {
            using (var world = new DataDomain())
            {
                var r = (object[])world.Run(() =>
                {
                    PlansGroupsTests.SignIn();
                    var repository = DBContext.GetRepository<IAdPlanRepository>();
                    var online = PlansGroupsTests.Downloaded("online", 50);
                    repository.InsertAsync(online).Wait();
                    var local = new AdPlan { AdUserID = PlansGroupsTests.User, Title = "local", ExpAmt = 0 };
                    repository.InsertAsync(local).Wait();

                    var viewModel = new PlansManageViewModel(new EventAggregator());
                    viewModel.LoadDataAsync().Wait();
                    // Setting ExpAmt on the grid item is enough: the row read straight after
                    // already holds 80 and LocalStatus 2, with no save call.
                    viewModel.Plans.Single(p => p.ID == online.ID).ExpAmt = 80;
                    var edited = repository.FindUpdateItems(PlansGroupsTests.User, new[] { online.ID }).Single();

                    // Deletes both plans: the online one stays stored with LocalStatus -1, the
                    // local one is removed, and the view model's list keeps one plan.
                    viewModel.DeletePlansAsync(viewModel.Plans.ToList()).Wait();
                    var deleted = repository.FindItemsByIds(new[] { online.ID, local.ID }).ToList();
                    return new object[] { edited.LocalStatus, edited.ExpAmt, deleted.Count, deleted[0].LocalStatus, viewModel.Plans.Count };
                });

                Assert.Equal(2, (int?)r[0]);
                Assert.Equal(80m, (decimal?)r[1]);
                Assert.Equal(1, (int)r[2]);
                Assert.Equal(-1, (int?)r[3]);
                Assert.Equal(1, (int)r[4]);
            }
        }
    }
}

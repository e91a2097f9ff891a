/*
 * Runs a sequence of IdeaLocalOperations calls inside a DataDomain on user 7's repositories. One
 * creative is added locally and one is inserted as if downloaded. After each step the test records
 * the creative's LocalStatus and Caption, or "gone" once the row no longer exists. Most steps also
 * prefix the operation result, and the strings are compared in order.
 */
using System.Linq;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Module.Material.ViewModels.DeliveryManage.Ideas;
using EvroVo.Tests.Data;
using Xunit;

namespace EvroVo.Tests.Material
{
    /// <summary>
    /// The creatives tab's local operations (IdeasManageViewModel's add, edit pane, delete,
    /// delete-and-recreate and restore) on the user's SQLite store, in a DataDomain.
    /// </summary>
    public class IdeasLocalStateTests
    {
        private const long User = 7;

        /// <summary>
        /// A plan and a group are stored first, because each creative carries both local IDs.
        /// </summary>
        private static object AddEditDeleteRestore()
        {
            var plan = new AdPlan { AdUserID = User, Title = "plan" };
            DBContext.GetRepository<IAdPlanRepository>(User).InsertAsync(plan).Wait();
            var groups = DBContext.GetRepository<IAdGroupRepository>(User);
            var groupEntity = new AdGroup { AdUserID = User, AdPlanLocalID = plan.ID, Title = "group" };
            groups.Insert(groupEntity);
            var group = groups.FindByID(groupEntity.ID);
            var adverts = DBContext.GetRepository<IAdAdvertRepository>(User);
            System.Func<long, AdIdeaModel> read = id => adverts.FindItemsByIds(new[] { id }).SingleOrDefault();
            // Reads the row again on every call, so each step sees the stored state rather than an
            // earlier model.
            System.Func<long, string> state = id => read(id) == null ? "gone" : read(id).LocalStatus + ":" + read(id).Caption;

            var added = IdeaLocalOperations.Add(adverts, group, User);
            var steps = new System.Collections.Generic.List<string> { state(added.ID) };
            IdeaLocalOperations.SetProperty(adverts, read(added.ID), nameof(AdIdeaModel.Caption), "鲜花速递");
            steps.Add(state(added.ID));
            // A creative that exists only locally is removed outright: Delete is returned and the
            // row is gone.
            steps.Add(IdeaLocalOperations.Delete(adverts, read(added.ID)) + ":" + state(added.ID));

            var synced = new AdAdvert { AdUserID = User, AdPlanLocalID = plan.ID, AdGroupLocalID = group.ID, AdAdvertID = 90001, Caption = "同步标题", Status = 1 };
            // Inserted through the online bulk path with server ID 90001; it starts with the
            // default local status.
            adverts.GetBulkInsertByOnline().Insert(new[] { synced });
            var syncedId = adverts.FindItems(User).Single(a => a.AdAdvertID == 90001).ID;
            IdeaLocalOperations.SetProperty(adverts, read(syncedId), nameof(AdIdeaModel.Caption), "新标题");
            steps.Add(state(syncedId));
            // A downloaded creative is only marked Delete and kept with its edited caption; the
            // call returns Modify.
            steps.Add(IdeaLocalOperations.Delete(adverts, read(syncedId)) + ":" + state(syncedId));
            // Editing a creative marked Delete is refused: SetProperty returns null and the row is
            // unchanged.
            steps.Add((IdeaLocalOperations.SetProperty(adverts, read(syncedId), nameof(AdIdeaModel.Caption), "x") == null) + ":" + state(syncedId));
            // Restore brings back the downloaded caption and the Default status, dropping the
            // local edit.
            steps.Add(IdeaLocalOperations.Restore(adverts, read(syncedId)) + ":" + state(syncedId));
            // ReCreate keeps the restored caption and marks the creative Modify.
            steps.Add(IdeaLocalOperations.ReCreate(adverts, read(syncedId)) + ":" + state(syncedId));
            return steps.ToArray();
        }

        [Fact]
        public void CreativeAddedEditedDeletedAndRestoredEndsWithItsLocalState()
        {
            using (var world = new DataDomain())
            {
                var steps = (string[])world.Run(AddEditDeleteRestore);

                Assert.Equal(new[]
                {
                    "New:", "New:鲜花速递", MaterialOperateType.Delete + ":gone",
                    "Modify:新标题", MaterialOperateType.Modify + ":Delete:新标题", "True:Delete:新标题",
                    MaterialOperateType.Modify + ":Default:同步标题", MaterialOperateType.Modify + ":Modify:同步标题"
                }, steps);
            }
        }
    }
}

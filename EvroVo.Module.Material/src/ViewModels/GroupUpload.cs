/*
 * Supplies the group layer of the material upload: the overrides give MaterialUpload<AdGroup> the
 * queries, server calls and local write-backs for groups, and each batch call returns one message
 * per item with null meaning success. FindUpdateItems also fills PictureList, which AfterPublish
 * later reads, so the picture sync acts only on the groups found by that query. AfterPublish
 * re-reads those groups to pick up online ids given during the run, unbinds the pictures each
 * group lost, then binds the ones it gained, and copies the current pictures into the backup of
 * every group that succeeded.
 */
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;
using EvroVo.Domain.Services;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// Uploads the chosen plans' (or groups') changed groups, then binds the pictures of groups
    /// whose picture changed (PictureStatus Modify): pictures added are bound, pictures
    /// dropped are unbound. A new group's online id is passed on to its keywords, creatives and
    /// advanced styles.
    /// </summary>
    public class GroupUpload : MaterialUpload<AdGroup>
    {
        /// <summary>
        /// Together with SelectedIDs, narrows the repository query for changed groups to the chosen
        /// plans or groups.
        /// </summary>
        public IList<long> SelectedPlanIDs { get; set; }
        public IList<long> SelectedIDs { get; set; }
        /// <summary>
        /// Starts empty, so AfterPublish does nothing unless FindUpdateItems has filled it; an
        /// empty query result returns early and leaves it as it was.
        /// </summary>
        private List<AdGroup> PictureList = new List<AdGroup>();

        public GroupUpload(UploadViewModel model) : base(model)
        {
        }

        protected override string LayerName => "推广组";
        protected override OptLayer Layer => OptLayer.Group;
        protected override MaterialNotifyType NotifyType => MaterialNotifyType.Group;
        protected override UploadPV.Uploadlayout AddLayout => UploadPV.Uploadlayout.GroupAdd;
        protected override UploadPV.Uploadlayout UpdateLayout => UploadPV.Uploadlayout.GroupUpdate;
        protected override UploadPV.Uploadlayout DeleteLayout => UploadPV.Uploadlayout.GroupDelete;
        protected override PVType AddPV => PVType.GroupUploadInsert;
        protected override PVType UpdatePV => PVType.GroupUploadUpdate;
        protected override PVType DeletePV => PVType.GroupUploadDelete;

        protected override List<AdGroup> FindUpdateItems()
        {
            using (var repo = DBContext.GetRepository<IAdGroupRepository>(UserID))
            {
                var items = repo.FindUpdateItems(UserID, SelectedPlanIDs, SelectedIDs);
                if (items == null || items.Count == 0)
                {
                    return null;
                }
                // The groups are read again by their local ids, and all later filters work on this
                // second result.
                var groups = repo.FindUpdateItems(items.Select(p => p.ID).ToList());
                // Picture candidates can include groups whose local status is Normal, because a
                // picture change alone does not mark the group for upload; groups flagged as
                // erroneous are left out.
                PictureList = groups.Where(p => p.PictureStatus == (int)PictureStatus.Modify && p.IsError != true).ToList();
                // Only groups with a local change go to the add, update or delete calls.
                return groups.Where(p => p.LocalStatus != (int)LocalStatus.Normal).ToList();
            }
        }

        protected override long LocalID(AdGroup item) => item.ID;
        protected override long OnlineID(AdGroup item) => item.AdGroupID;
        protected override string Title(AdGroup item) => item.Title;
        protected override int? LocalStatusOf(AdGroup item) => item.LocalStatus;
        protected override bool? IsErrorOf(AdGroup item) => item.IsError;
        protected override string ErrorsOf(AdGroup item) => item.Errors;

        protected override ResultData BatchDelete(List<AdGroup> items) => Service.BatchDeleteGroup(items);

        protected override List<string> BatchAdd(List<AdGroup> items)
        {
            // A plan uploaded in this run gave its groups its online id after they were read.
            using (var repo = DBContext.GetRepository<IAdGroupRepository>(UserID))
            {
                // Keyed by local id, so each item takes the AdPlanID now stored for it.
                var stored = repo.FindUpdateItems(items.Select(p => p.ID).ToList()).ToDictionary(p => p.ID);
                items.ForEach(p => p.AdPlanID = stored[p.ID].AdPlanID);
            }
            var result = Service.BatchAddGroup(items);
            if (result.Errno != 0)
            {
                // A failed call gives every item the same message, keeping one entry per item in
                // the same order as items.
                return items.Select(p => result.GetErrorMsg()).ToList();
            }
            result.Data.ConvertRaw();
            // The setter writes each new online id into AdGroupID, which SaveBackup later passes
            // on to the group's keywords, creatives and styles; "推广组未创建" is the text given for
            // groups left without an id.
            return PairAdded(items, result.Data.GroupIdList, (result.Data.FailureList ?? new List<Failure>()).Select(p => p.GetErrorMsg()), (p, id) => p.AdGroupID = id, "推广组未创建");
        }

        protected override List<string> BatchUpdate(List<AdGroup> items)
        {
            var result = Service.BatchUpdateGroup(items);
            if (result.Errno != 0)
            {
                return items.Select(p => result.GetErrorMsg()).ToList();
            }
            // An item counts as updated when its online id is in Success; otherwise it takes the
            // message of the failure with that id, or "推广组未更新". For online ids 5 and 6 with
            // Success [5] and one failure for 6, the result is [null, that failure's message].
            return items.Select(p => result.Data.Success != null && result.Data.Success.Contains(p.AdGroupID) ? null
                : result.Data.Failures?.FirstOrDefault(f => f.ID == p.AdGroupID)?.GetErrorMsg() ?? "推广组未更新").ToList();
        }

        protected override ResultData<List<AdStatusResultDto>> BatchGetStatus(List<long> ids) => Service.BatchGetGroupStatus(ids);

        protected override void SaveBackup(IUnitOfWork uow, AdGroup item, AdStatusResultDto status)
        {
            // The shown status comes from the server reply when there is one, otherwise the group
            // keeps its own DisplayStatus.
            var model = new SimpleGroupModel { ID = item.ID, AdPlanID = item.AdPlanID, AdGroupID = item.AdGroupID, DisplayStatus = status?.Show_Status ?? item.DisplayStatus };
            // All four writes go through the same unit of work, so the group's backup and its
            // children's new online id are stored together.
            uow.GetRepository<IAdGroupRepository>(UserID).UpdateBackup(model);
            uow.GetRepository<IAdSearchKeywordsRepository>(UserID).BatchUpdateAdGroupID(model);
            uow.GetRepository<IAdAdvertRepository>(UserID).BatchUpdateAdGroupID(model);
            uow.GetRepository<IAdZenmeNiaRepository>(UserID).BatchUpdateAdGroupID(model);
        }

        protected override void DeleteLocal(IUnitOfWork uow, AdGroup item)
        {
            uow.GetRepository<IAdGroupRepository>(UserID).Delete(item.ID);
        }

        private static List<AdPictureModel> Pictures(string json)
        {
            // A null or empty field reads as no pictures, so a group without a backup has all its
            // current pictures bound.
            return string.IsNullOrEmpty(json) ? new List<AdPictureModel>() : JsonConvert.DeserializeObject<List<AdPictureModel>>(json);
        }

        /// <summary>
        /// 推广组配图: binds what each group's picture list gained and unbinds what it lost
        /// since the last sync.
        /// </summary>
        protected override void AfterPublish(CancellationTokenSource tokenSource, ConcurrentBag<MaterialUpdateModel> updateModels)
        {
            if (PictureList.Count == 0)
            {
                return;
            }
            // The work runs inside the PicUpdate upload step, counted by the number of candidate
            // groups.
            Model.UploadPV.Do(UploadPV.Uploadlayout.PicUpdate, PictureList.Count, () =>
            {
                using (var repo = DBContext.GetRepository<IAdGroupRepository>(UserID))
                {
                    // New groups got their online id above.
                    var stored = repo.FindUpdateItems(PictureList.Select(p => p.ID).ToList()).Where(p => p.AdGroupID > 0).ToList();
                    // Differences are worked out by PicID: with a backup of {1, 2} and current
                    // pictures {2, 3}, picture 3 is bound and picture 1 is unbound.
                    var binds = new List<PicGroupInput>();
                    var unbinds = new List<UnbindPicGroupInput>();
                    foreach (var group in stored)
                    {
                        var now = Pictures(group.Picture);
                        var before = Pictures(group.PictureBackup);
                        // A bind entry is added even when nothing was gained, so every stored
                        // group reaches the bind call unless its unbind failed.
                        binds.Add(new PicGroupInput(group) { data = now.Where(p => before.All(b => b.PicID != p.PicID)).Select(p => new PicDto(p)).ToList() });
                        var dropped = before.Where(b => now.All(p => p.PicID != b.PicID)).Select(b => b.PicID).ToList();
                        // Unbind entries are added only for groups that lost at least one picture.
                        if (dropped.Count > 0)
                        {
                            unbinds.Add(new UnbindPicGroupInput(group) { data = dropped });
                        }
                    }
                    // online group id -> why its pictures were refused
                    var failed = new Dictionary<long, string>();
                    // Unbinding comes first; when that call fails, all of its groups are marked
                    // failed and are kept out of the bind call below.
                    if (unbinds.Count > 0)
                    {
                        var unbindResult = Service.BatchUnbindPicGroup(unbinds);
                        if (unbindResult.Errno != 0)
                        {
                            unbinds.ForEach(p => failed[p.group_id] = unbindResult.GetErrorMsg());
                        }
                    }
                    var bindResult = Service.BatchBindPicGroup(binds.Where(p => !failed.ContainsKey(p.group_id)).ToList());
                    if (bindResult.Errno != 0)
                    {
                        // A failed bind call marks every group it was sent for, leaving earlier
                        // unbind messages as they are.
                        binds.Where(p => !failed.ContainsKey(p.group_id)).ToList().ForEach(p => failed[p.group_id] = bindResult.GetErrorMsg());
                    }
                    else
                    {
                        // On a successful call, only the groups listed as failures are marked,
                        // with a message built from their errno.
                        bindResult.Data?.Failures?.ForEach(f => failed[f.group_id] = Failure.GetErrorMsg(f.errno, null));
                    }
                    int errorCount = 0;
                    foreach (var group in stored)
                    {
                        // A failed group keeps its picture status and backup, so its difference
                        // stays in place for a later run.
                        if (failed.ContainsKey(group.AdGroupID))
                        {
                            Model.AddErrorResult(new UploadErrorModel(LayerName, "推广组配图", $"推广组：“{group.Title}”配图上传失败，原因：{failed[group.AdGroupID]}"));
                            errorCount++;
                            continue;
                        }
                        // The current pictures become the backup and PictureStatus is cleared, so
                        // the next comparison starts from what the server now holds.
                        repo.UpdatePicBackup(new SimplePicModel { ID = group.ID, Picture = group.Picture, PicStatusCode = group.PicStatusCode, PictureStatus = null });
                        updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Group, MaterialOperateType.Modify, group.ID, true));
                    }
                    // Counts only groups that succeeded: five stored groups with two failures give
                    // a count of 3, and no event is sent when all of them failed.
                    if (stored.Count > errorCount)
                    {
                        Model.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.GroupUploadPicUpdate, stored.Count - errorCount));
                    }
                }
            });
        }
    }
}

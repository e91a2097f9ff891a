/*
 * Runs one layer's part of an upload in two calls that must come in order. ValidateData fills the
 * three work lists and reports how many items were queued or refused. ProcessPublish then works
 * through those lists. Each step runs inside Model.UploadPV.Do and reports progress through Model,
 * ValidateResult and UploadResult. The token is checked between steps, so a step that has started
 * always finishes. Every item written back locally is also added to the caller's shared bag of
 * MaterialUpdateModel.
 */
using EvroVo.Common;
using EvroVo.Domain.Data;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;
using EvroVo.Domain.Services;
using Prism.Mvvm;
using NewLife;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// One layer's uploader as UploadViewModel runs it.
    /// </summary>
    public interface IMaterialUpload
    {
        int Total { get; }

        void ValidateData();

        /// <summary>
        /// Returns the OR of the notify flags of every step that ran, whether or not it succeeded,
        /// or None if cancelled before the first step.
        /// </summary>
        MaterialNotifyType ProcessPublish(CancellationTokenSource tokenSource, ConcurrentBag<MaterialUpdateModel> updateModels);
    }

    /// <summary>
    /// What the group, keyword, creative and advanced-style uploaders share with PlanUpload:
    /// ValidateData sorts the pending items of the chosen ids by LocalStatus (1 and 3 add,
    /// 2 update, -1 delete; items flagged IsError are only counted as errors), ProcessPublish
    /// sends deletes, adds and updates in that order, fetches the statuses of what was accepted
    /// and writes it back through the repository's UpdateBackup. Refused items keep their
    /// LocalStatus and are listed with the platform's reason.
    /// </summary>
    public abstract class MaterialUpload<T> : BindableBase, IMaterialUpload where T : class
    {
        /// <summary>
        /// Fetched from ServiceFactory in the constructor and bound to the current user, so every
        /// batch call in a subclass acts for that account.
        /// </summary>
        protected IDianjingService Service;
        public UploadViewModel Model { get; set; }
        public List<T> AddList { get; set; } = new List<T>();
        public List<T> UpdateList { get; set; } = new List<T>();
        public List<T> DeleteList { get; set; } = new List<T>();
        public int Total { get { return AddList.Count + UpdateList.Count + DeleteList.Count; } }
        /// <summary>
        /// Not assigned in this class; the caller must set it before ValidateData, which adds its
        /// counts to it.
        /// </summary>
        public UploadResultItemModel ValidateResult { get; set; }
        /// <summary>
        /// Also never assigned here; ProcessPublish and Save dereference it, so it must be set
        /// first.
        /// </summary>
        public UploadResultItemModel UploadResult { get; set; }
        public long UserID { get; set; }

        protected MaterialUpload(UploadViewModel model)
        {
            this.Model = model;
            // Reads Global.CurrentUser, so a user must already be logged in when an uploader is
            // built.
            this.UserID = Global.CurrentUser.UserId;
            this.Service = ServiceFactory.GetService<IDianjingService>();
            this.Service.Account = Global.CurrentUser;
        }

        /// <summary>
        /// 推广组、关键词、创意、凤舞
        /// </summary>
        protected abstract string LayerName { get; }
        protected abstract OptLayer Layer { get; }
        protected abstract MaterialNotifyType NotifyType { get; }
        protected abstract UploadPV.Uploadlayout AddLayout { get; }
        protected abstract UploadPV.Uploadlayout UpdateLayout { get; }
        protected abstract UploadPV.Uploadlayout DeleteLayout { get; }
        protected abstract PVType AddPV { get; }
        protected abstract PVType UpdatePV { get; }
        protected abstract PVType DeletePV { get; }

        /// <summary>
        /// The pending items of the ids the upload was asked for.
        /// </summary>
        protected abstract List<T> FindUpdateItems();
        protected abstract long LocalID(T item);
        /// <summary>
        /// An online id above zero means the item exists on the platform. Deletes send only those
        /// items.
        /// </summary>
        protected abstract long OnlineID(T item);
        protected abstract string Title(T item);
        protected abstract int? LocalStatusOf(T item);
        protected abstract bool? IsErrorOf(T item);
        protected abstract string ErrorsOf(T item);

        /// <summary>
        /// Returns one result for the whole batch. Errno 0 counts as success for every item in the
        /// list.
        /// </summary>
        protected abstract ResultData BatchDelete(List<T> items);
        /// <summary>
        /// Sends new items; per item null when accepted (its online id then set on it), else the
        /// reason it was refused.
        /// </summary>
        protected abstract List<string> BatchAdd(List<T> items);

        /// <summary>
        /// BatchAdd's answer per item, the platform's new ids in the order sent: an item with an id gets
        /// it (null reason), one without takes the next failure's text, or notCreated.
        /// </summary>
        protected static List<string> PairAdded(List<T> items, List<long> ids, IEnumerable<string> failures, Action<T, long> setId, string notCreated)
        {
            // Failure texts are used up in order, and only by items that got no id. Example: items
            // A, B, C, ids [11, 0], failures ["x"]. A gets id 11 and a null reason, B gets "x",
            // and C gets notCreated because ids has no third entry.
            var failureQueue = new Queue<string>(failures);
            var reasons = new List<string>();
            for (int i = 0; i < items.Count; i++)
            {
                // A null or short id list counts as 0 for the missing places, which makes the item
                // a failure.
                var id = ids != null && ids.Count > i ? ids[i] : 0;
                if (id > 0)
                {
                    setId(items[i], id);
                    reasons.Add(null);
                }
                else
                {
                    reasons.Add(failureQueue.Count > 0 ? failureQueue.Dequeue() : notCreated);
                }
            }
            return reasons;
        }
        /// <summary>
        /// Sends changed items; per item null when accepted, else the reason it was refused.
        /// </summary>
        protected abstract List<string> BatchUpdate(List<T> items);
        protected abstract ResultData<List<AdStatusResultDto>> BatchGetStatus(List<long> ids);
        /// <summary>
        /// Writes the accepted item back (UpdateBackup with its online id and status).
        /// </summary>
        protected abstract void SaveBackup(IUnitOfWork uow, T item, AdStatusResultDto status);
        protected abstract void DeleteLocal(IUnitOfWork uow, T item);

        /// <summary>
        /// Work after the three steps (pictures of groups, tags of keywords).
        /// </summary>
        protected virtual void AfterPublish(CancellationTokenSource tokenSource, ConcurrentBag<MaterialUpdateModel> updateModels)
        {
        }

        public virtual void ValidateData()
        {
            int errorCount = 0;
            List<string> errInfos = new List<string>();
            // When the upload does not include this layer, nothing is sorted. Zero counts are
            // still reported and ValidateCompleteCount is still raised, so the caller's tally of
            // finished layers keeps moving.
            var items = Model.OptLayer.Has(Layer) ? FindUpdateItems() : null;
            if (items != null)
            {
                foreach (var item in items)
                {
                    if (IsErrorOf(item) == true)
                    {
                        errorCount++;
                        // Newlines in the stored errors become semicolons, so each refused item
                        // stays on one line of the report.
                        errInfos.Add($"{LayerName}“{Title(item)}”错误：{ErrorsOf(item)?.Replace(Environment.NewLine, ";")}");
                        continue;
                    }
                    // A null status or any value outside these four leaves the item out of every
                    // list and every count.
                    switch (LocalStatusOf(item))
                    {
                        case (int)LocalStatus.Add:
                        case (int)LocalStatus.Error:
                            AddList.Add(item);
                            break;
                        case (int)LocalStatus.Update:
                            UpdateList.Add(item);
                            break;
                        case (int)LocalStatus.Delete:
                            DeleteList.Add(item);
                            break;
                    }
                }
            }
            Model.AddValidateErrors(errInfos);
            // The success count here is the number of items queued, not the number uploaded.
            ValidateResult.AddSuccessCount(Total);
            ValidateResult.AddErrorCount(errorCount);
            Model.ValidateCompleteCount++;
        }

        /// <summary>
        /// Errors are counted through a ref local because it is called from inside the step
        /// lambdas, where each step keeps its own counter.
        /// </summary>
        private void AddError(T item, string operate, string reason, ref int errorCount)
        {
            Model.AddErrorResult(new UploadErrorModel(LayerName, operate + LayerName, $"{LayerName}：“{Title(item)}”上传失败，原因：{reason}"));
            errorCount++;
        }

        public MaterialNotifyType ProcessPublish(CancellationTokenSource tokenSource, ConcurrentBag<MaterialUpdateModel> updateModels)
        {
            MaterialNotifyType notifyType = MaterialNotifyType.None;
            if (tokenSource.IsCancellationRequested)
            {
                return notifyType;
            }

            if (DeleteList.Count > 0)
            {
                Model.UploadPV.Do(DeleteLayout, DeleteList.Count, () =>
                {
                    int successCount = 0, errorCount = 0;
                    // The flags are set as soon as the step starts, so the UI refresh is requested
                    // even when the batch fails.
                    notifyType |= NotifyType | MaterialNotifyType.RefreshUI;
                    // Items never sent to the platform are only removed here.
                    var onlineList = DeleteList.Where(p => OnlineID(p) > 0).ToList();
                    // When no item has an online id, the platform is not called and a default
                    // ResultData decides the branch.
                    ResultData result = onlineList.Count > 0 ? BatchDelete(onlineList) : new ResultData();
                    if (result.Errno == 0)
                    {
                        using (var uow = DBContext.CreateUnitOfWork(false))
                        {
                            // Every item in DeleteList is removed locally, including those never
                            // uploaded. The work runs in one unit of work that is committed once
                            // after the loop.
                            foreach (var item in DeleteList)
                            {
                                DeleteLocal(uow, item);
                                updateModels.Add(new MaterialUpdateModel(NotifyType, MaterialOperateType.Delete, LocalID(item), true));
                                successCount++;
                            }
                            uow.Commit();
                        }
                        Model.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(DeletePV, successCount));
                    }
                    else
                    {
                        string errno = result.GetErrorMsg();
                        // A batch-level failure marks every item in the list as failed with the
                        // same message.
                        DeleteList.ForEach(p => AddError(p, "删除", errno, ref errorCount));
                    }
                    // Deletes report success and failure together here. Adds and updates report
                    // failures in the step and successes later in Save.
                    Model.AddCompleteCount(successCount + errorCount);
                    UploadResult.AddSuccessCount(successCount);
                    UploadResult.AddErrorCount(errorCount);
                });
            }

            if (tokenSource.IsCancellationRequested)
            {
                return notifyType;
            }

            if (AddList.Count > 0)
            {
                Model.UploadPV.Do(AddLayout, AddList.Count, () =>
                {
                    notifyType |= NotifyType | MaterialNotifyType.RefreshUI;
                    int errorCount = 0;
                    // The code reads the result by index, so BatchAdd must return exactly one
                    // entry per AddList item, in the same order.
                    var reasons = BatchAdd(AddList);
                    var successList = new List<T>();
                    for (int i = 0; i < AddList.Count; i++)
                    {
                        if (reasons[i] == null)
                        {
                            successList.Add(AddList[i]);
                        }
                        else
                        {
                            AddError(AddList[i], "新增", reasons[i], ref errorCount);
                        }
                    }
                    Model.AddCompleteCount(errorCount);
                    UploadResult.AddErrorCount(errorCount);
                    // Save is also called with an empty list and returns at once. The platform
                    // status is fetched before anything is written.
                    Save(successList, MaterialOperateType.Insert, updateModels);
                    if (successList.Count > 0)
                    {
                        Model.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(AddPV, successList.Count));
                    }
                });
            }

            if (tokenSource.IsCancellationRequested)
            {
                return notifyType;
            }

            if (UpdateList.Count > 0)
            {
                Model.UploadPV.Do(UpdateLayout, UpdateList.Count, () =>
                {
                    notifyType |= NotifyType | MaterialNotifyType.RefreshUI;
                    int errorCount = 0;
                    // The same per-index rule as for adds: there must be one reason per UpdateList
                    // item.
                    var reasons = BatchUpdate(UpdateList);
                    var successList = new List<T>();
                    for (int i = 0; i < UpdateList.Count; i++)
                    {
                        if (reasons[i] == null)
                        {
                            successList.Add(UpdateList[i]);
                        }
                        else
                        {
                            AddError(UpdateList[i], "更新", reasons[i], ref errorCount);
                        }
                    }
                    Model.AddCompleteCount(errorCount);
                    UploadResult.AddErrorCount(errorCount);
                    Save(successList, MaterialOperateType.Modify, updateModels);
                    if (successList.Count > 0)
                    {
                        Model.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(UpdatePV, successList.Count));
                    }
                });
            }

            // Follow-up work runs only when no cancellation came during the three steps.
            if (!tokenSource.IsCancellationRequested)
            {
                AfterPublish(tokenSource, updateModels);
            }
            return notifyType;
        }

        /// <summary>
        /// Fetches the accepted items' statuses in one batch (if that fails they are saved
        /// without one) and writes them back in one unit of work.
        /// </summary>
        private void Save(List<T> successList, MaterialOperateType operate, ConcurrentBag<MaterialUpdateModel> updateModels)
        {
            if (successList.Count == 0)
            {
                return;
            }
            // The statuses of all accepted items are requested in one call, using their online
            // ids.
            var statuses = BatchGetStatus(successList.Select(OnlineID).ToList());
            using (var uow = DBContext.CreateUnitOfWork(false))
            {
                foreach (var item in successList)
                {
                    // The status is null when the status call failed or returned no entry for this
                    // id. SaveBackup must accept a null status.
                    var status = statuses.Errno == 0 && statuses.Data != null ? statuses.Data.FirstOrDefault(s => s.ID == OnlineID(item)) : null;
                    SaveBackup(uow, item, status);
                    updateModels.Add(new MaterialUpdateModel(NotifyType, operate, LocalID(item), true));
                }
                uow.Commit();
            }
            // Successes are counted only after the commit. A failed write-back therefore never
            // adds to the success totals.
            Model.AddCompleteCount(successList.Count);
            UploadResult.AddSuccessCount(successList.Count);
        }
    }
}

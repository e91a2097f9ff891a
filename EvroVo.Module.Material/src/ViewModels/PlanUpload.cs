/*
 * Sends locally edited ad plans to the remote service and writes the outcome back to the local
 * database and the shared upload view model. ValidateData runs first. It loads the selected
 * pending plans, reports the ones flagged as errors, and sorts the rest into the add, update and
 * delete lists by local status. ProcessPublish then works through those lists in a fixed order:
 * delete, then add, then update. Each stage is timed through the view model's UploadPV and records
 * per-item results, progress counts and update notices for the caller. Both methods share the
 * three lists and the ValidateResult and UploadResult counters, which the caller must assign
 * beforehand.
 */
using EvroVo.Common.Extensions;
using EvroVo.Common;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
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
using System.Windows;

namespace EvroVo.Module.Material.ViewModels
{
    public class PlanUpload : BindableBase
    {
        /// <summary>
        /// Service client bound to the current user's account in the constructor; every remote call
        /// in ProcessPublish goes through it.
        /// </summary>
        private IDianjingService Service;
        public UploadViewModel Model { get; set; }
        public List<AdPlan> AddList { get; set; } = new List<AdPlan>();
        public List<AdPlan> UpdateList { get; set; } = new List<AdPlan>();
        public List<AdPlan> DeleteList { get; set; } = new List<AdPlan>();
        /// <summary>
        /// IDs passed to FindUpdateItems during validation; the caller must set them before
        /// ValidateData, since nothing in this class assigns them.
        /// </summary>
        public IList<long> SelectedIDs { get; set; }
        /// <summary>
        /// Number of items queued for upload, recomputed from the lists on each read, so it
        /// reflects whatever ValidateData has added so far.
        /// </summary>
        public int Total { get { return AddList.Count + UpdateList.Count + DeleteList.Count; } }
        /// <summary>
        /// Neither result holder is created in this class; the caller must supply both before
        /// ValidateData and ProcessPublish use them.
        /// </summary>
        public UploadResultItemModel ValidateResult { get; set; }
        public UploadResultItemModel UploadResult { get; set; }
        /// <summary>
        /// Taken from the current user at construction and used to open every repository, so all
        /// local reads and writes are scoped to that user.
        /// </summary>
        public long UserID { get; set; }
        public PlanUpload(UploadViewModel model)
        {
            this.Model = model;
            this.UserID = Global.CurrentUser.UserId;
            this.Service = ServiceFactory.GetService<IDianjingService>();
            this.Service.Account = Global.CurrentUser;
        }
        /// <summary>
        /// Fills the three work lists and reports the validation outcome. The lists are never
        /// cleared, so calling this twice appends the same items again.
        /// </summary>
        public void ValidateData()
        {
            int errorCount = 0;
            List<string> errInfos = new List<string>();
            using (var repo = DBContext.GetRepository<IAdPlanRepository>(UserID))
            {
                // Items are loaded only when the Plan layer is chosen. Otherwise the lists stay
                // empty and zero successes are recorded.
                var items = Model.OptLayer.Has(OptLayer.Plan) ? repo.FindUpdateItems(UserID, SelectedIDs) : null;
                if (items != null && items.Count > 0)
                {
                    foreach (var item in items)
                    {
                        // An item marked as erroneous is counted and described, then skipped, so
                        // it never reaches a work list and is never uploaded. Multi-line error
                        // text is joined with semicolons so each error fits in one entry.
                        if (item.IsError == true)
                        {
                            errorCount++;
                            errInfos.Add($"推广计划“{item.Title}”错误：{item.Errors?.Replace(Environment.NewLine,";")}");
                            continue;
                        }

                        // Items whose local status is none of add, update or delete fall through
                        // silently: they are neither queued nor counted as errors.
                        switch (item.LocalStatus)
                        {
                            case (int)LocalStatus.Add:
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
            }

            // The error list is appended on the UI dispatcher thread. Invoke blocks until that is
            // done, so the list is complete before the counters below change.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Model.ValidateErrors.AddRange(errInfos);
            });

            // Success is the number of queued items, not the number read. Example: of five items,
            // one flagged as an error, three to add and one with another status give 3 successes
            // and 1 error; the fifth appears in neither count.
            ValidateResult.AddSuccessCount(Total);
            ValidateResult.AddErrorCount(errorCount);

            // Increments the shared completion counter once per call, whatever the outcome.
            Model.ValidateCompleteCount++;
        }
        /// <summary>
        /// Runs the three upload stages and returns the notification flags they set. Cancellation
        /// is checked only before each stage, so a stage that has started always runs to its end;
        /// if cancellation comes before the first stage, None is returned. The lambdas can update
        /// notifyType because UploadPV.Do invokes its callback synchronously before returning.
        /// </summary>
        public MaterialNotifyType ProcessPublish(CancellationTokenSource tokenSource, ConcurrentBag<MaterialUpdateModel> updateModels)
        {
            MaterialNotifyType notifyType = MaterialNotifyType.None;
            if (tokenSource.IsCancellationRequested)
            {
                return notifyType;
            }

            if (DeleteList.Count > 0)
            {
                // Do records this stage's count and elapsed time once the lambda returns.
                Model.UploadPV.Do(UploadPV.Uploadlayout.PlanDelete, DeleteList.Count, () =>
                {
                    int completeCount = 0, successCount = 0, errorCount = 0, deleteCount = 0;
                    notifyType |= MaterialNotifyType.Plan | MaterialNotifyType.RefreshUI;
                    // All deletions go to the service in one batch, so they succeed or fail
                    // together: a nonzero Errno marks every item as failed with the same message.
                    ResultData result = Service.BatchDeletePlan(DeleteList);
                    if (result.Errno == 0)
                    {
                        // Local deletions share one unit of work and are committed together after
                        // the loop. The IDs returned by each delete travel in the Tag of that
                        // item's update notice.
                        using (var uow = DBContext.CreateUnitOfWork(false))
                        {
                            var repo = uow.GetRepository<IAdPlanRepository>(UserID);
                            foreach (var item in DeleteList)
                            {
                                var badgetIds = repo.Delete(item.ID);
                                updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Plan, MaterialOperateType.Delete, item.ID, true) { Tag = badgetIds });
                                deleteCount++;
                                successCount++;
                                completeCount++;
                            }
                            uow.Commit();
                            repo.Dispose();
                        }
                        if (deleteCount > 0)
                        {
                            // The page-view event carries the number of plans removed locally.
                            Model.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.PlanUploadDelete, deleteCount));
                        }
                    }
                    else
                    {
                        string errno = result.GetErrorMsg();
                        DeleteList.ForEach(p =>
                        {
                            string remark = $"推广计划：“{p.Title}”上传失败，原因：{errno}";
                            UploadErrorModel errorModel = new UploadErrorModel("推广计划", "删除推广计划", remark);
                            Model.AddErrorResult(errorModel);
                            errorCount++;
                            completeCount++;
                        });
                    }
                    // Progress and result counts are posted once for the whole stage, after every
                    // item is handled.
                    Model.AddCompleteCount(completeCount);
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
                Model.UploadPV.Do(UploadPV.Uploadlayout.PlanAdd, AddList.Count, () =>
                {
                    int completeCount = 0, successCount = 0, errorCount = 0, addSuccessCount = 0;
                    notifyType |= MaterialNotifyType.Plan | MaterialNotifyType.RefreshUI;
                    List<AdPlan> addSuccessList = new List<AdPlan>();
                    // Plans are added one call at a time, so one failure does not stop the rest. A
                    // successful call returns the server's plan ID. It is stored in AdPlanID and
                    // used for the status lookup and the local save below.
                    foreach (var item in AddList)
                    {
                        ResultData result = Service.AddPlan(item);
                        if (result.Errno == 0)
                        {
                            addSuccessCount++;
                            item.AdPlanID = result.Data.ToInt();
                            addSuccessList.Add(item);
                        }
                        else
                        {
                            string remark = $"推广计划：“{item.Title}”上传失败，原因：{result.GetErrorMsg()}";
                            UploadErrorModel errorModel = new UploadErrorModel("推广计划", "新增推广计划", remark);
                            Model.AddErrorResult(errorModel);

                            errorCount++;
                            completeCount++;
                        }
                    }

                    // Failed items are already counted; successful ones are counted only here,
                    // once their local backup is written.
                    if (addSuccessList.Count > 0)
                    {
                        // One status request covers every newly added plan. If it fails or returns
                        // no data, the plans are still saved, only without a refreshed
                        // DisplayStatus.
                        var batchTempResult = Service.BatchGetPlanStatus(addSuccessList.Select(p => p.AdPlanID).ToList());

                        using (var uow = DBContext.CreateUnitOfWork(false))
                        {
                            var repo = uow.GetRepository<IAdPlanRepository>(UserID);
                            var repoGroup = uow.GetRepository<IAdGroupRepository>(UserID);
                            foreach (var item in addSuccessList)
                            {
                                if (batchTempResult.Errno == 0 && batchTempResult.Data != null && batchTempResult.Data.Count > 0)
                                {
                                    foreach (var batchTemp in batchTempResult.Data)
                                    {
                                        if (batchTemp.ID == item.AdPlanID)
                                        {
                                            item.DisplayStatus = batchTemp.Show_Status;
                                            break;
                                        }
                                    }
                                }
                                repo.UpdateBackup(item);
                                updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Plan, MaterialOperateType.Insert, item.ID, true));
                                // The plan, now carrying its server ID, is also passed to the
                                // group repository in the same unit of work, so both writes commit
                                // together.
                                repoGroup.BatchUpdateAdPlanID(item);
                                successCount++;
                                completeCount++;
                            }
                            uow.Commit();
                            repo.Dispose();
                            repoGroup.Dispose();
                        }
                    }
                    Model.AddCompleteCount(completeCount);
                    UploadResult.AddSuccessCount(successCount);
                    UploadResult.AddErrorCount(errorCount);

                    // This count comes from the upload loop, that is, from plans the service
                    // accepted, rather than from the local save.
                    if (addSuccessCount > 0)
                    {
                        Model.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.PlanUploadInsert, addSuccessCount));
                    }
                });
            }

            if (tokenSource.IsCancellationRequested)
            {
                return notifyType;
            }

            if (UpdateList.Count > 0)
            {
                Model.UploadPV.Do(UploadPV.Uploadlayout.PlanUpdate, UpdateList.Count, () =>
                {
                    int updateCount = 0;
                    notifyType |= MaterialNotifyType.Plan | MaterialNotifyType.RefreshUI;
                    List<AdPlan> successList = new List<AdPlan>();
                    // Each plan goes to the batch endpoint in a one-element list, so the
                    // response's Success and Failures lists refer to that plan alone. Unlike the
                    // delete and add stages, counts are posted per item as results arrive.
                    foreach (var item in UpdateList)
                    {
                        List<AdPlan> tempItems = new List<AdPlan>() { item };
                        var result = Service.BatchUpdatePlan(tempItems);
                        if (result.Errno == 0)
                        {
                            BatchUpdateResultDto dto = result.Data;
                            foreach (var tempItem in tempItems)
                            {
                                bool isSuccess = false;
                                // A plan counts as a success only when its AdPlanID appears in
                                // dto.Success; otherwise dto.Failures is searched for a reason.
                                if (dto.Success != null && dto.Success.Count > 0)
                                {
                                    foreach (long successItem in dto.Success)
                                    {
                                        if (tempItem.AdPlanID == successItem)
                                        {
                                            isSuccess = true;
                                            successList.Add(tempItem);
                                            Model.AddCompleteCount(1);
                                            UploadResult.AddSuccessCount(1);
                                            break;
                                        }
                                    }
                                }

                                // A plan found in neither list adds nothing to any count, so the
                                // complete, success and error totals can fall short of the stage
                                // count.
                                if (!isSuccess)
                                {
                                    if (dto.Failures != null && dto.Failures.Count > 0)
                                    {
                                        foreach (var failItem in dto.Failures)
                                        {
                                            if (tempItem.AdPlanID == failItem.ID)
                                            {
                                                string remark = $"推广计划：“{tempItem.Title}”上传失败，原因：{failItem.GetErrorMsg()}";
                                                UploadErrorModel errorModel = new UploadErrorModel("推广计划", "更新推广计划", remark);
                                                Model.AddErrorResult(errorModel);
                                                Model.AddCompleteCount(1);
                                                UploadResult.AddErrorCount(1);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A call-level error marks the single plan in tempItems as failed with
                            // the call's message.
                            string errno = result.GetErrorMsg();
                            tempItems.ForEach(p =>
                            {
                                string remark = $"推广计划：“{p.Title}”上传失败，原因：{errno}";
                                UploadErrorModel errorModel = new UploadErrorModel("推广计划", "更新推广计划", remark);
                                Model.AddErrorResult(errorModel);
                                Model.AddCompleteCount(1);
                                UploadResult.AddErrorCount(1);
                            });
                        }
                    }

                    if (successList.Count > 0)
                    {
                        // As in the add stage, one status request refreshes DisplayStatus for all
                        // updated plans before their backups are saved in a single unit of work.
                        var batchTempResult = Service.BatchGetPlanStatus(successList.Select(p => p.AdPlanID).ToList());

                        using (var uow = DBContext.CreateUnitOfWork(false))
                        {
                            var repo = uow.GetRepository<IAdPlanRepository>(UserID);
                            foreach (var item in successList)
                            {
                                if (batchTempResult.Errno == 0 && batchTempResult.Data != null && batchTempResult.Data.Count > 0)
                                {
                                    foreach (var batchTemp in batchTempResult.Data)
                                    {
                                        if (batchTemp.ID == item.AdPlanID)
                                        {
                                            item.DisplayStatus = batchTemp.Show_Status;
                                            break;
                                        }
                                    }
                                }
                                repo.UpdateBackup(item);
                                updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Plan, MaterialOperateType.Insert, item.ID, true));
                                updateCount++;
                            }
                            uow.Commit();
                            repo.Dispose();
                        }
                    }
                    // The event reports the number of plans saved locally after a successful
                    // update.
                    if (updateCount > 0)
                    {
                        Model.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.PlanUploadUpdate, updateCount));
                    }
                });
            }
            return notifyType;
        }
    }
}

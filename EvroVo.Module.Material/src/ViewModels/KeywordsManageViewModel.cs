using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections;
using System.Windows.Controls;
using System.Threading;
using System.Windows;
using Microsoft.Win32;
using Prism.Commands;
using Dapper.FastCrud;
using EvroVo.Common.Utils;
using EvroVo.Common.Helpers;
using EvroVo.Controls;
using AutoMapper;
using System.Dynamic;
using EvroVo.Domain.Models;
using EvroVo.Domain.Events;
using EvroVo.Common.Interfaces;
using System.Diagnostics.CodeAnalysis;
using EvroVo.Common;
using Prism.Events;
using EvroVo.Common.Constants;
using EvroVo.Domain;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;

namespace EvroVo.Module.Material.ViewModels
{
    public partial class KeywordsManageViewModel : BaseViewModel, INevigate, IExport
    {
        /// <summary>
        /// Reverts local edits on the selected keywords: each row goes back to its backup values,
        /// or is deleted if it was only ever added locally. The database work runs on a thread-pool
        /// thread. The CA1502 suppression covers the long per-state switch.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502")]
        private void SaveItems()
        {
            // The progress bar is shown on the calling thread, then incremented and closed from
            // the worker. Each loaded model advances it by one.
            var progressBar = UIHelper.ShowProgress();
            progressBar.ImageSource = ImageConstants.ConfirmImageSource;

            ThreadPool.QueueUserWorkItem((o) =>
            {
                // Both lists are filled by the consumer and read only after the unit of work ends.
                // updateModels feeds the change event and deleteIDs feeds DataProvider.Update.
                var updateModels = new List<MaterialUpdateModel>();
                var deleteIDs = new List<long>();
                using (var unitOfWork = DBContext.CreateUnitOfWork(false))
                {
                    var repository = unitOfWork.GetRepository<IAdSearchKeywordsRepository>();
                    // These column names match the fields the consumer sets on dbModel before each
                    // bulkUpdater.Update call.
                    var bulkUpdater = repository.GetBulkUpdater(new[]{
                                                       "Price",
                                                       "MatchType",
                                                       "Url",
                                                       "MUrl",
                                                       "DeepLinkUrl",
                                                       "Status",
                                                       "LocalStatus",
                                                       "Tag",
                                                       "TagStatus",
                                                       "LocalUpdateTime",
                                                       "IsError",
                                                       "Errors"
                                                   });
                    // Selected row indexes are turned into record IDs through DataProvider.IDs and
                    // loaded in batches. Each loaded model is then handed to the consumer below.
                    CommonHelper.ProducerConsumerProcess(this.selectedIndexs, (IList<int> indexs) =>
                        {
                            // ElementAt is applied per index, so each index must be within the
                            // current DataProvider.IDs range.
                            var ids = from i in indexs
                                      select DataProvider.IDs.ElementAt(i);
                            return repository.FindItemsByIds(ids);
                        }, (model) =>
                        {
                            // This runs once per loaded model, whichever switch branch it takes.
                            progressBar.Value++;
                            var dbModel = Mapper.Map<AdSearchKeywords>(model);
                            // The ID is copied explicitly so that Update and Delete target the
                            // loaded row, whatever the mapping produced.
                            dbModel.ID = model.ID;
                            switch (model.LocalStatus)
                            {
                                case LocalOperateState.Default:
                                    // An unchanged keyword is only touched when its tag alone was
                                    // edited. Only the tag is restored here; other unchanged
                                    // keywords produce no write and no notification.
                                    if (model.TagStatus == TagStatus.Modify)
                                    {
                                        dbModel.Tag = model.Tag = model.TagBackup;
                                        model.TagStatus = TagStatus.Default;

                                        dbModel.TagStatus = (int)TagStatus.Default;
                                        dbModel.LocalUpdateTime = model.LocalUpdateTime = DateTime.Now;
                                        model.IsError = dbModel.IsError = false;
                                        model.Errors = dbModel.Errors = "";

                                        bulkUpdater.Update(dbModel);

                                        updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Keyword, MaterialOperateType.Modify, dbModel.ID,true, model.AdGroupLocalID, model.AdPlanLocalID));
                                    }
                                    break;
                                // A keyword that exists only locally has no backup to return to,
                                // so reverting removes its row. Its ID is recorded both in the
                                // notification and for DataProvider.Update.
                                case LocalOperateState.New:
                                    repository.Delete(dbModel.ID);

                                    updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Keyword, MaterialOperateType.Delete, dbModel.ID, true, model.AdGroupLocalID, model.AdPlanLocalID));
                                    deleteIDs.Add(dbModel.ID);
                                    this.ProcessExists(model, false);
                                    break;
                                // Rows marked deleted and rows modified get the same restore.
                                // Every edited field comes back from its backup, and LocalStatus
                                // becomes Default on both the model and the database row.
                                case LocalOperateState.Delete:
                                case LocalOperateState.Modify:
                                    var localStatus = model.LocalStatus;
                                    dbModel.Price = model.Price = model.PriceBackup;
                                    model.Status = model.StatusBackup;
                                    dbModel.Status = (int?)model.StatusBackup;
                                    model.MatchType = model.MatchTypeBackup;
                                    dbModel.MatchType = (int?)model.MatchTypeBackup;
                                    dbModel.Url = model.Url = model.UrlBackup;
                                    dbModel.MUrl = model.MUrl = model.MUrlBackup;
                                    dbModel.DeepLinkUrl = model.DeepLinkUrl = model.DeepLinkUrlBackup;
                                    dbModel.LocalStatus = (int)(model.LocalStatus = LocalOperateState.Default);
                                    dbModel.Tag = model.Tag = model.TagBackup;
                                    model.TagStatus = TagStatus.Default;

                                    dbModel.TagStatus = (int)TagStatus.Default;
                                    dbModel.LocalUpdateTime = model.LocalUpdateTime = DateTime.Now;
                                    model.IsError = dbModel.IsError = false;
                                    model.Errors = dbModel.Errors = "";

                                    bulkUpdater.Update(dbModel);

                                    // A restored deletion is registered again with
                                    // ProcessExists(…, true), mirroring the false call used when a
                                    // keyword is removed. Its notification also carries
                                    // LocalStatus Default in ModifiedFileds.
                                    if (localStatus == LocalOperateState.Delete)
                                    {
                                        this.ProcessExists(new AdSearchKeywordsModel
                                        {
                                            AdUserID = dbModel.AdUserID,
                                            ID = dbModel.ID,
                                            AdPlanLocalID = dbModel.AdPlanLocalID,
                                            AdGroupLocalID = dbModel.AdGroupLocalID,
                                            Keyword = dbModel.Keyword
                                        }, true);

                                        updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Keyword, MaterialOperateType.Modify, dbModel.ID,true, model.AdGroupLocalID, model.AdPlanLocalID) { ModifiedFileds = new Dictionary<AdModelField, object> { { AdModelField.LocalStatus, LocalOperateState.Default } } });
                                    }
                                    else
                                    {
                                        updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Keyword, MaterialOperateType.Modify, dbModel.ID,true, model.AdGroupLocalID, model.AdPlanLocalID));
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }, 20000);

                    // Commit runs after every batch has been consumed. The repository and bulk
                    // updater are then disposed, still inside the unit of work's using block.
                    unitOfWork.Commit();
                    repository.Dispose();
                    bulkUpdater.Dispose();
                }

                // No event is published when nothing changed, for example when every selected
                // keyword was already in Default state with no tag edit.
                if (updateModels.Count > 0)
                {
                    _ea.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(MaterialNotifyType.Keyword, updateModels, true));
                }

                // DataProvider.Update runs even when deleteIDs is empty, and the progress bar is
                // closed only after it returns.
                DataProvider.Update(null, deleteIDs);
                progressBar.Close();
            });
        }

        /// <summary>
        /// Replaces each selected keyword with a fresh locally new copy. The existing row is marked
        /// Delete, and a new row with the same content is inserted with LocalStatus New. Nothing
        /// runs unless BusinessCheck passes.
        /// </summary>
        private void AddItems()
        {
            if (!this.BusinessCheck())
            {
                return;
            }

            var progressBar = UIHelper.ShowProgress();
            progressBar.ImageSource = ImageConstants.ConfirmImageSource;

            // addIDs is captured by the worker lambda and handed to DataProvider.Update once the
            // unit of work is done.
            var addIDs = new List<MaterialIdModel>();

            ThreadPool.QueueUserWorkItem((o) =>
            {
                var updateModels = new List<MaterialUpdateModel>();
                using (var unitOfWork = DBContext.CreateUnitOfWork(false))
                {
                    var repository = unitOfWork.GetRepository<IAdSearchKeywordsRepository>();
                    CommonHelper.ProducerConsumerProcess(this.selectedIndexs, (IList<int> indexs) =>
                        {
                            var ids = from i in indexs
                                      select DataProvider.IDs.ElementAt(i);
                            return repository.FindItemsByIds(ids);
                        }, (model) =>
                        {
                            progressBar.Value++;
                            // Rows already New or already marked Delete are skipped, though they
                            // still advance the progress bar. This keeps a keyword from being
                            // copied twice or from a pending deletion.
                            if (model.LocalStatus == LocalOperateState.New || model.LocalStatus == LocalOperateState.Delete)
                            {
                                return;
                            }

                            var dbModel = new AdSearchKeywords();
                            dbModel.ID = model.ID;
                            dbModel.LocalStatus = (int)(model.LocalStatus = LocalOperateState.Delete);
                            model.IsError = dbModel.IsError = false;
                            model.Errors = dbModel.Errors = "";

                            repository.UpdatePart(dbModel);

                            // The notification for the original row carries LocalStatus Delete in
                            // ModifiedFileds. ProcessExists(…, false) then unregisters it, as is
                            // done for removed keywords when reverting.
                            updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Keyword, MaterialOperateType.Modify, dbModel.ID, true, model.AdGroupLocalID, model.AdPlanLocalID) { ModifiedFileds = new Dictionary<AdModelField, object> { { AdModelField.LocalStatus, LocalOperateState.Delete } } });

                            this.ProcessExists(model, false);

                            // The copy takes the parent IDs and all editable fields from the
                            // model. TagStatus is Modify only when Tag is non-empty: a keyword
                            // tagged "x" gets Modify, while an untagged one gets Default.
                            dbModel = new AdSearchKeywords
                            {
                                AdPlanID = model.AdPlanID,
                                AdPlanLocalID = model.AdPlanLocalID,
                                AdGroupID = model.AdGroupID,
                                AdGroupLocalID = model.AdGroupLocalID,
                                AdUserID = model.AdUserID,
                                Keyword = model.Keyword,
                                MatchType = (int?)model.MatchType,
                                Price = model.Price,
                                Url = model.Url,
                                MUrl = model.MUrl,
                                DeepLinkUrl = model.DeepLinkUrl,
                                Status = (int?)model.Status,
                                LocalStatus = (int)LocalOperateState.New,
                                Tag = model.Tag,
                                TagStatus = (int)(string.IsNullOrEmpty(model.Tag) ? TagStatus.Default : TagStatus.Modify)
                            };

                            // The copy is validated against the parent plan's AdPlanExpAmt and
                            // AdPlanDevice before it is inserted.
                            AdModel.ValidateKeywords(dbModel, model.AdPlanExpAmt, (int?)model.AdPlanDevice, true);

                            // dbModel.ID is read only after Insert, and the new entity had no ID
                            // assigned before it. The ProcessExists registration, addIDs entry and
                            // Insert notification all use the post-insert value.
                            repository.Insert(dbModel);
                            this.ProcessExists(new AdSearchKeywordsModel
                            {
                                AdUserID = dbModel.AdUserID,
                                ID = dbModel.ID,
                                AdPlanLocalID = dbModel.AdPlanLocalID,
                                AdGroupLocalID = dbModel.AdGroupLocalID,
                                Keyword = dbModel.Keyword
                            }, true);
                            // Each added entry records the keyword ID with its ad group as direct
                            // parent and its plan as upper parent.
                            addIDs.Add(new MaterialIdModel
                            {
                                MaterialID = dbModel.ID,
                                DirectParentID = dbModel.AdGroupLocalID,
                                UpperParentID = dbModel.AdPlanLocalID
                            });
                            updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Keyword, MaterialOperateType.Insert, dbModel.ID, true, model.AdGroupLocalID, model.AdPlanLocalID));
                        }, 20000);

                    // Both the Delete marks and the inserts are committed together after all
                    // batches finish. The repository is then disposed.
                    unitOfWork.Commit();
                    repository.Dispose();
                }

                if (updateModels.Count > 0)
                {
                    _ea.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(MaterialNotifyType.Keyword, updateModels, true));
                }

                // New IDs are passed as additions with no deletions, the reverse of the call in
                // SaveItems.
                DataProvider.Update(addIDs, null);
                progressBar.Close();
            });
        }
    }
}

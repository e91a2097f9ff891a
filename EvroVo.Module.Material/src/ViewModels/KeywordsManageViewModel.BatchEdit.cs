/*
 * Applies bulk edits to the keyword rows selected in the keyword list. One method rewrites a text
 * field (keyword, PC URL, mobile URL or deep link), either in place or into inserted copies; the
 * other recalculates bids. Each method first shows a settings dialog and stops if it is not
 * confirmed, then shows a percent progress bar and moves the database work onto a thread-pool
 * worker. On that worker, selected row positions are turned into IDs through DataProvider.IDs and
 * loaded in batches by CommonHelper.ProducerConsumerProcess. Each item is then edited, checked by
 * AdModel.ValidateKeywords and written through a bulk updater limited to the affected columns. All
 * writes share one unit of work, which is committed before the list is refreshed and, for text
 * edits, before a change event is published.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using Prism.Unity;
using EvroVo.Controls;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Data;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Common.Interfaces;
using EvroVo.Common;
using EvroVo.Common.Utils;
using System.Windows;
using System.IO;
using Dapper.FastCrud;
using System.Collections;
using Newtonsoft.Json.Linq;
using EvroVo.Domain.Services;
using Prism.Commands;
using AutoMapper;
using CommonHelper = EvroVo.Common.Utils.CommonHelper;
using Dapper;
using Newtonsoft.Json;
using OxyPlot.Series;

namespace EvroVo.Module.Material.ViewModels
{
    public partial class KeywordsManageViewModel : BaseViewModel, INevigate, IExport
    {
        /// <summary>
        /// Bulk text edit for selected keywords. The dialog holds the target field, the rule that
        /// GetEditText applies and whether originals are kept. With IsBackupOrigin set, each
        /// keyword is copied into a new row that carries the edited text, and the original row is
        /// not written; otherwise rows are updated in place.
        /// </summary>
        private void BatchEditKeywords()
        {
            KeywordBatchTextEditViewModel viewModel = new KeywordBatchTextEditViewModel(this.ParentWindow);
            // The dialog gets the same selection and data provider as the list, so it works on the
            // rows selected there.
            viewModel.SelectedIndexs = this.selectedIndexs;
            viewModel.DataProvider = this.DataProvider;
            // A dialog that is cancelled or closed without confirming ends the method before any
            // progress bar or worker is created.
            if (!DialogHost.Share.ShowWindow(viewModel))
            {
                return;
            }
            CommonProgressBar progressBar = new CommonProgressBar();
            progressBar.IsPercent = true;
            // The maximum equals the selection size because the consumer adds one per visited
            // item, including items it then skips.
            progressBar.MaxValue = selectedIndexs.Count;
            progressBar.Text = "全选处理中...";
            progressBar.Show();
            // Database work runs off the calling thread; the progress bar, created on the calling
            // thread, is later closed through its Dispatcher.
            ThreadPoolUtil.Share.QueueUserWorkItem(o => {
                using (IUnitOfWork unitOfWork = DBContext.CreateUnitOfWork())
                {
                    IAdSearchKeywordsRepository repository = unitOfWork.GetRepository<IAdSearchKeywordsRepository>();
                    // These four columns are written for every target, since validation and status
                    // tracking change them whatever field is edited. The switch below adds only
                    // the chosen target's columns, so the bulk updater is limited to that list.
                    List<string> updateFieldNames = new List<string>() { nameof(AdSearchKeywords.LocalStatus), nameof(AdSearchKeywords.IsError), nameof(AdSearchKeywords.Errors), nameof(AdSearchKeywords.LocalUpdateTime) };
                    switch (viewModel.EditTargetType)
                    {
                        case KeywordBatchEditTargetType.Keyword:
                            // KeywordByteLength is listed with Keyword because it is stored beside
                            // the keyword text.
                            updateFieldNames.Add(nameof(AdSearchKeywords.Keyword));
                            updateFieldNames.Add(nameof(AdSearchKeywords.KeywordByteLength));
                            break;
                        case KeywordBatchEditTargetType.Url:
                            updateFieldNames.Add(nameof(AdSearchKeywords.Url));
                            break;
                        case KeywordBatchEditTargetType.MUrl:
                            updateFieldNames.Add(nameof(AdSearchKeywords.MUrl));
                            break;
                        case KeywordBatchEditTargetType.UrlAndMurl:
                            updateFieldNames.Add(nameof(AdSearchKeywords.Url));
                            updateFieldNames.Add(nameof(AdSearchKeywords.MUrl));
                            break;
                        case KeywordBatchEditTargetType.DeepLinkUrl:
                            updateFieldNames.Add(nameof(AdSearchKeywords.DeepLinkUrl));
                            break;
                        default:
                            break;
                    }
                    // The updater is built once from the final column list and shared by every
                    // consumer call; inserts in backup mode go through repository.Insert instead.
                    IBulkUpdate<AdSearchKeywords> updater = repository.GetBulkUpdater(updateFieldNames);
                    List<MaterialUpdateModel> updateModels = new List<MaterialUpdateModel>();
                    List<MaterialIdModel> addIDs = new List<MaterialIdModel>();
                    // The first lambda loads a batch: each index is a position in
                    // DataProvider.IDs, so indexes 0 and 3 over IDs [10, 11, 12, 13] load keywords
                    // 10 and 13. The second lambda handles one loaded item, and returning from it
                    // skips only that item.
                    CommonHelper.ProducerConsumerProcess(this.selectedIndexs, indexs =>
                    {
                        IEnumerable<long> ids = indexs.Select(i => this.DataProvider.IDs.ElementAt(i));
                        return repository.FindItemsByIds(ids);
                    },
                     item =>
                     {
                         // 进度+1
                         progressBar.Value += 1;
                         // Without backup, the loaded object itself is edited. With backup, a new
                         // model is edited and the loaded item keeps its values. The copy takes
                         // TagStatus Default when the source has no tag and Modify otherwise, and
                         // LocalStatus New.
                         var changedModel = item;
                         if (viewModel.IsBackupOrigin)
                         {
                             // 备份原数据
                             changedModel = new AdSearchKeywordsModel()
                             {
                                 AdUserID = item.AdUserID,
                                 AdPlanID = item.AdPlanID,
                                 AdPlanLocalID = item.AdPlanLocalID,
                                 AdPlanTitle = item.AdPlanTitle,
                                 AdPlanDevice = item.AdPlanDevice,
                                 AdPlanExpAmt = item.AdPlanExpAmt,
                                 AdGroupID = item.AdGroupID,
                                 AdGroupLocalID = item.AdGroupLocalID,
                                 AdGroupTitle = item.AdGroupTitle,
                                 AdGroupPrice = item.AdGroupPrice,
                                 Keyword = item.Keyword,
                                 Url = item.Url,
                                 MUrl = item.MUrl,
                                 Price = item.Price,
                                 MatchType = item.MatchType,
                                 Status = item.Status,
                                 Tag = item.Tag,
                                 TagStatus = String.IsNullOrEmpty(item.Tag) ? TagStatus.Default : TagStatus.Modify,
                                 DeepLinkUrl = item.DeepLinkUrl,
                                 LocalStatus = LocalOperateState.New,
                             };
                         }
                         switch (viewModel.EditTargetType)
                         {
                             // Keyword text is changed only on rows whose LocalStatus is New;
                             // other rows return here. Backup copies are always New, so in backup
                             // mode every selected keyword gets an edited copy.
                             case KeywordBatchEditTargetType.Keyword:
                                 {
                                     // 关键词
                                     if (changedModel.LocalStatus != LocalOperateState.New)
                                     {
                                         return;
                                     }
                                     string keyword = this.GetEditText(changedModel.Keyword, viewModel);
                                     // In place, an unchanged keyword is skipped, so it gets no
                                     // write and no notification. ProcessExists runs before the
                                     // assignment, so it still sees the old keyword. In backup
                                     // mode the copy is inserted even when the text is unchanged.
                                     if (!viewModel.IsBackupOrigin)
                                     {
                                         if (keyword == changedModel.Keyword)
                                         {
                                             return;
                                         }
                                         ProcessExists(changedModel);
                                     }
                                     changedModel.Keyword = keyword;
                                     break;
                                 }
                             case KeywordBatchEditTargetType.Url:
                                 {
                                     // PC网址
                                     string url = this.GetEditText(changedModel.Url, viewModel);
                                     // As with keywords, an unchanged value is skipped only when
                                     // editing in place.
                                     if (!viewModel.IsBackupOrigin && url == changedModel.Url)
                                     {
                                         return;
                                     }
                                     changedModel.Url = url;
                                     break;
                                 }
                             case KeywordBatchEditTargetType.MUrl:
                                 {
                                     // 手机网址
                                     string mUrl = this.GetEditText(changedModel.MUrl, viewModel);
                                     if (!viewModel.IsBackupOrigin && mUrl == changedModel.MUrl)
                                     {
                                         return;
                                     }
                                     changedModel.MUrl = mUrl;
                                     break;
                                 }
                             case KeywordBatchEditTargetType.DeepLinkUrl:
                                 {
                                     // DeepLinkUrl
                                     string deepLinkUrl = this.GetEditText(changedModel.DeepLinkUrl, viewModel);
                                     if (!viewModel.IsBackupOrigin && deepLinkUrl == changedModel.DeepLinkUrl)
                                     {
                                         return;
                                     }
                                     changedModel.DeepLinkUrl = deepLinkUrl;
                                     break;
                                 }
                             case KeywordBatchEditTargetType.UrlAndMurl:
                                 {
                                     // PC网址和手机网址
                                     string url = this.GetEditText(changedModel.Url, viewModel);
                                     string mUrl = this.GetEditText(changedModel.MUrl, viewModel);
                                     // The combined target skips an item only when neither URL
                                     // changed; if either differs, both are assigned.
                                     if (!viewModel.IsBackupOrigin && url == changedModel.Url && mUrl == changedModel.MUrl)
                                     {
                                         return;
                                     }
                                     changedModel.Url = url;
                                     changedModel.MUrl = mUrl;
                                     break;
                                 }
                         }

                         // The model is mapped to an entity and validated. IsError and Errors come
                         // back from the entity, and so do Url and MUrl, so the model holds
                         // whatever URL values the entity has after validation.
                         AdSearchKeywords entity = AutoMapper.Mapper.Map<AdSearchKeywords>(changedModel);
                         AdModel.ValidateKeywords(entity, changedModel.AdPlanExpAmt, (int?)changedModel.AdPlanDevice);

                         changedModel.Url = entity.Url;
                         changedModel.MUrl = entity.MUrl;
                         changedModel.IsError = entity.IsError;
                         changedModel.Errors = entity.Errors;
                         #region 是否备份到新数据行
                         // Backup path: the entity is inserted, and its generated ID and
                         // LocalUpdateTime are copied to the model. The ID, group local ID and
                         // plan local ID go into addIDs so the data provider can add the new rows.
                         // The notification is marked Insert.
                         if (viewModel.IsBackupOrigin)
                         {
                             // insert 操作
                             repository.Insert(entity);
                             // 更新ID
                             changedModel.ID = entity.ID;
                             changedModel.LocalUpdateTime = entity.LocalUpdateTime;
                             addIDs.Add(new MaterialIdModel() { MaterialID = entity.ID, DirectParentID = entity.AdGroupLocalID, UpperParentID = entity.AdPlanLocalID });
                             updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Keyword, MaterialOperateType.Insert, entity.ID, true, entity.AdGroupLocalID, entity.AdPlanLocalID));
                             return;
                         }
                         // In-place path: UpdateLocalStatus recomputes the model's local status,
                         // which is copied into the entity's LocalStatus column together with the
                         // current time before the row is handed to the bulk updater.
                         changedModel.UpdateLocalStatus();
                         entity.LocalStatus = (int?)changedModel.LocalStatus;
                         changedModel.LocalUpdateTime = entity.LocalUpdateTime = DateTime.Now;
                         // update 操作
                         updater.Update(entity);
                         updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Keyword, MaterialOperateType.Modify, entity.ID, true, entity.AdGroupLocalID, entity.AdPlanLocalID));
                         #endregion
                     }, 20000, 100000);
                    #region 发布推送修改消息
                    // The commit comes before the repository and updater are disposed, and the
                    // event and provider refresh run only after the commit.
                    unitOfWork.Commit();
                    repository.Dispose();
                    updater.Dispose();
                    // No event is published when every item was skipped. DataProvider.Update still
                    // runs, with an empty addIDs list on the in-place path.
                    if (updateModels.Count > 0)
                    {
                        _ea.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(MaterialNotifyType.Keyword, updateModels, true));
                    }
                    DataProvider.Update(addIDs);
                    #endregion
                }
                // The progress bar is closed on its own thread, then the dialog is closed, after
                // the unit of work has been disposed.
                progressBar.Dispatcher.Invoke(() => progressBar.Close());
                viewModel.Close();
            });
        }
        /// <summary>
        /// Bulk bid edit. Unlike the text edit, it never inserts rows and publishes no change
        /// event; the updater lists only Price and the four status columns.
        /// </summary>
        private void BatchPriceEdit()
        {
            KeywordsBatchPriceEditViewModel viewModel = new KeywordsBatchPriceEditViewModel(this.ParentWindow);
            viewModel.SelectedIndexs = this.selectedIndexs;
            if (!DialogHost.Share.ShowWindow(viewModel))
            {
                return;
            }
            CommonProgressBar progressBar = new CommonProgressBar();
            progressBar.IsPercent = true;
            progressBar.MaxValue = selectedIndexs.Count;
            progressBar.Text = "批量修改出价计算处理中...";
            progressBar.Show();
            ThreadPoolUtil.Share.QueueUserWorkItem(o => {
                // 更新DB对应ID数据
                using (IUnitOfWork unitOfWork = DBContext.CreateUnitOfWork())
                {
                    IAdSearchKeywordsRepository repository = unitOfWork.GetRepository<IAdSearchKeywordsRepository>();
                    // Price is added to the four status columns that every edit writes.
                    List<string> updateFieldNames = new List<string>() { nameof(AdSearchKeywords.Price), nameof(AdSearchKeywords.LocalStatus), nameof(AdSearchKeywords.IsError), nameof(AdSearchKeywords.Errors), nameof(AdSearchKeywords.LocalUpdateTime) };
                    IBulkUpdate<AdSearchKeywords> updater = repository.GetBulkUpdater(updateFieldNames);
                    CommonHelper.ProducerConsumerProcess(this.selectedIndexs, indexs =>
                    {
                        IEnumerable<long> ids = indexs.Select(i => this.DataProvider.IDs.ElementAt(i));
                        return repository.FindItemsByIds(ids);
                    },
                          model =>
                          {
                              // 进度+1
                              progressBar.Value += 1;
                              var entity = AutoMapper.Mapper.Map<AdSearchKeywords>(model);
                              // The bulk updater gets this new entity, which holds only the two
                              // keys plus the fields set after validation, not the full mapped
                              // entity.
                              var updateModel = new AdSearchKeywords() { ID = model.ID, AdSearchKeywordsID = entity.AdSearchKeywordsID };
                              // Relative changes start from SortPrice, and a missing SortPrice
                              // counts as 0, so raising an unpriced keyword by 0.50 gives 0.50.
                              var originPrice = model.SortPrice ?? 0M;
                              switch (viewModel.EditType)
                              {
                                  // A fixed bid replaces the price; if no value was entered, the
                                  // item is left unwritten.
                                  case BatchPriceEditType.Fixed:
                                      {
                                          // 固定价格
                                          if (viewModel.FixedPrice == null)
                                          {
                                              return;
                                          }
                                          entity.Price = viewModel.FixedPrice;
                                          break;
                                      }
                                  case BatchPriceEditType.RaisePrice:
                                      {
                                          // 排名价格
                                          if (viewModel.RaisePrice == null)
                                          {
                                              return;
                                          }
                                          // Absolute adjustment, kept between 0 and 999.99. From
                                          // 1.50, raising by 0.30 gives 1.80, while lowering by
                                          // 2.00 gives -0.50, which is stored as 0. Raising 999.00
                                          // by 5 gives 999.99.
                                          switch (viewModel.RaisePriceOptWay)
                                          {
                                              case BatchPriceOptWay.Raise:
                                                  // 加价
                                                  var increasePrice = originPrice + viewModel.RaisePrice.Value;
                                                  entity.Price = increasePrice > 999.99M ? 999.99M : increasePrice;
                                                  break;
                                              case BatchPriceOptWay.Lower:
                                                  // 降价
                                                  var decreasePrice = originPrice - viewModel.RaisePrice.Value;
                                                  entity.Price = decreasePrice < 0 ? 0M : decreasePrice;
                                                  break;
                                          }
                                          break;
                                      }
                                  case BatchPriceEditType.RaiseRate:
                                      {
                                          // 涨幅比例
                                          if (viewModel.RaiseRate == null)
                                          {
                                              return;
                                          }
                                          // Percentage adjustment, with RaiseRate in percent. From
                                          // 2.00 at rate 10, raising gives 2.00 × 1.10 = 2.20 and
                                          // lowering gives 2.00 × 0.90 = 1.80. Raised results are
                                          // capped at 999.99, and lowered results are floored at
                                          // 0, so lowering by 150% gives 0.
                                          switch (viewModel.RaiseRateOptWay)
                                          {
                                              case BatchPriceOptWay.Raise:
                                                  // 加价
                                                  var increasePrice = originPrice * (1M + viewModel.RaiseRate.Value / 100);
                                                  entity.Price = increasePrice > 999.99M ? 999.99M : increasePrice;
                                                  break;
                                              case BatchPriceOptWay.Lower:
                                                  // 降价
                                                  entity.Price = originPrice * (1M - viewModel.RaiseRate.Value / 100);
                                                  entity.Price = entity.Price < 0 ? 0M : entity.Price;
                                                  break;
                                          }
                                          break;
                                      }
                                  // Clearing sets the bid to 0. Keywords with no price, or a price
                                  // of 0 or below, are skipped, so only keywords with their own
                                  // bid are written.
                                  case BatchPriceEditType.AdGroup:
                                      {
                                          // 清除价格
                                          if (entity.Price == null || entity.Price <= 0)
                                          {
                                              return;
                                          }
                                          // 只清除非默认的出价
                                          entity.Price = 0;
                                          break;
                                      }
                                  // Copies one of the displayed suggested prices into the bid and
                                  // publishes a PVAddEvent with count 1 for each keyword that
                                  // takes it. Keywords without that suggestion are skipped and not
                                  // counted.
                                  case BatchPriceEditType.Suggest:
                                      {
                                          // 参考建议价格
                                          switch (viewModel.BatchPriceSuggest)
                                          {
                                              case BatchPriceSuggest.Left:
                                                  // 首页价格
                                                  if (model.DisplayLeftPrice != null)
                                                  {
                                                      _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.KeywordsLeftPriceAccept, 1));
                                                      entity.Price = model.DisplayLeftPrice;
                                                  }
                                                  else
                                                  {
                                                      return;
                                                  }
                                                  break;
                                              case BatchPriceSuggest.Left3:
                                                  // 页首前三
                                                  if (model.DisplayLeft3Price != null)
                                                  {
                                                      _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.KeywordsLeft3PriceAccept, 1));
                                                      entity.Price = model.DisplayLeft3Price;
                                                  }
                                                  else
                                                  {
                                                      return;
                                                  }
                                                  break;
                                              case BatchPriceSuggest.Min:
                                                  // 保底价格
                                                  if (model.DisplayMinPrice != null)
                                                  {
                                                      _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.KeywordsMinPriceAccept, 1));
                                                      entity.Price = model.DisplayMinPrice;
                                                  }
                                                  else
                                                  {
                                                      return;
                                                  }
                                                  break;
                                          }
                                          break;
                                      }
                              }
                              // Validation runs on the full mapped entity, using the plan's
                              // AdPlanExpAmt and device. Its IsError, Errors and Price results are
                              // copied to both the key-only update entity and the in-memory model,
                              // so the list row matches what is written.
                              AdModel.ValidateKeywords(entity, model.AdPlanExpAmt, (int?)model.AdPlanDevice);
                              updateModel.IsError = model.IsError = entity.IsError;
                              updateModel.Errors = model.Errors = entity.Errors;
                              updateModel.Price = model.Price = entity.Price;
                              // The local status is recomputed only after the new price is on the
                              // model, and the model and update entity get the same timestamp.
                              model.UpdateLocalStatus();
                              updateModel.LocalStatus = (int?)model.LocalStatus;
                              model.LocalUpdateTime = updateModel.LocalUpdateTime = DateTime.Now;
                              // update 操作
                              updater.Update(updateModel);
                          }, 20000, 100000);
                    // Commit, then dispose. DataProvider.Update is called without IDs here because
                    // this path adds no rows.
                    unitOfWork.Commit();
                    repository.Dispose();
                    updater.Dispose();
                    // 更新DataProvider IDs
                    DataProvider.Update();
                }
                // As in the text edit, the progress bar is closed on its own thread before the
                // dialog is closed.
                progressBar.Dispatcher.Invoke(() => progressBar.Close());
                viewModel.Close();
            });
        }
    }
}

/*
 * Handles loading, filtering, editing, copy and paste, upload, export and effect data for the
 * creatives page of IdeasManageViewModel. The plan and group range in _planId and _groupId, the
 * isActive flag, picBindingMap and DataProvider are state shared by these methods:
 * UpdateAdIdeasSource fills DataProvider on a background task, and filters feed their SQL text
 * into the same query. Local edits run through BatchOperateOnSelectedItems or Paste in one unit of
 * work each and then publish MaterialItemsSourceChangedEvent with lists of inserts, changes and
 * deletes, the kind of list OnMaterialSourceShowChange applies to the grid.
 */
using EvroVo.Common.Interfaces;
using EvroVo.Common.Utils;
using EvroVo.Controls;
using EvroVo.Controls.Filters;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Services;
using EvroVo.Module.Material.FastFilters;
using EvroVo.Module.Material.Helpers;
using EvroVo.Module.Material.ViewModels.DeliveryManage.Ideas;
using Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Forms = System.Windows.Forms;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// 创意管理：加载、筛选、增删改与还原、批量文字修改、复制粘贴、上传导出、效果数据。
    /// </summary>
    public partial class IdeasManageViewModel : BindableBase, INevigate, IExport
    {
        public ICommand UploadCmd { get; set; }

        public ICommand ExportCmd { get; set; }

        #region 加载
        /// <summary>
        /// 按计划、推广组范围重新查询创意；页面不在前台时只记下范围，回到前台时再加载。
        /// </summary>
        public void UpdateAdIdeasSource(long? planId, long? groupId = null)
        {
            // The range is stored even while the page is hidden, so OnNevigateTo can load it once
            // the page comes back.
            _planId = planId;
            _groupId = groupId;
            Params.Provider = DataProvider;
            if (!isActive)
            {
                return;
            }
            // An unfinished earlier load is cancelled, so its results are not recorded after a
            // newer range was asked for.
            if (innerOperateTask != null && !innerOperateTask.IsCompleted)
            {
                innerCancellationTokenSource.Cancel();
            }
            innerCancellationTokenSource = new CancellationTokenSource();
            var cancelToken = innerCancellationTokenSource.Token;
            // The account id is taken before Task.Run, so the background load works on the account
            // that was current when it was asked for.
            var userId = Global.CurrentUser?.UserId;
            innerOperateTask = Task.Run(() =>
            {
                // Errors are logged and the busy state is cleared, so a failing load does not
                // leave the page blocked.
                AspectF.Define.ErrorHandle(error =>
                {
                    CommonHelper.Logger.LogException(error);
                    IsBusy = false;
                }).Do(() =>
                {
                    if (userId == null || cancelToken.IsCancellationRequested)
                    {
                        return;
                    }
                    using (var repository = DBContext.GetRepository<IPictureRepository>())
                    {
                        // Picture bindings for the same account and range are read and given to
                        // DataProvider before the query runs.
                        picBindingMap = repository.FindItems(userId, planId, groupId);
                    }
                    DataProvider.PicBindingMap = picBindingMap;
                    // The plan and group are joined for the filters on their columns.
                    DataProvider.QueryMaterialIds(userId, planId, groupId, new[] { "ADPLAN", "ADGROUP" }, filters: ActiveSqlFilters());
                    // The range is recorded only for a load that was not cancelled, so
                    // OnNevigateTo can tell a finished load from an abandoned one.
                    if (!cancelToken.IsCancellationRequested)
                    {
                        materialLoadIdentify.RecordMaterialLoadIdentify(userId, planId, groupId);
                        ItemsCount = 0;
                    }
                });
            }, cancelToken);
        }

        /// <summary>
        /// 下次回到前台时重新加载
        /// </summary>
        public void MarkNeedReloadData()
        {
            materialLoadIdentify.RecordMaterialLoadIdentify(-1, -1, -1);
        }

        public void OnNevigateTo()
        {
            isActive = true;
            // A reload happens only when the recorded range no longer matches the current one and
            // no other work is running.
            if (materialLoadIdentify.IsNeedReLoadMatrial(Global.CurrentUser?.UserId, _planId, _groupId) && !IsBusy)
            {
                UpdateAdIdeasSource(_planId, _groupId);
            }
        }

        public void OnNevigateFrom()
        {
            isActive = false;
        }

        private void RaiseMedicalOptionChangeIfAccountInfoChange()
        {
            // The Attribute column is shown and checked only for medical accounts, and DeepLinkUrl
            // only for deep-link accounts.
            foreach (var column in ColumnSelectSource)
            {
                if (column.ColumnMemberPath == "Attribute")
                {
                    column.IsShow = IsMedicalAccount;
                    column.IsChecked = IsMedicalAccount;
                }
                else if (column.ColumnMemberPath == "DeepLinkUrl")
                {
                    column.IsShow = IsDeepLink;
                    column.IsChecked = IsDeepLink;
                }
            }
            RaisePropertyChanged(nameof(IsMedicalAccount));
            RaisePropertyChanged(nameof(IsDeepLink));
            RaisePropertyChanged(nameof(IsShowDeviceFilterAndSort));
        }
        #endregion

        #region 筛选
        private void FilterNotify(object filterIndicator)
        {
            // The old indicator's handler is removed first, so a replaced indicator no longer
            // triggers refreshes and the handler is not attached twice.
            if (innerFilterIndicator != null)
            {
                innerFilterIndicator.FilterStateChangedHandler -= OnFilterStateChanged;
            }
            innerFilterIndicator = filterIndicator as FilterIndicator;
            if (innerFilterIndicator != null)
            {
                innerFilterIndicator.FilterStateChangedHandler += OnFilterStateChanged;
                FastFilterManager.Config((int)MaterialType.Creativity, DataProvider, innerFilterIndicator.OnFilterCmd);
                MaterialDataGridPVHelper.Instance.RegistColumnFilterPVCount(innerFilterIndicator);
            }
        }

        private void OnFilterStateChanged(object sender, FilterChangedEventArgs e)
        {
            // Filter changes re-query the current range with the SQL text of the active filters.
            DataProvider.Filter(ActiveSqlFilters());
            ItemsCount = 0;
        }

        private List<string> ActiveSqlFilters()
        {
            // Only ISqlFilter filters with non-empty SQL text are used; without an indicator there
            // are none.
            return innerFilterIndicator == null ? new List<string>()
                : innerFilterIndicator.Filters.OfType<ISqlFilter>().Select(b => b.SqlFilter).Where(b => !string.IsNullOrEmpty(b)).ToList();
        }

        public void ClearAllFilters()
        {
            innerFilterIndicator?.ClearAllFilter();
        }
        #endregion

        #region 物料变化
        /// <summary>
        /// 本范围内新增的创意插到最前，删除的移除，修改的随列表刷新重新读出。
        /// </summary>
        private void OnMaterialSourceShowChange(MaterialItemsSourceChangedParameter parameter)
        {
            // Notices of other material types are ignored.
            var ideas = parameter?.MaterialUpdateModels?.Where(b => b.MaterialType == MaterialNotifyType.Idea).ToList();
            if (ideas == null || ideas.Count == 0)
            {
                return;
            }
            // A null plan or group id accepts any parent. On a page showing plan 3 and group 7, an
            // insert under plan 3 but group 8 is not added to this list.
            var inserts = ideas.Where(b => b.MaterialOperate == MaterialOperateType.Insert
                && (!_planId.HasValue || b.UpperParentID == _planId.Value)
                && (!_groupId.HasValue || b.DirectParentID == _groupId.Value))
                .Select(b => b.MaterialIdModel).ToList();
            // Deletes are applied whatever their parent, since ids missing from the list are
            // simply not there.
            var removes = ideas.Where(b => b.MaterialOperate == MaterialOperateType.Delete).Select(b => b.MaterialID).ToList();
            DataProvider.Update(inserts, removes);
            ItemsCount = 0;
            // The edit panels are rebuilt, because the selected rows may now point at different
            // ideas.
            UpdateEditMode();
        }

        /// <summary>
        /// 推广组变化(标题、配图)后重读配图绑定并刷新
        /// </summary>
        private void OnMaterialSourceGroupShowChange(MaterialItemsSourceChangedParameter parameter)
        {
            // Nothing is reread when no group changed or the list is empty.
            if (parameter?.MaterialUpdateModels == null || !parameter.MaterialUpdateModels.Any(b => b.MaterialType == MaterialNotifyType.Group) || DataProvider.Count == 0)
            {
                return;
            }
            using (var repository = DBContext.GetRepository<IPictureRepository>())
            {
                picBindingMap = repository.FindItems(Global.CurrentUser?.UserId, _planId, _groupId);
            }
            DataProvider.PicBindingMap = picBindingMap;
            DataProvider.Update();
        }

        /// <summary>
        /// 计划变化(标题)后刷新
        /// </summary>
        private void OnMaterialSourcePlanShowChange(MaterialItemsSourceChangedParameter parameter)
        {
            if (parameter?.MaterialUpdateModels == null || !parameter.MaterialUpdateModels.Any(b => b.MaterialType == MaterialNotifyType.Plan) || DataProvider.Count == 0)
            {
                return;
            }
            DataProvider.Update();
        }
        #endregion

        #region 编辑
        private List<long> SelectedIdeaIds()
        {
            // Selected row indexes are used as positions, so IDs must be indexable in display
            // order.
            var ids = DataProvider.IDs as IList<long> ?? DataProvider.IDs.ToList();
            // Indexes outside the list are dropped: with IDs [11, 12, 13] and selected indexes [0,
            // 5, 2], the result is [11, 13].
            return SelectedIdealIndexs == null ? new List<long>() : SelectedIdealIndexs.Where(i => i >= 0 && i < ids.Count).Select(i => ids[i]).ToList();
        }

        /// <summary>
        /// 选择变化后重建编辑面板与配图面板
        /// </summary>
        private void UpdateEditMode()
        {
            // The handler is removed and the old model's pending calculation cancelled, so the old
            // model no longer writes to ideas.
            if (EditModel != null)
            {
                EditModel.PropertyEditEvent -= OnEditModelPropertyChanged;
                EditModel.CancelCaculateCommonTask();
            }
            EditModel = new IdeaEditModel(SelectedIdeaIds());
            EditModel.PropertyEditEvent += OnEditModelPropertyChanged;

            var groups = DataProvider.GroupLocalIds;
            var imageEditModel = new IdeaImageEditModel(-1);
            // The picture panel loads the groups of the selected rows, found through the same row
            // indexes in GroupLocalIds.
            imageEditModel.Load(SelectedIdealIndexs == null ? Enumerable.Empty<long>() : SelectedIdealIndexs.Where(i => i >= 0 && i < groups.Count).Select(i => groups[i]), picBindingMap);
            ImageEditModel = imageEditModel;
            // The preview shows the first picture not marked for deletion, or nothing when there
            // is none.
            EditModel.ImageUrl = imageEditModel.Pictures.FirstOrDefault(b => b.Status != PicState.Delete)?.PicUrl;
            RaisePropertyChanged(nameof(IsEditEnable));
        }

        /// <summary>
        /// 编辑面板改了一个字段：写入全部所选创意
        /// </summary>
        private void OnEditModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both properties are looked up by name, so each editable IdeaEditModel property must
            // have a property of the same name on AdIdeaModel; a name missing there, or a null
            // value for a string property, writes nothing.
            var itemProperty = typeof(AdIdeaModel).GetProperty(e.PropertyName);
            var editProperty = typeof(IdeaEditModel).GetProperty(e.PropertyName);
            var value = editProperty.GetValue(sender);
            if (itemProperty == null || (value == null && itemProperty.PropertyType == typeof(string)))
            {
                return;
            }
            // No tips and no progress window; the value is written to every selected idea in one
            // unit of work.
            BatchOperateOnSelectedItems(null, null, (repository, item) => IdeaLocalOperations.SetProperty(repository, item, e.PropertyName, value), false);
        }

        /// <summary>
        /// 在当前推广组下新增一条空白创意，并选中它以便在编辑面板填写
        /// </summary>
        private void AddIdea()
        {
            _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.AddAdvert));
            if (!_groupId.HasValue)
            {
                DialogMessageBox.Show("请先在左侧选择推广组", "提示信息");
                return;
            }
            AdGroupModel group;
            using (var groupRepository = DBContext.GetRepository<IAdGroupRepository>())
            {
                group = groupRepository.FindByID(_groupId.Value);
            }
            if (group == null)
            {
                return;
            }
            AdAdvert entity;
            using (var repository = DBContext.GetRepository<IAdAdvertRepository>())
            {
                // The repository adds the idea under the group read above, for the current
                // account.
                entity = IdeaLocalOperations.Add(repository, group, Global.CurrentUser.UserId);
            }
            // The notice carries the group and plan local ids, so the range check in
            // OnMaterialSourceShowChange accepts the new idea.
            _ea.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(MaterialNotifyType.Idea,
                new List<MaterialUpdateModel> { new MaterialUpdateModel(MaterialNotifyType.Idea, MaterialOperateType.Insert, entity.ID, false, entity.AdGroupLocalID, entity.AdPlanLocalID) }));
            // Row 0 is selected because new ideas are placed at the top of the list.
            SelectedIdealIndexs = new[] { 0 };
        }

        /// <summary>
        /// 批量添加创意：导入
        /// </summary>
        private void BatchAddIdeas()
        {
            _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.ImportAdvert, 1));
            ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.Import, null);
        }

        private void DeleteSelectIdeas()
        {
            BatchOperateOnSelectedItems("请勾选需要删除的创意", "确定要执行删除操作吗？提醒：删除操作将会删除所选范围内所有新增物料，并对历史物料进行删除标记，在下次上传时将在服务器端也把物料删除。",
            IdeaLocalOperations.Delete);
        }

        private void DeleteAndReCreate()
        {
            BatchOperateOnSelectedItems("请勾选需要删除重提的创意", null, IdeaLocalOperations.ReCreate);
        }

        private void RestoreSelectIdeas()
        {
            _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.RestoreAdvert));
            BatchOperateOnSelectedItems("请勾选需要还原的创意", "确定要执行还原操作吗？提醒：还原操作将会撤销所选范围内所有未发布更改，并使物料恢复为上一次与服务器同步后的状态。",
            IdeaLocalOperations.Restore);
        }

        /// <summary>
        /// 对所选创意逐条操作(进度窗中)，提交后按操作结果通知列表。
        /// </summary>
        private void BatchOperateOnSelectedItems(string noneSelectionTipMsg, string confirmTipMsg, Func<IAdAdvertRepository, AdIdeaModel, MaterialOperateType?> operate, bool isShowProgress = true)
        {
            var ids = SelectedIdeaIds();
            if (ids.Count == 0)
            {
                if (!string.IsNullOrEmpty(noneSelectionTipMsg))
                {
                    DialogMessageBox.Show(noneSelectionTipMsg, "提示信息");
                }
                return;
            }
            // Work goes ahead only when the confirmation dialog returns OK.
            if (!string.IsNullOrEmpty(confirmTipMsg) && DialogMessageBox.Show(confirmTipMsg, "提示信息", MessageBoxButton.YesNo, 414) != MessageBoxResult.OK)
            {
                return;
            }

            // Without a progress window the work runs at once on the calling thread.
            CommonProgressBar progressBar = isShowProgress ? new CommonProgressBar(ids.Count, true, "正在处理中...") : null;
            Action process = () =>
            {
                var updateModels = new List<MaterialUpdateModel>();
                // All items are changed in one unit of work and committed once at the end, so the
                // changes are stored together.
                using (var worker = DBContext.CreateUnitOfWork())
                using (var repository = worker.GetRepository<IAdAdvertRepository>())
                {
                    foreach (var item in repository.FindItemsByIds(ids).ToList())
                    {
                        // A null result means the idea was not changed, and no notice is added for
                        // it.
                        var operateResult = operate(repository, item);
                        if (operateResult != null)
                        {
                            updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Idea, operateResult.Value, item.ID, false, item.AdGroupLocalID, item.AdPlanLocalID));
                        }
                        if (progressBar != null)
                        {
                            progressBar.Value++;
                        }
                    }
                    worker.Commit();
                }
                if (updateModels.Count > 0)
                {
                    // One event carries the changes of all items, and none is sent when nothing
                    // changed.
                    _ea.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(MaterialNotifyType.Idea, updateModels));
                }
            };
            if (progressBar == null)
            {
                process();
                return;
            }
            progressBar.BeginProcess(process, true);
            progressBar.ShowDialog();
        }
        #endregion

        #region 批量文字修改
        private void OnBatchTextEdit()
        {
            _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.BatchTextAdvert));
            if (SelectedIdeaIds().Count == 0)
            {
                DialogMessageBox.Show("请勾选需要修改的创意", "提示信息");
                return;
            }
            var batchTextEditModel = new IdeaBatchTextEditViewModel();
            ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.IedaBatchTextEdit, batchTextEditModel);
            // Work goes on only when the text dialog was confirmed.
            if (batchTextEditModel.ExitMode != DialogExitMode.Confirm)
            {
                return;
            }
            BatchOperateOnSelectedItems(null, null, (repository, item) =>
            {
                // Ideas marked for deletion and ideas that ApplyTo left unchanged are skipped.
                if (item.LocalStatus == LocalOperateState.Delete || !batchTextEditModel.ApplyTo(item))
                {
                    return null;
                }
                repository.UpdatePart(item.ToEntity());
                return MaterialOperateType.Modify;
            });
        }

        #endregion

        #region 复制粘贴
        /// <summary>
        /// 把复制的创意粘贴到当前推广组；剪切时原创意删除(新增的)或标记删除。
        /// </summary>
        private void Paste(object data, bool isCut)
        {
            var parameterModel = data as MaterialDataGridCopyModel;
            if (parameterModel == null || parameterModel.MaterialIds == null || parameterModel.MaterialIds.Count == 0)
            {
                return;
            }
            // Pasting waits while the source account is uploading or downloading.
            if (BackGroundWorkManager.Instance.IsExistRunningWorker(parameterModel.SourceUserID))
            {
                DialogMessageBox.Show("原账户正在上传或下载物料，请稍后操作", "提示信息");
                return;
            }
            if (!_groupId.HasValue)
            {
                DialogMessageBox.Show("请先在左侧选择要粘贴到的推广组", "提示信息");
                return;
            }
            AdGroupModel group;
            using (var groupRepository = DBContext.GetRepository<IAdGroupRepository>())
            {
                group = groupRepository.FindByID(_groupId.Value);
            }
            if (group == null)
            {
                return;
            }

            var progressBar = new CommonProgressBar(parameterModel.MaterialIds.Count, true, "正在处理中...");
            progressBar.BeginProcess(() =>
            {
                // Notices for changes to the source ideas are sent only when they belong to the
                // current account, whose ideas this list shows.
                var isFromSelf = parameterModel.SourceUserID == Global.CurrentUser.UserId;
                var updateModels = new List<MaterialUpdateModel>();
                using (var worker = DBContext.CreateUnitOfWork())
                using (var sourceRepository = worker.GetRepository<IAdAdvertRepository>(parameterModel.SourceUserID))
                using (var targetRepository = worker.GetRepository<IAdAdvertRepository>())
                {
                    foreach (var source in sourceRepository.FindItemsByIds(parameterModel.MaterialIds).ToList())
                    {
                        if (isCut)
                        {
                            // On cut, an idea never uploaded is deleted outright, one already
                            // online is marked Delete to be removed on the next upload, and one
                            // already marked is left as it is.
                            if (source.LocalStatus == LocalOperateState.New)
                            {
                                sourceRepository.Delete(source.ID);
                                if (isFromSelf)
                                {
                                    updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Idea, MaterialOperateType.Delete, source.ID));
                                }
                            }
                            else if (source.LocalStatus != LocalOperateState.Delete)
                            {
                                var deleted = source.ToEntity();
                                deleted.LocalStatus = (int)LocalOperateState.Delete;
                                sourceRepository.UpdatePart(deleted);
                                if (isFromSelf)
                                {
                                    updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Idea, MaterialOperateType.Modify, source.ID));
                                }
                            }
                        }
                        // Every found source idea is copied, whether or not it was cut, and the
                        // copy takes the current account and the target group's plan and group
                        // ids, both online and local.
                        var copy = source.Copy();
                        copy.AdUserID = Global.CurrentUser.UserId;
                        copy.AdPlanID = group.AdPlanID;
                        copy.AdPlanLocalID = group.AdPlanLocalID;
                        copy.AdGroupID = group.AdGroupID;
                        copy.AdGroupLocalID = group.ID;
                        var entity = copy.ToEntity();
                        // Resetting the id makes the insert store the copy as a new idea instead
                        // of reusing the source's id.
                        entity.ID = 0;
                        targetRepository.Insert(entity);
                        updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Idea, MaterialOperateType.Insert, entity.ID, false, entity.AdGroupLocalID, entity.AdPlanLocalID));
                        progressBar.Value++;
                    }
                    worker.Commit();
                }
                if (updateModels.Count > 0)
                {
                    _ea.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(MaterialNotifyType.Idea, updateModels));
                }
            }, true);
            progressBar.ShowDialog();
        }

        /// <summary>
        /// 所选创意的可见列，制表符分隔，复制到剪贴板
        /// </summary>
        private void CopyToExcel()
        {
            // The columns are the checked and visible ones, after a first column for the creative
            // title.
            var columns = ColumnSelectSource.Where(b => b.IsChecked && b.IsShow).ToList();
            var text = new StringBuilder();
            text.AppendLine(string.Join("\t", new[] { "创意标题" }.Concat(columns.Select(b => b.ColumnDisplayTitle))));
            using (var repository = DBContext.GetRepository<IAdAdvertRepository>())
            {
                foreach (var item in repository.FindItemsByIds(SelectedIdeaIds(), true, true))
                {
                    // Values are read by reflection from the column's member path; a path with no
                    // matching property gives an empty cell.
                    var values = new[] { item.Caption }.Concat(columns.Select(b => Convert.ToString(typeof(AdIdeaModel).GetProperty(b.ColumnMemberPath)?.GetValue(item))));
                    // Tabs and line breaks become spaces, so each idea stays on one row and each
                    // value in one cell when pasted into a sheet.
                    text.AppendLine(string.Join("\t", values.Select(v => (v ?? string.Empty).Replace("\t", " ").Replace("\r", " ").Replace("\n", " "))));
                }
            }
            ClipboardHelper.SetDataObject(text.ToString());
        }
        #endregion

        #region 上传、导出、效果数据
        private void OnUpload()
        {
            _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.UploadAdvert));
            ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.MaterialUpload, null);
        }

        private void OnExport()
        {
            ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.Export, null);
        }

        /// <summary>
        /// 显示或隐藏效果数据列；显示时为当前列表中已上线的创意取效果数据存入本地，再刷新列表。
        /// </summary>
        private void OnMaterialReportShowChange(MaterialReportChangeModel materialReportChangeModel)
        {
            materialReportSelectModel = materialReportChangeModel;
            // The effect columns are shown only while a report model is chosen.
            foreach (var column in ColumnSelectSource.Where(b => ReportColumns.Contains(b.ColumnMemberPath)))
            {
                column.IsShow = materialReportChangeModel != null;
            }
            var userId = Global.CurrentUser?.UserId;
            var ids = DataProvider.IDs as IList;
            // Data is fetched only with an account and when IsRequestedDataReportExceed returns
            // true for this account, id list, count and model.
            if (materialReportChangeModel == null || userId == null
                || !requestedDataReportIdentify.IsRequestedDataReportExceed(userId.Value, ids, DataProvider.Count, materialReportChangeModel))
            {
                return;
            }
            // The request is recorded before the background fetch starts.
            requestedDataReportIdentify.RecordDataReportIdentify(userId.Value, ids, DataProvider.Count, materialReportChangeModel);
            var model = materialReportChangeModel;
            Task.Run(() =>
            {
                AspectF.Define.ErrorHandle(error =>
                {
                    CommonHelper.Logger.LogException(error);
                    IsBusy = false;
                }).Do(() =>
                {
                    IsBusy = true;
                    BusyIndicateMsg = "正在加载效果数据...";
                    var service = ServiceFactory.GetService<IDianjingService>();
                    var onlineIds = new List<long>();
                    using (var repository = DBContext.GetRepository<IAdAdvertRepository>())
                    {
                        // Only ideas with an online id have effect data, so local-only ideas are
                        // left out.
                        onlineIds = repository.FindItemsByIds(DataProvider.IDs.ToList()).Where(b => b.AdAdvertID != 0).Select(b => b.AdAdvertID).ToList();
                    }
                    using (var uow = DBContext.CreateUnitOfWork(false))
                    using (var rptRepository = uow.GetRepository<IAdAdvertRptRepository>())
                    {
                        // The report table is emptied first, so only the rows of this fetch
                        // remain.
                        rptRepository.Clear();
                        var insertor = rptRepository.GetBulkInsert();
                        // Ids are sent in batches of 100: 250 online ideas make three requests of
                        // 100, 100 and 50.
                        for (var i = 0; i < onlineIds.Count; i += 100)
                        {
                            var rs = service.GetIdeaConsumeReport(userId.Value, model.StartDate, model.EndDate, onlineIds.Skip(i).Take(100), model.DeviceType).Result as ResultData;
                            // A batch that failed or returned no dictionary is skipped and the
                            // remaining batches still run.
                            if (rs == null || rs.Errno != 0 || !(rs.Data is IDictionary rows))
                            {
                                continue;
                            }
                            foreach (IDictionary row in rows.Values)
                            {
                                var rpt = new AdAdvertRpt
                                {
                                    AdAdvertID = Convert.ToInt64(row["ad_advert_id"]),
                                    Clicks = Convert.ToInt32(row["clicks"]),
                                    Views = Convert.ToInt32(row["views"]),
                                    TotalCost = Convert.ToDecimal(row["costs"])
                                };
                                // CTR is clicks over views to 4 decimals and CPC is cost over
                                // clicks to 2 decimals, each 0 when its divisor is 0: 3 clicks on
                                // 200 views give 0.015, and a cost of 10 over 3 clicks gives 3.33.
                                rpt.Ctr = rpt.Views == 0 ? 0 : Math.Round((decimal)rpt.Clicks / rpt.Views, 4);
                                rpt.CPC = rpt.Clicks == 0 ? 0 : Math.Round(rpt.TotalCost / rpt.Clicks, 2);
                                insertor.Insert(rpt);
                            }
                        }
                        // All rows are committed together once every batch has been fetched.
                        uow.Commit();
                    }
                    IsBusy = false;
                    // The list is read again so the effect columns show the new figures.
                    DataProvider.Update();
                });
            });
        }

        private static readonly string[] ReportColumns = { "Views", "Clicks", "Ctr", "CPC", "TotalCost" };

        /// <summary>
        /// 把列表中创意的效果数据导出为 csv：汇总时每条创意一行，按天时每条创意每天一行。
        /// </summary>
        public void DataExport(bool isBySummary)
        {
            if (materialReportSelectModel == null || DataProvider.Count == 0)
            {
                DialogMessageBox.Show("没有可导出的效果数据", "提示信息");
                return;
            }
            var saveFileDlg = CommonHelper.SaveFileDialog(Global.CurrentUser.UserName + "_创意效果_" + CommonHelper.GetRamCode(), null, "csv文件(*.csv)| *.csv");
            if (saveFileDlg.ShowDialog() != Forms.DialogResult.OK)
            {
                return;
            }
            var filePath = saveFileDlg.FileName;
            var model = materialReportSelectModel;
            var progressBar = new CommonProgressBar(DataProvider.Count, true, "正在导出效果数据...");
            progressBar.BeginProcess(() =>
            {
                var service = ServiceFactory.GetService<IDianjingService>();
                // Encoding.Default writes the file in the system's ANSI code page.
                using (var writer = new StreamWriter(filePath, false, Encoding.Default))
                using (var repository = DBContext.GetRepository<IAdAdvertRepository>())
                {
                    writer.WriteLine(isBySummary ? "推广计划,推广组,创意标题,创意描述1,创意描述2,展示次数,点击次数,点击率,平均点击费用,总费用"
                        : "日期,推广计划,推广组,创意标题,展示次数,点击次数,点击率,平均点击费用,总费用");
                    var ids = DataProvider.IDs.ToList();
                    // Ideas are read in batches of 100, and the loop stops early when the progress
                    // window is cancelled.
                    for (var i = 0; i < ids.Count && !progressBar.IsEditCancel; i += 100)
                    {
                        var ideas = repository.FindItemsByIds(ids.Skip(i).Take(100), true, true);
                        if (isBySummary)
                        {
                            foreach (var idea in ideas)
                            {
                                // Summary rows use the figures already read with each idea and
                                // need no server call.
                                writer.WriteLine(string.Join(",", CommonHelper.FormatCsvValue(idea.PlanTitle), CommonHelper.FormatCsvValue(idea.GroupTitle), CommonHelper.FormatCsvValue(idea.Caption),
                                    CommonHelper.FormatCsvValue(idea.Description1), CommonHelper.FormatCsvValue(idea.Description2), idea.Views, idea.Clicks, idea.Ctr, idea.CPC, idea.TotalCost));
                            }
                        }
                        else
                        {
                            // Daily rows exist only for ideas with an online id; the dictionary
                            // maps each returned row back to its idea.
                            var online = ideas.Where(b => b.AdAdvertID != 0).ToDictionary(b => b.AdAdvertID);
                            var rs = service.GetIdeaConsumeReport(Global.CurrentUser.UserId, model.StartDate, model.EndDate, online.Keys, model.DeviceType, true).Result as ResultData;
                            if (rs != null && rs.Errno == 0 && rs.Data is IEnumerable rows)
                            {
                                foreach (IDictionary row in rows)
                                {
                                    var idea = online[Convert.ToInt64(row["ad_advert_id"])];
                                    writer.WriteLine(string.Join(",", row["create_date"], CommonHelper.FormatCsvValue(idea.PlanTitle), CommonHelper.FormatCsvValue(idea.GroupTitle), CommonHelper.FormatCsvValue(idea.Caption),
                                        row["views"], row["clicks"], row["click_rate"], row["avg_cost"], row["costs"]));
                                }
                            }
                        }
                        // Progress moves by the size of the batch, counting ideas that had no
                        // daily rows as well.
                        progressBar.Value += ideas.Count;
                    }
                }
            }, true);
            progressBar.ShowDialog();
        }
        #endregion
    }
}

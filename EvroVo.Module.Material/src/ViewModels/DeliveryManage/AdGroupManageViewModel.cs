/*
 * Lists the current account's groups within the plan or group scope set by
 * DeliveryManageViewModel, filtered by a title search, and keeps edits in the local database. Each
 * loaded row's PropertyChanged is hooked, so a change to an editable column is saved at once.
 * SaveGroups recomputes the local state, validates and publishes MaterialItemsSourceChangedEvent.
 * The batch, delete, restore and tag commands set properties under isInnerUpdating, which mutes
 * the per-row save, then save once. Loads run only while the tab is shown; otherwise
 * isNeedReloadData defers them to OnNevigateTo.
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
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace EvroVo.Module.Material.ViewModels.DeliveryManage
{
    /// <summary>
    /// 推广组管理视图模型：列出当前账户、计划或组范围内的推广组，在表格中直接修改后写回本地库
    /// </summary>
    public class AdGroupManageViewModel : BindableBase, INevigate, IExport
    {
        /// <summary>
        /// The grid columns edited in place; a change to one of them is saved at once.
        /// </summary>
        private static readonly HashSet<string> EditableProperties = new HashSet<string>
        {
            nameof(AdGroupModel.Title), nameof(AdGroupModel.Price), nameof(AdGroupModel.Status)
        };

        private readonly IEventAggregator _ea;
        private bool isActive;
        /// <summary>
        /// Starts true so that the first showing of the tab loads the list.
        /// </summary>
        private bool isNeedReloadData = true;
        /// <summary>
        /// While true, OnGroupPropertyChanged ignores changes, so values set by this class are not
        /// saved row by row.
        /// </summary>
        private bool isInnerUpdating;
        /// <summary>
        /// Plan and group local ids from DeliveryManageViewModel, 0 for none; the default scope is
        /// the whole account.
        /// </summary>
        private AdModel scope = new AdModel();
        private string searchText;
        private bool isBusy;
        private ObservableCollection<AdGroupModel> groups = new ObservableCollection<AdGroupModel>();
        private AdGroupModel selectedGroup;
        private IList selectedGroups;
        /// <summary>
        /// The report span from the last MaterialReportShowEvent; DataExport will not run until one
        /// has arrived.
        /// </summary>
        private MaterialReportChangeModel materialReportSelectModel;
        /// <summary>
        /// The clear command of the column filter indicator that last joined; FilterNotify also
        /// uses it to tell whether an indicator is new.
        /// </summary>
        private ICommand clearFiltersCmd;

        public AdGroupManageViewModel(IEventAggregator ea)
        {
            _ea = ea;
            // Only the latest report span is kept.
            _ea.GetEvent<MaterialReportShowEvent>().Subscribe(model => materialReportSelectModel = model);
            // Changes this view model publishes itself carry SkipBySource and are not reloaded.
            _ea.GetEvent<MaterialItemsSourceChangedEvent>().Subscribe(OnMaterialSourceChange, ThreadOption.PublisherThread, true,
                filter => filter != null && !filter.SkipBySource
                          && (filter.MaterialType.HasFlag(MaterialNotifyType.Group) || filter.MaterialType.HasFlag(MaterialNotifyType.Plan)));

            // The load task is discarded; the command does not wait for it.
            SearchCmd = new DelegateCommand(() => { var task = LoadDataAsync(); });
            SelectionChangeCmd = new DelegateCommand<IList>(items => SelectedGroups = items);
            DeleteCmd = new DelegateCommand(DeleteSelectGroups);
            RestoreCmd = new DelegateCommand(RestoreSelectGroups);
            BatchPriceEditCmd = new DelegateCommand(BatchPriceEdit);
            BatchTextEditCmd = new DelegateCommand(BatchTextEdit);
            // The dialog gets no parameter, and its result is not read here.
            BatchEditCmd = new DelegateCommand(() => ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.AdGroupBatchEdit, null));
            ChooseBusinessCmd = new DelegateCommand(ChooseBusiness);
            // Data that is not a MaterialDataGridCopyModel becomes null, and PasteAsync then does
            // nothing.
            PasteCmd = new DelegateCommand<object>(data => { var task = PasteAsync(data as MaterialDataGridCopyModel, false); });
            CutPasteCmd = new DelegateCommand<object>(data => { var task = PasteAsync(data as MaterialDataGridCopyModel, true); });
            FilterNotifyCmd = new DelegateCommand<object>(FilterNotify);
        }

        #region Properties
        public ObservableCollection<AdGroupModel> Groups
        {
            get { return groups; }
            // Each new collection is handed to FastFilterManager again, with no filter command,
            // and ItemsCount is raised because it reads the collection.
            set { SetProperty(ref groups, value); RaisePropertyChanged(nameof(ItemsCount)); FastFilterManager.Config((int)MaterialType.AdGroup, groups, null); }
        }

        public int ItemsCount => Groups == null ? 0 : Groups.Count;

        public AdGroupModel SelectedGroup
        {
            get { return selectedGroup; }
            set { SetProperty(ref selectedGroup, value); }
        }

        /// <summary>
        /// The grid's selected rows, pushed by SelectionChangeCmd.
        /// </summary>
        public IList SelectedGroups
        {
            get { return selectedGroups; }
            set { SetProperty(ref selectedGroups, value); }
        }

        /// <summary>
        /// 按推广组名称筛选
        /// </summary>
        public string SearchText
        {
            get { return searchText; }
            set { SetProperty(ref searchText, value); }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        public DelegateCommand SearchCmd { get; private set; }
        public DelegateCommand<IList> SelectionChangeCmd { get; private set; }
        public DelegateCommand DeleteCmd { get; private set; }
        public DelegateCommand RestoreCmd { get; private set; }
        public DelegateCommand BatchPriceEditCmd { get; private set; }
        public DelegateCommand BatchTextEditCmd { get; private set; }
        public DelegateCommand BatchEditCmd { get; private set; }
        public DelegateCommand ChooseBusinessCmd { get; private set; }
        public DelegateCommand<object> PasteCmd { get; private set; }
        public DelegateCommand<object> CutPasteCmd { get; private set; }
        public DelegateCommand<object> FilterNotifyCmd { get; private set; }
        #endregion

        #region Called by DeliveryManageViewModel
        /// <summary>
        /// Scopes the list to the plan and group of the model (0 for none), in the current account.
        /// </summary>
        public void NotifyCurrentUserChanged(AdModel model)
        {
            // A null model resets the scope to the whole account.
            scope = model ?? new AdModel();
            MarkNeedReloadData();
        }

        public void ClearAllFilters()
        {
            SearchText = string.Empty;
            // Does nothing until an indicator has joined.
            clearFiltersCmd?.Execute(null);
        }

        /// <summary>
        /// The view gives its column filter indicator each time it loads; it is joined once, and
        /// the quick filters report to it.
        /// </summary>
        private void FilterNotify(object filterIndicator)
        {
            var indicator = filterIndicator as FilterIndicator;
            // The same clear command means this indicator has already joined, so it is not
            // configured twice.
            if (indicator == null || indicator.ClearFilterCmd == clearFiltersCmd)
            {
                return;
            }
            clearFiltersCmd = indicator.ClearFilterCmd;
            FastFilterManager.Config((int)MaterialType.AdGroup, Groups, indicator.OnFilterCmd);
            MaterialDataGridPVHelper.Instance.RegistColumnFilterPVCount(indicator);
        }

        /// <summary>
        /// The list is reloaded now when the tab is shown, otherwise the next time it is.
        /// </summary>
        public void MarkNeedReloadData()
        {
            isNeedReloadData = true;
            // While the tab is hidden, only the flag is set.
            if (isActive)
            {
                var task = LoadDataAsync();
            }
        }

        public void OnNevigateFrom()
        {
            isActive = false;
        }

        public void OnNevigateTo()
        {
            isActive = true;
            if (isNeedReloadData)
            {
                var task = LoadDataAsync();
            }
        }
        #endregion

        #region Load
        public async Task LoadDataAsync()
        {
            // Cleared before loading, so a change that arrives during the load sets it again.
            isNeedReloadData = false;
            if (Global.CurrentUser == null)
            {
                // Without an account the list is emptied and nothing is read.
                Groups = new ObservableCollection<AdGroupModel>();
                return;
            }
            IsBusy = true;
            try
            {
                var query = new AdModel()
                {
                    AdUserID = Global.CurrentUser.UserId,
                    AdPlanLocalID = scope.AdPlanLocalID,
                    AdGroupLocalID = scope.AdGroupLocalID
                };
                // A blank search means no filter. Otherwise the trimmed text is matched anywhere
                // in the title, ignoring case, so "shoe" matches "Running Shoes" and a group with
                // no title never matches.
                var key = string.IsNullOrWhiteSpace(SearchText) ? null : SearchText.Trim();
                // The database read and the filter run on a pool thread; the rest of the method
                // continues after the await.
                var list = await Task.Run(() =>
                {
                    using (var repository = DBContext.GetRepository<IAdGroupRepository>())
                    {
                        var items = repository.FindItems(query, CancellationToken.None) ?? Enumerable.Empty<AdGroupModel>();
                        return items.Where(g => key == null || (g.Title != null && g.Title.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
                    }
                });
                // Handlers leave the old rows before joining the new ones, so an old row that is
                // still edited is no longer saved.
                foreach (var group in Groups)
                {
                    group.PropertyChanged -= OnGroupPropertyChanged;
                }
                foreach (var group in list)
                {
                    group.PropertyChanged += OnGroupPropertyChanged;
                }
                // Set through the property so that ItemsCount and the quick filters follow the new
                // list.
                Groups = new ObservableCollection<AdGroupModel>(list);
            }
            finally
            {
                // The busy state ends even when the read throws.
                IsBusy = false;
            }
        }

        private void OnMaterialSourceChange(MaterialItemsSourceChangedParameter parameter)
        {
            MarkNeedReloadData();
        }
        #endregion

        #region Save
        private void OnGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Title, Price and Status save by themselves; other columns and inner updates are
            // skipped.
            if (isInnerUpdating || !EditableProperties.Contains(e.PropertyName))
            {
                return;
            }
            // A sender that is not a group becomes null and is skipped by SaveGroups.
            SaveGroups(new[] { sender as AdGroupModel });
        }

        /// <summary>
        /// Writes the groups' editable values. The local state is recomputed against the backups
        /// (Default or Modify; New and Delete stay), so the uploader finds them under the state it
        /// reads, and the validation result is stored with them.
        /// </summary>
        public void SaveGroups(IEnumerable<AdGroupModel> targets)
        {
            var updateModels = new List<MaterialUpdateModel>();
            using (var repository = DBContext.GetRepository<IAdGroupRepository>())
            {
                foreach (var group in targets.Where(g => g != null))
                {
                    // The flag covers the state recomputation and the error values set below, so
                    // those changes do not re-enter the save.
                    isInnerUpdating = true;
                    try
                    {
                        group.UpdateLocalStatus();
                        // Only the ids, the editable values and the local state are written;
                        // fields left null are not saved.
                        var entity = new AdGroup()
                        {
                            ID = group.ID,
                            AdGroupID = group.AdGroupID,
                            AdUserID = group.AdUserID,
                            Title = group.Title,
                            Price = group.Price,
                            Status = (int?)group.Status,
                            Negativewords = group.Negativewords,
                            ExactNegativewords = group.ExactNegativewords,
                            IndustryTags = group.IndustryTags,
                            LocalStatus = (int?)group.LocalStatus
                        };
                        // New groups are validated as new, against the plan's ExpAmt, and the
                        // errors are copied back to the row.
                        AdModel.ValidateGroup(entity, group.AdPlanExpAmt, group.LocalStatus == LocalOperateState.New);
                        group.IsError = entity.IsError;
                        group.Errors = entity.Errors;
                        repository.UpdatePart(entity);
                        // The row takes the update time read back from the entity after the write.
                        group.LocalUpdateTime = entity.LocalUpdateTime;
                    }
                    finally
                    {
                        isInnerUpdating = false;
                    }
                    // Each saved group is reported as a modification under its plan.
                    updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Group, MaterialOperateType.Modify, group.ID, false, group.AdPlanLocalID));
                }
            }
            // One event carries every saved group; an empty save publishes nothing.
            PublishChanges(updateModels);
        }

        private void PublishChanges(List<MaterialUpdateModel> updateModels)
        {
            if (updateModels.Count > 0)
            {
                // The third argument marks the change as this view model's own, so other listeners
                // reload while this list does not; PasteInto publishes without it.
                _ea.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(MaterialNotifyType.Group, updateModels, true));
            }
        }

        private List<AdGroupModel> GetSelectedGroups()
        {
            // Rows that are not groups are dropped.
            var targets = SelectedGroups == null ? new List<AdGroupModel>() : SelectedGroups.OfType<AdGroupModel>().ToList();
            if (targets.Count == 0)
            {
                // The message is shown here, so callers only check for an empty list.
                DialogMessageBox.Show("请先选择推广组", "提示信息");
            }
            return targets;
        }
        #endregion

        #region Delete & Restore
        private void DeleteSelectGroups()
        {
            var targets = GetSelectedGroups();
            if (targets.Count == 0)
            {
                return;
            }
            if (DialogMessageBox.Show("删除推广组将同时删除其下的关键词和创意，是否继续？", "提示信息", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            {
                return;
            }
            DeleteGroups(targets);
        }

        /// <summary>
        /// A group only added locally is removed with everything under it; a group that exists
        /// online is marked deleted for the uploader.
        /// </summary>
        public void DeleteGroups(IEnumerable<AdGroupModel> targets)
        {
            var updateModels = new List<MaterialUpdateModel>();
            using (var repository = DBContext.GetRepository<IAdGroupRepository>())
            {
                // A copy is iterated, because removing rows from Groups can change the collection
                // the targets came from.
                foreach (var group in targets.ToList())
                {
                    if (group.LocalStatus == LocalOperateState.New)
                    {
                        repository.Delete(group.ID);
                        // Its handler is detached and the row leaves the list, since its database
                        // row is gone.
                        group.PropertyChanged -= OnGroupPropertyChanged;
                        Groups.Remove(group);
                        updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Group, MaterialOperateType.Delete, group.ID, true, group.AdPlanLocalID));
                    }
                    else if (group.LocalStatus != LocalOperateState.Delete)
                    {
                        isInnerUpdating = true;
                        group.LocalStatus = LocalOperateState.Delete;
                        isInnerUpdating = false;
                        // Only the local state is written.
                        repository.UpdatePart(new AdGroup() { ID = group.ID, LocalStatus = (int)LocalOperateState.Delete });
                        updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Group, MaterialOperateType.Modify, group.ID, false, group.AdPlanLocalID));
                    }
                }
            }
            // Removing rows changes the count, which the collection alone does not announce
            // through this property.
            RaisePropertyChanged(nameof(ItemsCount));
            PublishChanges(updateModels);
        }

        private void RestoreSelectGroups()
        {
            var targets = GetSelectedGroups();
            if (targets.Count == 0)
            {
                return;
            }
            RestoreGroups(targets);
        }

        /// <summary>
        /// Puts the synced values back; a group only added locally has none and is left alone.
        /// A text synced empty is written as an empty string, since the save skips nulls.
        /// </summary>
        public void RestoreGroups(IEnumerable<AdGroupModel> targets)
        {
            // Default groups already hold their synced values, so only Modify and Delete groups
            // are restored.
            var restored = targets.Where(g => g.LocalStatus == LocalOperateState.Modify || g.LocalStatus == LocalOperateState.Delete).ToList();
            foreach (var group in restored)
            {
                isInnerUpdating = true;
                group.Title = group.TitleBackup;
                group.Price = group.PriceBackup;
                group.Status = group.StatusBackup;
                group.Negativewords = group.NegativewordsBackup ?? string.Empty;
                group.ExactNegativewords = group.ExactNegativewordsBackup ?? string.Empty;
                group.IndustryTags = group.IndustryTagsBackup ?? string.Empty;
                // SaveGroups recomputes the state from the backups afterwards.
                group.LocalStatus = LocalOperateState.Default;
                isInnerUpdating = false;
            }
            SaveGroups(restored);
        }
        #endregion

        #region Dialogs
        private void BatchPriceEdit()
        {
            var targets = GetSelectedGroups();
            if (targets.Count == 0)
            {
                return;
            }
            // The dialog starts from a fresh view model, and the one it returns is read for the
            // chosen edit.
            var viewModel = ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.AdGroupBatchPriceEdit, new AdGroupBatchPriceEditViewModel(_ea)) as AdGroupBatchPriceEditViewModel;
            // Only an OK result applies a price.
            if (viewModel == null || viewModel.Result != MessageBoxResult.OK)
            {
                return;
            }
            switch (viewModel.EditType)
            {
                case BatchPriceEditType.Fixed:
                    // The way argument does not affect a fixed price.
                    ApplyBatchPrice(targets, viewModel.EditType, viewModel.FixedPrice, BatchPriceOptWay.Raise);
                    break;
                case BatchPriceEditType.RaisePrice:
                    ApplyBatchPrice(targets, viewModel.EditType, viewModel.RaisePrice, viewModel.RaisePriceOptWay);
                    break;
                case BatchPriceEditType.RaiseRate:
                    ApplyBatchPrice(targets, viewModel.EditType, viewModel.RaiseRate, viewModel.RaiseRateOptWay);
                    break;
            }
        }

        /// <summary>
        /// Gives each group the price the batch edit makes of its own, and saves the changed ones:
        /// a fixed price (amount); or the price raised or lowered by an amount (RaisePrice) or by a
        /// percentage (RaiseRate). Raised prices stop at 999.99 and lowered ones at 0. Without an
        /// amount nothing changes.
        /// </summary>
        public void ApplyBatchPrice(IEnumerable<AdGroupModel> targets, BatchPriceEditType editType, decimal? amount, BatchPriceOptWay optWay)
        {
            if (amount == null)
            {
                return;
            }
            var changed = new List<AdGroupModel>();
            foreach (var group in targets)
            {
                // A group without a price counts as 0 when raising or lowering.
                var originPrice = group.Price ?? 0M;
                decimal price;
                switch (editType)
                {
                    case BatchPriceEditType.Fixed:
                        // A fixed price is used as given, without rounding or bounds.
                        price = amount.Value;
                        break;
                    case BatchPriceEditType.RaisePrice:
                        // 1.50 lowered by 2 gives -0.50, which is bounded to 0.
                        price = Bound(optWay == BatchPriceOptWay.Raise ? originPrice + amount.Value : originPrice - amount.Value);
                        break;
                    case BatchPriceEditType.RaiseRate:
                        // 0.33 raised by 5% gives 0.3465, which rounds to 0.35; 2.00 lowered by
                        // 150% gives -1.00, which is bounded to 0.
                        price = Bound(optWay == BatchPriceOptWay.Raise ? originPrice * (1M + amount.Value / 100) : originPrice * (1M - amount.Value / 100));
                        break;
                    default:
                        // An unknown edit type leaves the group as it is.
                        continue;
                }
                // Unchanged groups are not saved; a null price next to a result of 0 counts as
                // changed and is saved as 0.
                if (price == group.Price)
                {
                    continue;
                }
                isInnerUpdating = true;
                group.Price = price;
                isInnerUpdating = false;
                changed.Add(group);
            }
            // With nothing changed, SaveGroups writes and publishes nothing.
            SaveGroups(changed);
        }

        private static decimal Bound(decimal price)
        {
            // Rounds before bounding, so 999.995 rounds to 1000.00 and then stops at 999.99, while
            // 2.345 becomes 2.35.
            price = Math.Round(price, 2, MidpointRounding.AwayFromZero);
            return price > 999.99M ? 999.99M : (price < 0 ? 0M : price);
        }

        private void BatchTextEdit()
        {
            var targets = GetSelectedGroups();
            if (targets.Count == 0)
            {
                return;
            }
            // The dialog is told it edits group names.
            var viewModel = ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.BatchTextEdit, new BatchTextEditViewModel() { EditTargetType = BatchEditTargetType.AdGroup }) as BatchTextEditViewModel;
            if (viewModel == null || viewModel.ExitMode != DialogExitMode.Confirm)
            {
                return;
            }
            foreach (var group in targets)
            {
                isInnerUpdating = true;
                // Each title is rebuilt by the helper from the dialog's settings.
                group.Title = PlansGroupsHelper.GetEditText(group.Title, viewModel);
                isInnerUpdating = false;
            }
            // All targets are saved, whether or not their title changed.
            SaveGroups(targets);
        }

        /// <summary>
        /// 行业标签：选中组的业务点
        /// </summary>
        private void ChooseBusiness()
        {
            // Works on the current row only, not on the whole selection.
            var group = SelectedGroup;
            if (group == null)
            {
                DialogMessageBox.Show("请先选择推广组", "提示信息");
                return;
            }
            // The group's current tags JSON is the dialog's starting choice.
            var viewModel = ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.AdGroupBusiness, new AdGroupChooseBusinessViewModel(group.IndustryTags)) as AdGroupChooseBusinessViewModel;
            if (viewModel == null || viewModel.Result != MessageBoxResult.OK)
            {
                return;
            }
            isInnerUpdating = true;
            // IndustryTags is not an editable column, so the new tags are saved by the explicit
            // call below.
            group.IndustryTags = viewModel.GetIndustrySelectResult();
            isInnerUpdating = false;
            SaveGroups(new[] { group });
        }
        #endregion

        #region Paste
        /// <summary>
        /// Copies groups copied in this or another account into a plan of the current account as
        /// new local groups: the plan in scope, or one chosen in the ChooseGroup dialog. A cut also
        /// deletes the sources.
        /// </summary>
        public async Task PasteAsync(MaterialDataGridCopyModel data, bool isCut)
        {
            // With nothing copied, or no current account, the paste does nothing.
            if (data == null || data.MaterialIds == null || data.MaterialIds.Count == 0 || Global.CurrentUser == null)
            {
                return;
            }
            // Material is not taken from an account while a background worker (download,
            // upload) runs on it.
            if (BackGroundWorkManager.Instance.IsExistRunningWorker(data.SourceUserID))
            {
                ShowSourceAccountBusy();
                return;
            }
            // With a plan in scope the groups go there; otherwise the user picks one, and a
            // cancelled pick ends the paste.
            var planId = scope.AdPlanLocalID;
            if (planId == 0)
            {
                planId = ChooseTargetPlan();
                if (planId == 0)
                {
                    return;
                }
            }
            // The copy runs on a pool thread, and its event is published from there.
            await Task.Run(() => PasteInto(data, isCut, planId));
        }

        internal void PasteInto(MaterialDataGridCopyModel data, bool isCut, long planId)
        {
            List<AdGroup> sources;
            using (var sourceRepository = DBContext.GetRepository<IAdGroupRepository>(data.SourceUserID))
            {
                // Sources marked deleted are not copied.
                sources = sourceRepository.FindItemsByIds(data.MaterialIds).Where(g => g.LocalStatus != LocalOperateState.Delete).Select(g => g.ToEntity()).ToList();
            }
            var updateModels = new List<MaterialUpdateModel>();
            using (var planRepository = DBContext.GetRepository<IAdPlanRepository>())
            using (var repository = DBContext.GetRepository<IAdGroupRepository>())
            {
                // The plan is read from the current account; if it is gone, nothing is inserted
                // and a cut deletes nothing.
                var plan = planRepository.FindItemsByIds(new[] { planId }).FirstOrDefault();
                if (plan == null)
                {
                    return;
                }
                foreach (var source in sources)
                {
                    var group = PlansGroupsHelper.CopyAsNewGroup(source, plan);
                    var title = group.Title;
                    // The name gets a suffix until no group of the target plan holds it: with "A"
                    // and "A_副本" taken, the copy becomes "A_副本_副本".
                    while (repository.Find(new AdGroupModel() { Title = title, AdUserID = plan.AdUserID, AdPlanLocalID = plan.ID }) != null)
                    {
                        title += "_副本";
                    }
                    group.Title = title;
                    // Validated as a new group against the target plan's ExpAmt.
                    AdModel.ValidateGroup(group, plan.ExpAmt, true);
                    repository.Insert(group);
                    updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Group, MaterialOperateType.Insert, group.ID, false, plan.ID));
                }
            }
            // After a cut, sources added only locally are deleted, and the others are marked
            // deleted in the source account; no event is published for them.
            if (isCut && sources.Count > 0)
            {
                using (var sourceRepository = DBContext.GetRepository<IAdGroupRepository>(data.SourceUserID))
                {
                    foreach (var source in sources)
                    {
                        if (source.LocalStatus == (int)LocalOperateState.New)
                        {
                            sourceRepository.Delete(source.ID);
                        }
                        else
                        {
                            sourceRepository.UpdatePart(new AdGroup() { ID = source.ID, LocalStatus = (int)LocalOperateState.Delete });
                        }
                    }
                }
            }
            if (updateModels.Count > 0)
            {
                // Published without the source flag, so this list reloads as well.
                _ea.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(MaterialNotifyType.Group, updateModels));
            }
        }
        private static void ShowSourceAccountBusy()
        {
            DialogMessageBox.Show("源账户正在执行后台任务，请稍后再试", "提示信息");
        }

        /// <summary>
        /// The plan chosen in the ChooseGroup dialog, 0 when none was.
        /// </summary>
        private static long ChooseTargetPlan()
        {
            // false asks the dialog for a plan rather than a group.
            var chooseViewModel = ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.ChooseGroup, new ChooseGroupViewModel(false)) as ChooseGroupViewModel;
            if (chooseViewModel == null || chooseViewModel.ExitMode != DialogExitMode.Confirm || chooseViewModel.SelectedNode == null)
            {
                return 0;
            }
            // PasteInto then looks this ID up as the plan's local ID.
            return chooseViewModel.SelectedNode.ID;
        }
        #endregion

        #region Report
        /// <summary>
        /// Writes the performance report of the listed groups that exist online, summed over the
        /// report span or one line per day.
        /// </summary>
        public void DataExport(bool isBySummary)
        {
            if (materialReportSelectModel == null || Global.CurrentUser == null)
            {
                DialogMessageBox.Show("请先选择数据报告的时间范围", "提示信息");
                return;
            }
            // Groups with AdGroupID 0 are left out.
            var onlineGroups = Groups.Where(g => g.AdGroupID != 0).ToList();
            if (onlineGroups.Count == 0)
            {
                DialogMessageBox.Show("没有可导出数据报告的推广组", "提示信息");
                return;
            }
            // The suggested file name joins the account name, a fixed label and a code from
            // GetRamCode.
            var dialog = CommonHelper.SaveFileDialog(Global.CurrentUser.UserName + "_推广组_" + CommonHelper.GetRamCode(), null, "csv文件(*.csv)| *.csv");
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            var service = ServiceFactory.GetService<IDianjingService>();
            // Blocks until the service answers, and !isBySummary asks for daily rows; a result of
            // any other type is treated as a failure.
            var rs = service.GetGroupConsumeReport(Global.CurrentUser.UserId, materialReportSelectModel.StartDate, materialReportSelectModel.EndDate,
                onlineGroups.Select(g => g.AdGroupID), materialReportSelectModel.DeviceType, !isBySummary).Result as ResultData;
            if (rs == null || rs.Errno != 0)
            {
                DialogMessageBox.Show("获取数据报告失败: " + rs?.GetErrorMsg(), "提示信息");
                return;
            }
            // Titles are keyed by online id; if two rows share one, the first title is used.
            var titles = onlineGroups.GroupBy(g => g.AdGroupID).ToDictionary(g => g.Key, g => g.First().Title);
            // Encoding.Default writes in the system's ANSI code page.
            using (var sw = new StreamWriter(dialog.FileName, false, Encoding.Default))
            {
                PlansGroupsHelper.WriteReport(sw, rs.Data as IEnumerable, titles, isBySummary, "ad_group_id", "推广组");
            }
            DialogMessageBox.Show("导出完成", "提示信息");
        }
        #endregion
    }
}

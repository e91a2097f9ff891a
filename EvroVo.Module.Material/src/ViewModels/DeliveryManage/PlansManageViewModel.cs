/*
 * Lists the current user's promotion plans from the local database and saves each grid edit as it
 * happens. LoadDataAsync reads the plans, narrowed by name and optionally to one plan, wraps them
 * in PromotionPlan objects and hooks their PropertyChanged. An edit to an editable column then
 * runs SavePlanAsync, while code here that changes a plan itself sets isInnerUpdating around the
 * change to keep the hook out. Reloads wait until the tab is shown, tracked by isActive and
 * isNeedReloadData. Delete, restore, dialog and paste actions write to the repositories and then
 * publish MaterialItemsSourceChangedEvent. Export writes a CSV report.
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
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace EvroVo.Module.Material.ViewModels.DeliveryManage
{
    /// <summary>
    /// 推广计划管理视图模型：列出当前账户（或导航选中的计划）的推广计划，在表格中直接修改后写回本地库
    /// </summary>
    public class PlansManageViewModel : BindableBase, INevigate, IExport
    {
        /// <summary>
        /// The grid columns edited in place; a change to one of them is saved at once.
        /// </summary>
        private static readonly HashSet<string> EditableProperties = new HashSet<string>
        {
            nameof(PromotionPlan.Title), nameof(PromotionPlan.ExpAmt), nameof(PromotionPlan.Status), nameof(PromotionPlan.Device),
            nameof(PromotionPlan.StartDate), nameof(PromotionPlan.EndDate), nameof(PromotionPlan.MPercent)
        };

        private readonly IEventAggregator _ea;
        /// <summary>
        /// True while the tab is shown; MarkNeedReloadData loads at once only in that case.
        /// </summary>
        private bool isActive;
        /// <summary>
        /// Starts true, so the first OnNevigateTo loads the list.
        /// </summary>
        private bool isNeedReloadData = true;
        /// <summary>
        /// Set while this class changes a plan itself, so OnPlanPropertyChanged does not start a
        /// save for that change.
        /// </summary>
        private bool isInnerUpdating;
        /// <summary>
        /// Null lists the whole account; a value keeps only the plan with that local ID.
        /// </summary>
        private long? _planId;
        private string searchText;
        private bool isBusy;
        private ObservableCollection<PromotionPlan> plans = new ObservableCollection<PromotionPlan>();
        private PromotionPlan selectedPlan;
        private IList selectedPlans;
        /// <summary>
        /// The last report range received from MaterialReportShowEvent; DataExport refuses to run
        /// until one has arrived.
        /// </summary>
        private MaterialReportChangeModel materialReportSelectModel;
        /// <summary>
        /// Taken from the view's filter indicator by FilterNotify; it stays null until then.
        /// </summary>
        private ICommand clearFiltersCmd;

        public PlansManageViewModel(IEventAggregator ea)
        {
            _ea = ea;
            // This subscription only stores the chosen report range and does not reload anything.
            _ea.GetEvent<MaterialReportShowEvent>().Subscribe(OnMaterialReportShowChange);
            // Changes this view model publishes itself carry SkipBySource and are not reloaded.
            _ea.GetEvent<MaterialItemsSourceChangedEvent>().Subscribe(OnMaterialSourceChange, ThreadOption.PublisherThread, true,
                filter => filter != null && !filter.SkipBySource && filter.MaterialType.HasFlag(MaterialNotifyType.Plan));

            // The load task is not awaited; IsBusy shows its progress.
            SearchCmd = new DelegateCommand(() => { var task = LoadDataAsync(); });
            SelectionChangeCmd = new DelegateCommand<IList>(items => SelectedPlans = items);
            DeleteCmd = new DelegateCommand(DeleteSelectPlans);
            RestoreCmd = new DelegateCommand(RestoreSelectPlans);
            ScheduleCmd = new DelegateCommand(EditSchedule);
            BatchTextEditCmd = new DelegateCommand(BatchTextEdit);
            // Data that is not a MaterialDataGridCopyModel arrives as null, and PasteAsync returns
            // at once. The cut command below differs only in the flag.
            PasteCmd = new DelegateCommand<object>(data => { var task = PasteAsync(data as MaterialDataGridCopyModel, false); });
            CutPasteCmd = new DelegateCommand<object>(data => { var task = PasteAsync(data as MaterialDataGridCopyModel, true); });
            FilterNotifyCmd = new DelegateCommand<object>(FilterNotify);
        }

        #region Properties
        public ObservableCollection<PromotionPlan> Plans
        {
            get { return plans; }
            // Each new collection is handed to the quick-filter manager for plans, and ItemsCount
            // is raised because it is computed.
            set { SetProperty(ref plans, value); RaisePropertyChanged(nameof(ItemsCount)); FastFilterManager.Config((int)MaterialType.AdPlan, plans, null); }
        }

        /// <summary>
        /// Removing a row from Plans does not go through the Plans setter, so DeletePlansAsync
        /// raises ItemsCount itself.
        /// </summary>
        public int ItemsCount => Plans == null ? 0 : Plans.Count;

        public PromotionPlan SelectedPlan
        {
            get { return selectedPlan; }
            set { SetProperty(ref selectedPlan, value); }
        }

        /// <summary>
        /// The grid's selected rows, pushed by SelectionChangeCmd.
        /// </summary>
        public IList SelectedPlans
        {
            get { return selectedPlans; }
            set { SetProperty(ref selectedPlans, value); }
        }

        /// <summary>
        /// 按计划名称筛选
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
        public DelegateCommand ScheduleCmd { get; private set; }
        public DelegateCommand BatchTextEditCmd { get; private set; }
        public DelegateCommand<object> PasteCmd { get; private set; }
        public DelegateCommand<object> CutPasteCmd { get; private set; }
        public DelegateCommand<object> FilterNotifyCmd { get; private set; }
        #endregion

        #region Called by DeliveryManageViewModel
        /// <summary>
        /// Scopes the list to one plan (the plan chosen in the account tree), or to the whole
        /// account with null.
        /// </summary>
        public void UpdateAdPlanSource(long? planId)
        {
            // Stored for the next load; the list reloads at once only if the tab is shown.
            _planId = planId;
            MarkNeedReloadData();
        }

        public void ClearAllFilters()
        {
            SearchText = string.Empty;
            // Does nothing until FilterNotify has taken a clear command.
            clearFiltersCmd?.Execute(null);
        }

        /// <summary>
        /// The view gives its column filter indicator each time it loads; it is joined once, and
        /// the quick filters report to it.
        /// </summary>
        private void FilterNotify(object filterIndicator)
        {
            var indicator = filterIndicator as FilterIndicator;
            // The same clear command means this indicator was already joined, so repeated view
            // loads do not register it twice.
            if (indicator == null || indicator.ClearFilterCmd == clearFiltersCmd)
            {
                return;
            }
            clearFiltersCmd = indicator.ClearFilterCmd;
            // Reconfigures the quick filters with the indicator's filter command, then registers
            // the indicator for column filter counts.
            FastFilterManager.Config((int)MaterialType.AdPlan, Plans, indicator.OnFilterCmd);
            MaterialDataGridPVHelper.Instance.RegistColumnFilterPVCount(indicator);
        }

        /// <summary>
        /// The list is reloaded now when the tab is shown, otherwise the next time it is.
        /// </summary>
        public void MarkNeedReloadData()
        {
            // The flag is set first; a load started here clears it again straight away.
            isNeedReloadData = true;
            if (isActive)
            {
                var task = LoadDataAsync();
            }
        }

        public void OnNevigateFrom()
        {
            // Leaves isNeedReloadData as it is, so changes marked while hidden are reloaded on
            // return.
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
            // Cleared before the await, so a change marked during the load sets it again and is
            // not lost.
            isNeedReloadData = false;
            // Without a signed-in user the list is emptied and no query runs.
            if (Global.CurrentUser == null)
            {
                Plans = new ObservableCollection<PromotionPlan>();
                return;
            }
            IsBusy = true;
            try
            {
                IEnumerable<AdPlan> entities;
                using (var repository = DBContext.GetRepository<IAdPlanRepository>())
                {
                    // A blank or whitespace-only search means no name filter; other text is
                    // trimmed, e.g. " plan " becomes "plan".
                    entities = await repository.FindItemsAsync(Global.CurrentUser.UserId, string.IsNullOrWhiteSpace(SearchText) ? null : SearchText.Trim());
                }
                if (_planId != null)
                {
                    // The plan scope is applied in memory after the query; an ID that is not in
                    // the results gives an empty list.
                    entities = entities.Where(p => p.ID == _planId.Value);
                }
                // Old wrappers are unhooked, so edits to discarded objects no longer reach
                // SavePlanAsync.
                foreach (var plan in Plans)
                {
                    plan.PropertyChanged -= OnPlanPropertyChanged;
                }
                // Fresh wrappers replace the old ones rather than being merged into them.
                var list = new ObservableCollection<PromotionPlan>(entities.Select(p => new PromotionPlan(p)));
                foreach (var plan in list)
                {
                    plan.PropertyChanged += OnPlanPropertyChanged;
                }
                // Set through the property, so ItemsCount and the quick filters follow the new
                // collection.
                Plans = list;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void OnMaterialSourceChange(MaterialItemsSourceChangedParameter parameter)
        {
            MarkNeedReloadData();
        }
        #endregion

        #region Save
        private void OnPlanPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Edits to other properties, and changes this class makes under isInnerUpdating, are
            // not saved here.
            if (isInnerUpdating || !EditableProperties.Contains(e.PropertyName))
            {
                return;
            }
            // The save is not awaited; the grid keeps working while it runs.
            var task = SavePlanAsync(sender as PromotionPlan);
        }

        /// <summary>
        /// Writes the plan's current values. Its local state is recomputed against the backups
        /// (Default or Modify; New and Delete stay), so the uploader finds it under the state it
        /// reads, and the validation result is stored with it.
        /// </summary>
        public async Task SavePlanAsync(PromotionPlan plan)
        {
            if (plan == null)
            {
                return;
            }
            // Validation runs on the entity, using new-plan rules while the plan is still
            // local-only, and stores IsError and Errors on it.
            var entity = plan.ToEntity();
            AdModel.ValidatePlan(entity, plan.LocalStatus == LocalOperateState.New);
            isInnerUpdating = true;
            try
            {
                // A null IsError on the entity counts as no error.
                plan.IsError = entity.IsError == true;
                plan.Errors = entity.Errors;
                using (var repository = DBContext.GetRepository<IAdPlanRepository>())
                {
                    // The whole entity is written.
                    await repository.UpdateAsync(entity);
                }
                // The entity's LocalUpdateTime is copied back to the plan after the write.
                plan.LocalUpdateTime = entity.LocalUpdateTime;
            }
            finally
            {
                isInnerUpdating = false;
            }
            // Published after the flag is cleared, with one Modify per save.
            PublishChanges(new[] { new MaterialUpdateModel(MaterialNotifyType.Plan, MaterialOperateType.Modify, plan.ID) });
        }

        private void PublishChanges(IEnumerable<MaterialUpdateModel> updateModels)
        {
            // An empty list publishes nothing, e.g. when every selected plan was already deleted.
            if (updateModels.Any())
            {
                _ea.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(MaterialNotifyType.Plan, updateModels.ToList(), true));
            }
        }

        private List<PromotionPlan> GetSelectedPlans()
        {
            // Rows that are not PromotionPlan are dropped, and no selection gives an empty list.
            return SelectedPlans == null ? new List<PromotionPlan>() : SelectedPlans.OfType<PromotionPlan>().ToList();
        }
        #endregion

        #region Delete & Restore
        private async void DeleteSelectPlans()
        {
            var targets = GetSelectedPlans();
            if (targets.Count == 0)
            {
                DialogMessageBox.Show("请先选择推广计划", "提示信息");
                return;
            }
            // Only an explicit OK goes on; any other answer stops the delete.
            if (DialogMessageBox.Show("删除推广计划将同时删除其下的推广组、关键词和创意，是否继续？", "提示信息", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            {
                return;
            }
            await DeletePlansAsync(targets);
        }

        /// <summary>
        /// A plan only added locally is removed with everything under it; a plan that exists
        /// online is marked deleted for the uploader.
        /// </summary>
        public async Task DeletePlansAsync(IEnumerable<PromotionPlan> targets)
        {
            var updateModels = new List<MaterialUpdateModel>();
            using (var repository = DBContext.GetRepository<IAdPlanRepository>())
            {
                // Enumerates a copy, because Plans.Remove would break the loop if targets were
                // Plans itself.
                foreach (var plan in targets.ToList())
                {
                    if (plan.LocalStatus == LocalOperateState.New)
                    {
                        // A New plan is deleted from the table, unhooked and taken out of the
                        // list, and then reported as a Delete.
                        repository.Delete(plan.ID);
                        plan.PropertyChanged -= OnPlanPropertyChanged;
                        Plans.Remove(plan);
                        updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Plan, MaterialOperateType.Delete, plan.ID, true));
                    }
                    else if (plan.LocalStatus != LocalOperateState.Delete)
                    {
                        // Plans already marked Delete are skipped and produce no notification.
                        // Others keep their row and get LocalStatus Delete with the save hook held
                        // off.
                        isInnerUpdating = true;
                        plan.LocalStatus = LocalOperateState.Delete;
                        isInnerUpdating = false;
                        // Written without validation; the plan stays in the list in its deleted
                        // state.
                        await repository.UpdateAsync(plan.ToEntity());
                        updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Plan, MaterialOperateType.Modify, plan.ID));
                    }
                }
            }
            // Raised by hand, because Plans.Remove bypasses the Plans setter.
            RaisePropertyChanged(nameof(ItemsCount));
            PublishChanges(updateModels);
        }

        private async void RestoreSelectPlans()
        {
            var targets = GetSelectedPlans();
            if (targets.Count == 0)
            {
                DialogMessageBox.Show("请先选择推广计划", "提示信息");
                return;
            }
            await RestorePlansAsync(targets);
        }

        /// <summary>
        /// Puts the synced values back; a plan only added locally has none and is left alone.
        /// </summary>
        public async Task RestorePlansAsync(IEnumerable<PromotionPlan> targets)
        {
            var updateModels = new List<MaterialUpdateModel>();
            using (var repository = DBContext.GetRepository<IAdPlanRepository>())
            {
                // New plans have no synced values and Default plans already match them, so both
                // are skipped.
                foreach (var plan in targets.Where(p => p.LocalStatus != LocalOperateState.New && p.LocalStatus != LocalOperateState.Default))
                {
                    isInnerUpdating = true;
                    // The flag keeps each restored value from starting a save; one full write
                    // follows.
                    plan.RestoreToOriginal();
                    isInnerUpdating = false;
                    await repository.UpdateAsync(plan.ToEntity());
                    updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Plan, MaterialOperateType.Modify, plan.ID));
                }
            }
            PublishChanges(updateModels);
        }
        #endregion

        #region Dialogs
        private void EditSchedule()
        {
            var plan = SelectedPlan;
            if (plan == null)
            {
                DialogMessageBox.Show("请先选择推广计划", "提示信息");
                return;
            }
            // Only a switch value of 1 shows as on, and a missing premium shows as 0.
            var info = new ScheduleInfo()
            {
                JsonSource = plan.Schedule,
                MobileHighQualitySwitch = plan.MobileHighQualitySwitch == 1,
                MobileHighQualityPremium = plan.MobileHighQualityPremium ?? 0M,
                // every device setting of a plan (PC+移动, 仅移动) reaches mobile traffic
                MobileHQSVisibility = Visibility.Visible
            };
            // A result that is not a ScheduleViewModel counts as cancelled.
            var viewModel = ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.Schedule, info) as ScheduleViewModel;
            if (viewModel == null || viewModel.ExitMode != DialogExitMode.Confirm)
            {
                return;
            }
            // Not awaited.
            var task = ApplyScheduleAsync(plan, viewModel);
        }

        /// <summary>
        /// Takes the dialog's week grid as the plan's schedule, and its high-quality traffic
        /// switch (1 on, 2 off) and premium.
        /// </summary>
        public Task ApplyScheduleAsync(PromotionPlan plan, ScheduleViewModel viewModel)
        {
            // All three assignments happen under the flag, and one save follows them.
            isInnerUpdating = true;
            plan.Schedule = viewModel.GetJsonResoult();
            plan.MobileHighQualitySwitch = viewModel.MobileHighQualitySwitch ? 1 : 2;
            plan.MobileHighQualityPremium = viewModel.MobileHighQualityPremium;
            isInnerUpdating = false;
            return SavePlanAsync(plan);
        }

        private async void BatchTextEdit()
        {
            var targets = GetSelectedPlans();
            if (targets.Count == 0)
            {
                DialogMessageBox.Show("请先选择推广计划", "提示信息");
                return;
            }
            var viewModel = ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.BatchTextEdit, new BatchTextEditViewModel() { EditTargetType = BatchEditTargetType.AdPlan }) as BatchTextEditViewModel;
            if (viewModel == null || viewModel.ExitMode != DialogExitMode.Confirm)
            {
                return;
            }
            foreach (var plan in targets)
            {
                // Each plan's new title comes from the dialog settings through GetEditText, and
                // the plans are saved one after another.
                isInnerUpdating = true;
                plan.Title = PlansGroupsHelper.GetEditText(plan.Title, viewModel);
                isInnerUpdating = false;
                await SavePlanAsync(plan);
            }
        }
        #endregion

        #region Paste
        /// <summary>
        /// Copies plans (with their groups) copied in this or another account into the current
        /// account as new local plans; a cut also deletes the sources.
        /// </summary>
        public async Task PasteAsync(MaterialDataGridCopyModel data, bool isCut)
        {
            // Nothing happens without copied IDs or a signed-in user.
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
            var userId = Global.CurrentUser.UserId;
            List<AdPlan> sourcePlans;
            Dictionary<long, List<AdGroup>> sourceGroups = new Dictionary<long, List<AdGroup>>();
            // The source repositories are opened for data.SourceUserID, which may be the current
            // account.
            using (var sourcePlanRepository = DBContext.GetRepository<IAdPlanRepository>(data.SourceUserID))
            using (var sourceGroupRepository = DBContext.GetRepository<IAdGroupRepository>(data.SourceUserID))
            {
                // Sources already marked deleted, and their deleted groups, are not copied.
                sourcePlans = sourcePlanRepository.FindItemsByIds(data.MaterialIds).Where(p => p.LocalStatus != (int)LocalOperateState.Delete).ToList();
                foreach (var plan in sourcePlans)
                {
                    // Groups are stored under the source plan's local ID, so the copy loop can
                    // find them after each plan is copied.
                    sourceGroups[plan.ID] = sourceGroupRepository.FindItemsByAdPlanLocalID(plan.ID).Where(g => g.LocalStatus != (int)LocalOperateState.Delete).ToList();
                }
            }
            var updateModels = new List<MaterialUpdateModel>();
            var notifyType = MaterialNotifyType.Plan;
            using (var planRepository = DBContext.GetRepository<IAdPlanRepository>())
            using (var groupRepository = DBContext.GetRepository<IAdGroupRepository>())
            {
                foreach (var source in sourcePlans)
                {
                    var sourceId = source.ID;
                    // CopyAsNewPlan picks a title that is free in the target account before the
                    // insert.
                    var plan = CopyAsNewPlan(source, userId, planRepository);
                    AdModel.ValidatePlan(plan, true);
                    // The copied groups and the notifications use plan.ID as it stands after this
                    // insert.
                    await planRepository.InsertAsync(plan);
                    updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Plan, MaterialOperateType.Insert, plan.ID, true));
                    foreach (var sourceGroup in sourceGroups[sourceId])
                    {
                        var group = PlansGroupsHelper.CopyAsNewGroup(sourceGroup, plan);
                        // Each copied group is checked against its new plan's budget, ExpAmt.
                        AdModel.ValidateGroup(group, plan.ExpAmt, true);
                        groupRepository.Insert(group);
                        // The notify type gains the group flag as soon as one group is copied. For
                        // example, two plans, one of them with three groups, give five inserts
                        // reported as Plan and Group.
                        notifyType |= MaterialNotifyType.Group;
                        updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Group, MaterialOperateType.Insert, group.ID, false, plan.ID));
                    }
                }
            }
            // A cut touches the sources only after every copy is written. New sources are deleted
            // and others are marked Delete; their groups are not touched here.
            if (isCut && sourcePlans.Count > 0)
            {
                using (var sourcePlanRepository = DBContext.GetRepository<IAdPlanRepository>(data.SourceUserID))
                {
                    foreach (var source in sourcePlans)
                    {
                        if (source.LocalStatus == (int)LocalOperateState.New)
                        {
                            sourcePlanRepository.Delete(source.ID);
                        }
                        else
                        {
                            source.LocalStatus = (int)LocalOperateState.Delete;
                            await sourcePlanRepository.UpdateAsync(source);
                        }
                    }
                }
            }
            if (updateModels.Count > 0)
            {
                // Published with the combined notify type, using the two-argument form rather than
                // PublishChanges.
                _ea.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(notifyType, updateModels));
            }
        }

        /// <summary>
        /// A copy carries no online ID or backups, so the uploader adds it; a title already used
        /// in the account gets a "_副本" suffix.
        /// </summary>
        internal static AdPlan CopyAsNewPlan(AdPlan source, long userId, IAdPlanRepository repository)
        {
            var title = source.Title;
            // Repeats until the title is free, e.g. with "A" and "A_副本" taken, the copy is named
            // "A_副本_副本".
            while (repository.Find(new AdPlan() { AdUserID = userId, Title = title }) != null)
            {
                title += "_副本";
            }
            // No AdPlanID or backup fields are set, so the copy exists only locally.
            return new AdPlan()
            {
                AdUserID = userId,
                Type = source.Type,
                Title = title,
                ExpAmt = source.ExpAmt,
                Schedule = source.Schedule,
                StartDate = source.StartDate != null && source.StartDate.Value.Date < DateTime.Today ? DateTime.Today : source.StartDate,
                EndDate = source.EndDate,
                Region = source.Region,
                AdPlanAreaRatio = source.AdPlanAreaRatio,
                PlanServiceRatio = source.PlanServiceRatio,
                Device = source.Device,
                IsSearchLocation = source.IsSearchLocation,
                Negativewords = source.Negativewords,
                ExactNegativewords = source.ExactNegativewords,
                MPercent = source.MPercent,
                MobileHighQualitySwitch = source.MobileHighQualitySwitch,
                MobileHighQualityPremium = source.MobileHighQualityPremium,
                Status = source.Status,
                LocalStatus = (int)LocalOperateState.New,
            };
        }

        private static void ShowSourceAccountBusy()
        {
            DialogMessageBox.Show("源账户正在执行后台任务，请稍后再试", "提示信息");
        }
        #endregion

        #region Report
        private void OnMaterialReportShowChange(MaterialReportChangeModel model)
        {
            // Stores the range only; the next DataExport uses it.
            materialReportSelectModel = model;
        }

        /// <summary>
        /// Writes the performance report of the listed plans that exist online, summed over the
        /// report span or one line per day.
        /// </summary>
        public void DataExport(bool isBySummary)
        {
            // A report range must have arrived through MaterialReportShowEvent first.
            if (materialReportSelectModel == null || Global.CurrentUser == null)
            {
                DialogMessageBox.Show("请先选择数据报告的时间范围", "提示信息");
                return;
            }
            // An AdPlanID of 0 marks a plan not yet online, and such plans are left out.
            var onlinePlans = Plans.Where(p => p.AdPlanID != 0).ToList();
            if (onlinePlans.Count == 0)
            {
                DialogMessageBox.Show("没有可导出数据报告的推广计划", "提示信息");
                return;
            }
            // The default file name joins the user name, a fixed label and
            // CommonHelper.GetRamCode().
            var dialog = CommonHelper.SaveFileDialog(Global.CurrentUser.UserName + "_推广计划_" + CommonHelper.GetRamCode(), null, "csv文件(*.csv)| *.csv");
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            var service = ServiceFactory.GetService<IDianjingService>();
            // The last argument asks for daily lines when isBySummary is false. The call is waited
            // on synchronously through Result.
            var rs = service.GetPlanConsumeReport(Global.CurrentUser.UserId, materialReportSelectModel.StartDate, materialReportSelectModel.EndDate,
                onlinePlans.Select(p => p.AdPlanID), materialReportSelectModel.DeviceType, !isBySummary).Result as ResultData;
            // A result that is not a ResultData is handled like a failed request.
            if (rs == null || rs.Errno != 0)
            {
                DialogMessageBox.Show("获取数据报告失败: " + rs?.GetErrorMsg(), "提示信息");
                return;
            }
            // Titles are keyed by online ID; if two listed plans share one, the first title is
            // used.
            var titles = onlinePlans.GroupBy(p => p.AdPlanID).ToDictionary(g => g.Key, g => g.First().Title);
            using (var sw = new StreamWriter(dialog.FileName, false, Encoding.Default))
            {
                // Report rows are matched to titles through their ad_plan_id column.
                PlansGroupsHelper.WriteReport(sw, rs.Data as IEnumerable, titles, isBySummary, "ad_plan_id", "推广计划");
            }
            DialogMessageBox.Show("导出完成", "提示信息");
        }

        #endregion
    }
}

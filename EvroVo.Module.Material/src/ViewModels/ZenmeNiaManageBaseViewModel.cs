/*
 * Abstract WPF/Prism view model that shows advanced-style material rows for one style type and
 * device. It loads them from the local repository on a background task into an observable
 * collection, and keeps that collection current by handling MaterialItemsSourceChangedEvent, which
 * inserts, removes or patches rows in place. Delete, restore, delete-and-recreate, confirm, batch
 * text edit, paste and cut-paste write through a unit of work and then publish that same event, so
 * the grid updates by the same path as changes made elsewhere. Each selection change rebuilds
 * EditModel from the selected rows. Navigation sets IsActive and the plan/group scope, and a load
 * only starts while the view is active.
 */
using EvroVo.Common.Extensions;
using EvroVo.Common.Utils;
using EvroVo.Common.Validation;
using EvroVo.Controls;
using EvroVo.Controls.Filters;
using EvroVo.Controls.Presentation;
using EvroVo.Domain;
using EvroVo.Domain.Attribute;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Validation;
using EvroVo.Module.Material.FastFilters;
using EvroVo.Module.Material.Helpers;
using NewLife;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Mvvm;
using Forms = System.Windows.Forms;
using System.Collections.ObjectModel;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// Generic over the row payload type and the edit model type; TEditModel is built through
    /// Activator, so it needs a public constructor taking the selected items, an item count and a
    /// nullable device.
    /// </summary>
    public abstract class ZenmeNiaManageBaseViewModel<TItemModel, TEditModel> : TZenmeNiaManageBaseViewModel, INavigationAware
        where TItemModel : ZenmeNiaItemModel, new()
        where TEditModel : ZenmeNiaEditModel<TItemModel>
    {
        /// <summary>
        /// Filter indicator reported by the grid through FilterLoadNotifyCmd; it stays null until
        /// that command fires, and ClearAllFilters does nothing before then.
        /// </summary>
        protected FilterIndicator innerFilterIndicator = null;
        /// <summary>
        /// The most recent load started by UpdateAdZenmeniaSource; its status decides whether the
        /// current token source is cancelled before the next load begins.
        /// </summary>
        protected Task innerOperateTask = null;
        /// <summary>
        /// Token source of the current load, replaced each time a load starts while active; the
        /// load compares its own token with this field's token to learn whether it is still the
        /// newest one.
        /// </summary>
        protected CancellationTokenSource innerCancellationTokenSource = null;

        /********物料加载刷新标识*******/
        protected MaterialLoadIdentify materialLoadIdentify = new MaterialLoadIdentify();
        /// <summary>
        /// Used both to receive MaterialItemsSourceChangedEvent and to publish it after local
        /// writes, and also to publish page-view events.
        /// </summary>
        protected IEventAggregator _ea;

        /// <summary>
        /// Row count reported by the repository before a load; it is the denominator of
        /// IndicateProgressValue, e.g. 50 callbacks out of 250 rows give 0.2.
        /// </summary>
        protected long materialTotalCount = 0;
        /// <summary>
        /// Reset to zero before each load and incremented once per loading callback in
        /// NotifyBusyIndicateMsg.
        /// </summary>
        protected long loadMaterialCount = 0;

        /// <summary>
        /// Local plan ID that scopes loading, event-driven inserts and paste targets; null means no
        /// plan restriction.
        /// </summary>
        protected long? _planId;
        /// <summary>
        /// Local group ID scope; event-driven inserts only check it when a plan scope is set, and
        /// in Paste a value here skips the group chooser.
        /// </summary>
        protected long? _groupId;

        /// <summary>
        /// Passed to every TEditModel constructor call; changing it through InitEditItemCount has
        /// no effect until the next UpdateEditMode.
        /// </summary>
        private int initEditItemCount = 0;

        /// <summary>
        /// Style type shown by the concrete view; All turns off the type filter for inserted rows,
        /// and the value also picks the filter key, the query type and the export header.
        /// </summary>
        public abstract ZenmeNiaType CurrentZenmeNiaType { get; }

        /// <summary>
        /// True between OnNavigatedTo and OnNavigatedFrom; UpdateAdZenmeniaSource only starts a
        /// background load while this is true.
        /// </summary>
        public bool IsActive { get; private set; }

        /// <summary>
        /// Raises change notification only; the edit model keeps its old count until it is rebuilt.
        /// </summary>
        public int InitEditItemCount { get => initEditItemCount; set => SetProperty(ref initEditItemCount, value); }

        /// <summary>
        /// Starts as PC; a null device means rows of every device pass the insert filter and the
        /// load query.
        /// </summary>
        private ZenmeNiaDeviceType? _CurrentDevice = ZenmeNiaDeviceType.PC;
        /// <summary>
        /// The setter runs OnDeviceChange on every assignment, including one that leaves the value
        /// unchanged, because the SetProperty result is not checked.
        /// </summary>
        public override ZenmeNiaDeviceType? CurrentDevice
        {
            get { return _CurrentDevice; }
            set
            {
                SetProperty(ref _CurrentDevice, value);
                OnDeviceChange();
            }
        }

        /// <summary>
        /// OnNavigatedTo only adopts a navigation device that appears in this list; by default it
        /// holds only PC.
        /// </summary>
        private ObservableCollection<ZenmeNiaDeviceType> _DeviceItems = new ObservableCollection<ZenmeNiaDeviceType>() { ZenmeNiaDeviceType.PC };
        public ObservableCollection<ZenmeNiaDeviceType> DeviceItems
        {
            get { return _DeviceItems; }
            set { SetProperty(ref _DeviceItems, value); }
        }

        private ObservableCollectionEx<ZenmeNiaModel<TItemModel>> zenmeNiaItems;
        /// <summary>
        /// Rows bound to the grid; this is replaced wholesale by loads and by ReleaseZenmeniaData,
        /// and it is created empty on demand when change events arrive.
        /// </summary>
        public ObservableCollectionEx<ZenmeNiaModel<TItemModel>> ZenmeNiaItems
        {
            get => zenmeNiaItems;
            set
            {
                SetProperty(ref zenmeNiaItems, value);
                // Every replacement, null included, registers the new collection with
                // FastFilterManager under the material-type key and without a filter command;
                // FilterNotify later registers it again under the style-type key.
                FastFilterManager.Config((int)EvroVo.Domain.Models.MaterialType.Zenmenia, zenmeNiaItems, null);
            }
        }


        /// <summary>
        /// Filled by a ConfigColumnDisplayModel override; Initialize registers it with the
        /// column-visibility counter right after that call, so the list must be set there.
        /// </summary>
        private List<ColumnSelectModel> columnSelectSource;
        public List<ColumnSelectModel> ColumnSelectSource
        {
            get => columnSelectSource;
            set => SetProperty(ref columnSelectSource, value);
        }

        /// <summary>
        /// Enabled only while at least one row is selected; Count() enumerates the selection each
        /// time it is read.
        /// </summary>
        public virtual bool IsEditEnable
        {
            get
            {
                if ((SelectedZenmeniaItems == null || SelectedZenmeniaItems.Count() == 0))
                {
                    return false;
                }
                return true;
            }
        }

        private TEditModel editModel;
        public virtual TEditModel EditModel
        {
            get => editModel;
            set => SetProperty(ref editModel, value);
        }

        /// <summary>
        /// Grid selection as plain objects; every consumer casts the items to
        /// ZenmeNiaModel&lt;TItemModel&gt;.
        /// </summary>
        private IEnumerable<object> selectedZenmeniaItems;
        public IEnumerable<object> SelectedZenmeniaItems
        {
            get => selectedZenmeniaItems;
            set
            {
                // A new selection rebuilds EditModel, so any unconfirmed values in the old edit
                // model are dropped.
                SetProperty(ref selectedZenmeniaItems, value);
                RaisePropertyChanged("IsEditEnable");
                UpdateEditMode();
            }
        }

        /// <summary>
        /// Set by the background load, both at its start and when it fails; it also stops
        /// OnNavigatedTo from starting a second load.
        /// </summary>
        private bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        /// <summary>
        /// Loading text that NotifyBusyIndicateMsg updates with the running row count.
        /// </summary>
        private string busyIndicateMsg;
        public string BusyIndicateMsg
        {
            get { return busyIndicateMsg; }
            set { SetProperty(ref busyIndicateMsg, value); }
        }

        /// <summary>
        /// A fraction from 0 to 1, computed only when the total count is non-zero.
        /// </summary>
        private double indicateProgressValue;
        public double IndicateProgressValue
        {
            get { return indicateProgressValue; }
            set { SetProperty(ref indicateProgressValue, value); }
        }

        #region 命令Binding
        public ICommand SelectionChangeCmd { get; set; }
        public ICommand UploadCmd { get; set; }
        public ICommand DeleteCmd { get; set; }
        public ICommand DeleteReCreateCmd { get; set; }
        public ICommand RestoreCmd { get; set; }
        public ICommand PasteCmd { get; set; }
        public ICommand CutPasteCmd { get; set; }

        public ICommand BatchEditCmd { get; set; }
        public ICommand BatchTextEditCmd { get; set; }
        public ICommand ConfirmCmd { get; set; }
        public ICommand ResetCmd { get; set; }
        public ICommand ImportCmd { get; set; }
        public ICommand ExportCmd { get; set; }

        /// <summary>
        /// Receives the grid's FilterIndicator once the grid has loaded its filters.
        /// </summary>
        public DelegateCommand<object> FilterLoadNotifyCmd { get; set; }
        #endregion

        /// <summary>
        /// Creates the first token source, stores the item count and builds an empty edit model
        /// before Initialize runs. Because Initialize and its virtual hooks run from this base
        /// constructor, derived overrides execute before the derived constructor body.
        /// </summary>
        public ZenmeNiaManageBaseViewModel(IEventAggregator ea, int editItemCount)
        {
            innerCancellationTokenSource = new CancellationTokenSource();
            _ea = ea;
            initEditItemCount = editItemCount;

            // The null first argument stands for "no selected items"; Activator matches it to any
            // reference-type first parameter.
            EditModel = (TEditModel)Activator.CreateInstance(typeof(TEditModel), null, editItemCount, CurrentDevice);

            Initialize();
        }

        /// <summary>
        /// Column configuration runs first so that ColumnSelectSource exists when it is registered.
        /// The change-event subscription uses the publisher thread and keeps a strong reference, so
        /// handlers run on whichever thread publishes, often a progress-bar background worker.
        /// </summary>
        protected virtual void Initialize()
        {
            ConfigColumnDisplayModel();
            MaterialDataGridPVHelper.Instance.RegistColumnVisibilityChangedPVCount(MaterialType.Zenmenia, ColumnSelectSource);


            //初始化命令绑定
            UploadCmd = new DelegateCommand(OnUpload);
            // Delete, restore and delete-recreate all route through BatchOperateOnSelectedItems
            // with different per-row operations.
            DeleteCmd = new DelegateCommand(DeleteSelectZenmeniaItems);
            DeleteReCreateCmd = new DelegateCommand(DeleteAndReCreate);
            RestoreCmd = new DelegateCommand(RestoreSelectZenmeniaItems);
            BatchEditCmd = new DelegateCommand(OnBatchEdit);
            BatchTextEditCmd = new DelegateCommand(OnBatchTextEdit);
            // Paste and cut-paste share Paste; the flag decides whether the source rows are also
            // removed or marked deleted.
            PasteCmd = new DelegateCommand<object>(data => Paste(data));
            FilterLoadNotifyCmd = new DelegateCommand<object>(FilterNotify);

            CutPasteCmd = new DelegateCommand<object>(data => Paste(data, true));
            SelectionChangeCmd = new DelegateCommand<object>(AdZenmeniaSelectionChange);

            ConfirmCmd = new DelegateCommand(OnConfirm);
            ResetCmd = new DelegateCommand(OnReset);
            ImportCmd = new DelegateCommand(OnImport);
            ExportCmd = new DelegateCommand(OnExport);


            //初始化本地化操作事件监听
            _ea.GetEvent<MaterialItemsSourceChangedEvent>().Subscribe(OnMaterialSourceShowChange, ThreadOption.PublisherThread, true);
        }

        /// <summary>
        /// Hook for derived views to fill ColumnSelectSource; it is called during construction.
        /// </summary>
        protected virtual void ConfigColumnDisplayModel()
        {
        }

        /// <summary>
        /// Hook run after every CurrentDevice assignment.
        /// </summary>
        protected virtual void OnDeviceChange()
        {
        }

        /// <summary>
        /// Records an all-null load identity, so the next navigation compares the current user,
        /// plan and group against nulls when deciding whether to reload.
        /// </summary>
        public override void MarkNeedReloadData()
        {
            materialLoadIdentify.RecordMaterialLoadIdentify(null, null, null);
        }
        /// <summary>
        /// Sets the property to null first, so the grid and the filter manager drop the old
        /// collection before it is cleared, and then marks the data for reload.
        /// </summary>
        public override void ReleaseZenmeniaData()
        {
            var temp = ZenmeNiaItems;
            ZenmeNiaItems = null;
            if (temp != null)
                temp.Clear();
            MarkNeedReloadData();
        }

        /// <summary>
        /// Expects a FilterIndicator, since the cast result is dereferenced right away.
        /// </summary>
        private void FilterNotify(object filterIndicator)
        {
            innerFilterIndicator = filterIndicator as FilterIndicator;
            // The filter configuration key is offset by 50 plus the style type, so each style type
            // view keeps its own filter state. The setter for ZenmeNiaItems registers the shared
            // adfengwu key instead.
            FastFilterManager.Config(50 + (int)CurrentZenmeNiaType, ZenmeNiaItems, innerFilterIndicator.OnFilterCmd);
            // Registers the indicator so that column-filter use is counted.
            MaterialDataGridPVHelper.Instance.RegistColumnFilterPVCount(innerFilterIndicator);
        }

        /// <summary>
        /// Does nothing until FilterNotify has supplied an indicator.
        /// </summary>
        public override void ClearAllFilters()
        {
            if (innerFilterIndicator != null)
            {
                innerFilterIndicator.ClearAllFilter();
            }
        }

        /// <summary>
        /// Runs on the publisher's thread. If no collection exists yet, an empty one is created on
        /// the dispatcher so the style-row pass has somewhere to insert. Three passes follow in
        /// order: style rows (insert, delete, modify), then plan changes and group changes, which
        /// remove or relabel rows by their parent IDs. The edit model is rebuilt last, because rows
        /// it referenced may have changed.
        /// </summary>
        protected virtual void OnMaterialSourceShowChange(MaterialItemsSourceChangedParameter materialItemsSourceChangedParameter)
        {
            if (ZenmeNiaItems == null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ZenmeNiaItems = new ObservableCollectionEx<ZenmeNiaModel<TItemModel>>();
                });
            }
            // Style-row pass keyed by row ID; a modified row is overwritten field by field in
            // place, so the object bound to the grid and held in the selection stays the same
            // instance.
            DoMaterialSourceChangeProcess<ZenmeNiaModel>(materialItemsSourceChangedParameter, MaterialNotifyType.ZenmeNia,
                b => b.ID,
                (item, tagert) =>
                {
                    item.AdZenmeNiaID = (tagert as ZenmeNiaModel).AdZenmeNiaID;
                    item.AdGroupID = (tagert as ZenmeNiaModel).AdGroupID;
                    item.AdGroupLocalID = (tagert as ZenmeNiaModel).AdGroupLocalID;
                    item.AdGroupTitle = (tagert as ZenmeNiaModel).AdGroupTitle;
                    item.AdPlanID = (tagert as ZenmeNiaModel).AdPlanID;
                    item.AdPlanLocalID = (tagert as ZenmeNiaModel).AdPlanLocalID;
                    item.AdPlanTitle = (tagert as ZenmeNiaModel).AdPlanTitle;
                    item.AdType = (tagert as ZenmeNiaModel).AdType;
                    item.Data = (tagert as ZenmeNiaModel).Data;
                    item.DataBackup = (tagert as ZenmeNiaModel).DataBackup;
                    item.Device = (tagert as ZenmeNiaModel).Device;
                    item.DisplayStatus = (tagert as ZenmeNiaModel).DisplayStatus;
                    item.Errors = (tagert as ZenmeNiaModel).Errors;
                    item.IsError = (tagert as ZenmeNiaModel).IsError;
                    item.LocalStatus = (tagert as ZenmeNiaModel).LocalStatus;
                    item.LocalUpdateTime = (tagert as ZenmeNiaModel).LocalUpdateTime;
                    item.Status = (tagert as ZenmeNiaModel).Status;
                    item.StatusBackup = (tagert as ZenmeNiaModel).StatusBackup;
                    item.Title = (tagert as ZenmeNiaModel).Title;
                    item.TitleBackup = (tagert as ZenmeNiaModel).TitleBackup;
                    item.LocalUpdateTime = (tagert as ZenmeNiaModel).LocalUpdateTime;
                    // A blank Data clears the parsed List so no stale entries stay visible;
                    // otherwise List is rebuilt from the new Data.
                    if (string.IsNullOrWhiteSpace(item.Data))
                    {
                        item.List?.Clear();
                    }
                    else
                    {
                        ParseJson(item);
                    }
                },
                (delayedZenmeniaItems, newItems) =>
                {
                    //根据广告类型、设备过滤
                    var insertItems = newItems
                    .Where(b => (CurrentZenmeNiaType == ZenmeNiaType.All || b.AdType == (ZenmeNiaTypeWithoutAll)CurrentZenmeNiaType)
                    && (!CurrentDevice.HasValue || b.Device == CurrentDevice))
                    .Where(b => !_planId.HasValue || (_planId.Value == b.AdPlanLocalID
                    && (!_groupId.HasValue || _groupId.Value == b.AdGroupLocalID)))
                    .AsParallel().AsOrdered().Select(b =>
                    {
                        // Each new row is copied into the typed model and its JSON is parsed in
                        // parallel; AsOrdered keeps the repository order in the resulting array.
                        var temp = ZenmeNiaModel<TItemModel>.CopyFromZenmeNiaMode(b);
                        ParseJson(temp);
                        return temp;
                    })
                    .ToArray();
                    // Only rows that match the style type (unless All), the device (unless null)
                    // and the plan/group scope are inserted. For example, with _planId 7 and
                    // _groupId null, any row of plan 7 passes whatever its group. They go in at
                    // index 0, so new rows appear at the top.
                    delayedZenmeniaItems.InsertRange(0, insertItems);
                });

            // Plan pass keyed by AdPlanLocalID: a deleted plan removes all of its rows here, and a
            // modified plan refreshes their plan title and server ID. No insert action is given.
            DoMaterialSourceChangeProcess<AdPlan>(materialItemsSourceChangedParameter, MaterialNotifyType.Plan,
                b => b.AdPlanLocalID,
                (item, tagert) =>
                {
                    item.AdPlanTitle = (tagert as AdPlan).Title;
                    item.AdPlanID = (tagert as AdPlan).AdPlanID;
                }
                );

            // Group pass keyed by AdGroupLocalID, with the same effect for deleted or renamed
            // groups.
            DoMaterialSourceChangeProcess<AdGroupModel>(materialItemsSourceChangedParameter, MaterialNotifyType.Group,
                b => b.AdGroupLocalID,
                (item, tagert) =>
                {
                    item.AdGroupTitle = (tagert as AdGroupModel).Title;
                    item.AdGroupID = (tagert as AdGroupModel).AdGroupID;
                }
                );
            // Selected rows may have been removed or rewritten, so the edit model is rebuilt from
            // the current selection.
            UpdateEditMode();
        }

        /// <summary>
        /// Shared pass for one notify type. The predicate maps a row to the key that incoming IDs
        /// are compared against: the row ID for style rows, or the parent ID for plans and groups.
        /// Inserts and removals go through a delayed-notification wrapper, and modifications are
        /// applied afterwards to the live collection.
        /// </summary>
        private void DoMaterialSourceChangeProcess<TModel>(MaterialItemsSourceChangedParameter materialItemsSourceChangedParameter,
            MaterialNotifyType targertType,
            Func<ZenmeNiaModel<TItemModel>, long> predicate,
            Action<ZenmeNiaModel<TItemModel>, object> updateAction,
            Action<ObservableCollectionEx<ZenmeNiaModel<TItemModel>>, IEnumerable<TModel>> insertAction = null
            ) where TModel : IMaterialModel
        {
            // Returns at once when there is no parameter. Plan and group passes also return on an
            // empty list, since they can only patch existing rows, but the style-row pass
            // continues so that it can insert into an empty list.
            if (materialItemsSourceChangedParameter == null
                || (targertType != MaterialNotifyType.ZenmeNia && (ZenmeNiaItems == null || ZenmeNiaItems.Count() == 0)))
                return;
            // Keeps only the messages of this pass's type; Count() enumerates the lazy query.
            var updatedMaterial = materialItemsSourceChangedParameter.MaterialUpdateModels?.Where(b => b.MaterialType == targertType);
            if (updatedMaterial == null || updatedMaterial.Count() == 0)
                return;

            // The repository is picked by notify type and cast to ISelectRepository<TModel>, so
            // TModel must match the repository's entity type, or the cast gives null.
            ISelectRepository<TModel> repository = null;
            switch (targertType)
            {
                case MaterialNotifyType.Plan:
                    repository = DBContext.GetRepository<IAdPlanRepository>() as ISelectRepository<TModel>;
                    break;
                case MaterialNotifyType.Group:
                    repository = DBContext.GetRepository<IAdGroupRepository>() as ISelectRepository<TModel>;
                    break;
                case MaterialNotifyType.Idea:
                    repository = DBContext.GetRepository<IAdAdvertRepository>() as ISelectRepository<TModel>;
                    break;
                case MaterialNotifyType.Keyword:
                    repository = DBContext.GetRepository<IAdSearchKeywordsRepository>() as ISelectRepository<TModel>;
                    break;
                case MaterialNotifyType.ZenmeNia:
                    repository = DBContext.GetRepository<IAdZenmeNiaRepository>() as ISelectRepository<TModel>;
                    break;
                default:
                    break;
            }

            // Inserts and removals are made through the object returned by DelayNotifications
            // rather than directly on ZenmeNiaItems.
            var delayedZenmeniaItems = ZenmeNiaItems.DelayNotifications();

            {
                if (insertAction != null)
                {
                    // Loads the entities behind every Insert message of this type and hands them
                    // to the insert action, which filters them before adding.
                    var insertItems = repository.FindItemsByIds(
                            updatedMaterial.Where(b => b.MaterialOperate == MaterialOperateType.Insert)
                            .Select(b => b.MaterialID));
                    insertAction(delayedZenmeniaItems, insertItems);
                }


                // Sorted because List.BinarySearch needs ascending order; e.g. delete IDs [9, 3,
                // 5] become [3, 5, 9], a row key of 5 is found at index 1, and a key of 4 returns
                // a negative value.
                var toRemoveIds = updatedMaterial.Where(b => b.MaterialOperate == MaterialOperateType.Delete).Select(b => b.MaterialID).OrderBy(b => b).ToList();
                // Collects row IDs rather than keys, because RemoveAll takes row IDs; in the plan
                // pass this removes every row whose plan was deleted.
                var delteItems = delayedZenmeniaItems.Where(b => toRemoveIds.BinarySearch(predicate(b)) >= 0)
                    .Select(b => b.ID).ToList();

                //长集合操作
                delayedZenmeniaItems.RemoveAll(delteItems);
            }


            // The wrapper is disposed on the UI dispatcher, so any collection-change notification
            // it raises for the bound grid happens on the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                delayedZenmeniaItems.Dispose();
            });

            // Modified entities indexed by ID. Each row's predicate key looks up its entity, e.g.
            // a modified plan with ID 12 patches every row whose AdPlanLocalID is 12.
            var toUpdateItems =
                repository.FindItemsByIds(updatedMaterial.Where(b => b.MaterialOperate == MaterialOperateType.Modify)
                .Select(b => b.MaterialID))
                .ToDictionary(b => b.ID);
            if (updateAction != null)
            {
                // Rows are patched in parallel on the current thread pool, outside the dispatcher;
                // each row is touched by only one iteration.
                Parallel.ForEach(ZenmeNiaItems, item =>
                {
                    if (toUpdateItems.ContainsKey(predicate(item)))
                    {
                        updateAction(item, toUpdateItems[predicate(item)]);
                    }
                });
            }

            (repository as IDisposable)?.Dispose();
        }

        #region 命令方法
        /// <summary>
        /// Called by the grid's selection command; a parameter that is not an enumerable becomes
        /// null and disables editing.
        /// </summary>
        private void AdZenmeniaSelectionChange(object selections)
        {
            var temp = selections as IEnumerable<object>;
            SelectedZenmeniaItems = temp;
        }

        /// <summary>
        /// The old edit model's handler is removed and its common-value task is cancelled before
        /// replacement, so a stale model can neither trigger batch writes nor keep computing. The
        /// new model is built from the current selection, count and device.
        /// </summary>
        protected virtual void UpdateEditMode()
        {
            if (EditModel != null)
            {
                EditModel.PropertyEditEvent -= OnEditModelPropertyChanged;
                EditModel.CancelCaculateCommonTask();
            }
            EditModel = (TEditModel)Activator.CreateInstance(typeof(TEditModel), SelectedZenmeniaItems, initEditItemCount, CurrentDevice);
            EditModel.PropertyEditEvent += OnEditModelPropertyChanged;
            RaisePropertyChanged("IsEditEnable");
        }

        /// <summary>
        /// Only Status edits are written at once to every selected row; other edit-model changes
        /// wait for OnConfirm. The bulk updater is created from the first repository the batch
        /// supplies and limits the write to three columns.
        /// </summary>
        protected virtual void OnEditModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Status")
            {
                return;
            }

            IBulkUpdate<AdZenmeNia> batchUpdater = null;
            BatchOperateOnSelectedItems(null, null, (repository, item) =>
            {
                // The property is copied by name through reflection, so ZenmeNiaModel and the edit
                // model must both declare a property called Status with a compatible type.
                var itemProperty = item.GetType().GetProperty(e.PropertyName);
                var editProperty = EditModel.GetType().GetProperty(e.PropertyName);
                itemProperty.SetValue(item, editProperty.GetValue(EditModel));
                // The timestamp is set and local status is recomputed before the entity is built,
                // so both go into the bulk update together with Status.
                item.LocalUpdateTime = DateTime.Now;
                item.UpdateLocalStatus();

                var tagert = item.ToEntity();

                //更新广告状态
                {
                    if (batchUpdater == null)
                        batchUpdater = repository.GetBulkUpdate(new string[] { "Status", "LocalStatus", "LocalUpdateTime" });
                    batchUpdater.Update(tagert);
                }

                return MaterialOperateType.Modify;
            });

            // Rebuilt after the write so the edit panel reflects the stored values of the
            // selection.
            UpdateEditMode();
        }

        /// <summary>
        /// Copies rows from a source account into one or more target groups of the current account;
        /// with isCut the source rows are also removed or marked for deletion. Target groups are
        /// chosen on the UI thread, and the database work runs inside a progress-bar worker, all in
        /// one unit of work.
        /// </summary>
        private void Paste(object data, bool isCut = false)
        {
            // The parameter must be a MaterialDataGridCopyModel when not null, since the cast
            // result is dereferenced on the next line.
            if (data == null)
                return;
            var parameterModel = data as MaterialDataGridCopyModel;
            // Blocks the paste while the source account has an upload or download running, so its
            // rows are not changed underneath that worker.
            if (BackGroundWorkManager.Instance.IsExistRunningWorker(parameterModel.SourceUserID))
            {
                DialogMessageBox.Show("原账户正在上传或下载物料，请稍后操作", "提示信息");
                return;
            }

            var copyIds = parameterModel.MaterialIds;

            List<AdGroupModel> selectGroups = null;
            List<ZenmeNiaModel> targertZenmeNiaItems = null;

            using (var groupRepository = DBContext.GetRepository<IAdGroupRepository>())
            using (var planeRepository = DBContext.GetRepository<IAdPlanRepository>())
            using (var sourceRepository = DBContext.GetRepository<IAdZenmeNiaRepository>(parameterModel.SourceUserID))
            {
                // Source rows are read with the source account's repository; if none of the copied
                // IDs are found, nothing is pasted.
                targertZenmeNiaItems = sourceRepository.FindItemsByIds(copyIds).ToList();
                if (targertZenmeNiaItems == null || targertZenmeNiaItems.Count == 0)
                    return;

                // Without a group scope the user picks target groups in a chooser; a current plan
                // of the dynamic-goods type is refused before the chooser opens.
                if (!_groupId.HasValue)
                {
                    //非组下粘贴
                    if (_planId.HasValue)
                    {
                        using (var repository = DBContext.GetRepository<IAdPlanRepository>())
                        {
                            var plan = repository.GetItemByKey(new AdPlan { ID = _planId.Value });
                            if (plan != null && plan.Type == (int)PlanType.DynamicGoodsPlan)
                            {
                                DialogMessageBox.Show("商品计划只能添加动态凤舞创意", "提示信息");
                                return;
                            }
                        }
                    }

                    var model = new ZenmeNiaChooseGroupViewModel(_planId);
                    // For a single row, the chooser is filtered to that row's device and type with
                    // the device choice hidden, and a PC row widens the group device filter to
                    // PC-and-mobile.
                    if (targertZenmeNiaItems.Count == 1)
                    {
                        var firstItem = targertZenmeNiaItems[0];
                        model.IsShowFilter = true;
                        model.IsCanShowDevice = false;
                        model.ZenmeNiaDevice = firstItem.Device;
                        model.ZenmeNiaType = firstItem.AdType;
                        if (firstItem.Device == ZenmeNiaDeviceType.PC)
                        {
                            model.DeviceType = ReleaseDeviceType.PCAndMobile;
                        }
                    }
                    else
                    {
                        //高级凤舞多选复制到目标组
                        var containHigher = false;
                        // With several rows, device choice is shown only when at least one row is
                        // Mobile; otherwise the chooser is fixed to PC-and-mobile groups.
                        foreach (var zenmenia in targertZenmeNiaItems)
                        {
                            if (zenmenia.Device == ZenmeNiaDeviceType.Mobile)
                            {
                                containHigher = true;
                                break;
                            }
                        }
                        if (!containHigher)
                        {
                            model.IsCanShowDevice = false;
                            model.DeviceType = ReleaseDeviceType.PCAndMobile;
                        }
                        else
                        {
                            model.IsCanShowDevice = true;
                        }
                    }
                    // Runs the chooser's first search before the modal window opens; Cancel aborts
                    // the paste without any write.
                    model.OnSearch();
                    ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.ZenmeNiaChooseGroup, model);
                    if (model.ExitMode == DialogExitMode.Cancel)
                        return;
                    selectGroups = model.SelectGroups;
                }
                else
                {
                    // With a group scope, that single group is the target, unless its plan is of
                    // the dynamic-goods type.
                    var group = groupRepository.FindByID(_groupId.Value);
                    //商品计划不允许
                    if (group.AdPlanType == PlanType.DynamicGoodsPlan)
                    {
                        DialogMessageBox.Show("商品计划只能添加动态凤舞创意", "提示信息");
                        return;
                    }
                    selectGroups = new List<AdGroupModel>() { group };
                }
            }

            // One progress step per row and target group, e.g. 3 rows into 2 groups gives 6 steps,
            // matching the inner loop's increments.
            var progressBar = new CommonProgressBar(copyIds.Count() * selectGroups.Count, true, "正在处理中...");
            progressBar.BeginProcess(() =>
            {
                // Checked inside the worker: any PC row together with any mobile-only target group
                // stops the whole paste before anything is written.
                if (selectGroups.Any(g => g.AdPlanDevice == ReleaseDeviceType.Mobile))
                {
                    if (targertZenmeNiaItems.Any(b => b.Device == ZenmeNiaDeviceType.PC))
                    {
                        DialogMessageBox.Show("PC高级样式不可复制到仅移动推广组", "提示信息");
                        return;
                    }
                }
                // Maps existing target rows by group local ID, type and device, keeping the first
                // row per key, so a paste onto an occupied slot overwrites that row instead of
                // adding a second one.
                var existFengwus = new Dictionary<string, ZenmeNiaModel>();
                using (var targertRepository = DBContext.GetRepository<IAdZenmeNiaRepository>())
                    foreach (var zenmenia in targertRepository.FindItems(selectGroups.Select(g => g.ID).ToList()))
                    {
                        var key = $"{zenmenia.AdGroupLocalID}_{zenmenia.AdType}_{zenmenia.Device}";
                        if (!existFengwus.ContainsKey(key))
                        {
                            existFengwus.Add(key, zenmenia);
                        }
                    }

                // Source and target repositories come from the same unit of work, so cut removals
                // and target writes are committed together.
                using (var worker = DBContext.CreateUnitOfWork())
                using (var sourceRepository = worker.GetRepository<IAdZenmeNiaRepository>(parameterModel.SourceUserID))
                using (var targertRepository = worker.GetRepository<IAdZenmeNiaRepository>())
                {
                    // Change messages about the source rows are only sent when the source is the
                    // current account, since this view only holds the current account's rows.
                    var isFromSelf = parameterModel.SourceUserID == Global.CurrentUser.UserId;
                    List<MaterialUpdateModel> updateModels = new List<MaterialUpdateModel>();

                    var materialType = MaterialNotifyType.ZenmeNia;

                    foreach (var targertZenmenia in targertZenmeNiaItems)
                    {
                        var oldId = targertZenmenia.ID;
                        // A cut deletes source rows that are still local-only and marks all other
                        // source rows as Delete, to be removed on the next upload.
                        if (isCut)
                        {
                            if (targertZenmenia.LocalStatus.HasValue && targertZenmenia.LocalStatus.Value == LocalOperateState.New)
                            {
                                sourceRepository.Delete(targertZenmenia.ID);
                                if (isFromSelf)
                                {
                                    updateModels.Add(new MaterialUpdateModel
                                    {
                                        MaterialType = MaterialNotifyType.ZenmeNia,
                                        MaterialID = oldId,
                                        MaterialOperate = MaterialOperateType.Delete
                                    });
                                }
                            }
                            else
                            {
                                targertZenmenia.LocalStatus = LocalOperateState.Delete;
                                sourceRepository.Update(targertZenmenia.ToEntity());
                                if (isFromSelf)
                                {
                                    updateModels.Add(new MaterialUpdateModel
                                    {
                                        MaterialType = MaterialNotifyType.ZenmeNia,
                                        MaterialID = targertZenmenia.ID,
                                        MaterialOperate = MaterialOperateType.Modify
                                    });
                                }
                            }
                        }

                        foreach (var group in selectGroups)
                        {
                            progressBar.Value++;
                            // group.ID is the same local ID that inserts store as AdGroupLocalID,
                            // so this key lines up with the keys built from existing rows.
                            var key = $"{group.ID}_{targertZenmenia.AdType}_{targertZenmenia.Device}";
                            if (existFengwus.ContainsKey(key))
                            {
                                // Overwrites title, data and status of the existing row, stamps it
                                // and recomputes its local status; it is validated before the
                                // update.
                                var exist = existFengwus[key];
                                exist.Title = targertZenmenia.Title;
                                exist.Data = targertZenmenia.Data;
                                exist.Status = targertZenmenia.Status;
                                exist.LocalUpdateTime = DateTime.Now;
                                exist.UpdateLocalStatus();
                                var obj = exist.ToEntity();

                                ZenmeNiaValidator.Validate(obj);

                                targertRepository.Update(obj);
                                updateModels.Add(new MaterialUpdateModel
                                {
                                    MaterialType = MaterialNotifyType.ZenmeNia,
                                    MaterialID = exist.ID,
                                    MaterialOperate = MaterialOperateType.Modify
                                });
                            }
                            else
                            {
                                // The same source object is reused for every target group, so all
                                // plan, group, user and status fields are reassigned before each
                                // ToEntity call.
                                targertZenmenia.LocalStatus = LocalOperateState.New;
                                targertZenmenia.AdZenmeNiaID = 0;
                                targertZenmenia.LocalUpdateTime = DateTime.Now;
                                targertZenmenia.AdPlanLocalID = group.AdPlanLocalID;
                                targertZenmenia.AdGroupLocalID = group.ID;
                                targertZenmenia.AdPlanID = group.AdPlanID;
                                targertZenmenia.AdGroupID = group.AdGroupID;
                                targertZenmenia.AdUserID = Global.CurrentUser.UserId;

                                var tagert = targertZenmenia.ToEntity();
                                // ID 0 makes Insert create a row; tagert.ID is read after Insert
                                // as the new row's ID for the map and the change message.
                                tagert.ID = 0;
                                tagert.DisplayStatus = null;

                                ZenmeNiaValidator.Validate(tagert);

                                // Backup fields are cleared after validation and before insert, so
                                // the new row has no prior synced state to restore to.
                                tagert.DataBackup = null;
                                tagert.StatusBackup = null;
                                tagert.TitleBackup = null;
                                targertRepository.Insert(tagert);
                                var inserted = ZenmeNiaModel<TItemModel>.CopyFromZenmeNiaMode(targertZenmenia);
                                inserted.ID = tagert.ID;
                                inserted.DisplayStatus = null;
                                inserted.DataBackup = null;
                                inserted.StatusBackup = null;
                                inserted.TitleBackup = null;
                                // Adding the new row to the map means a later source row with the
                                // same type and device, pasted into the same group, updates this
                                // row instead of inserting a duplicate.
                                existFengwus.Add(key, inserted);
                                updateModels.Add(new MaterialUpdateModel
                                {
                                    MaterialType = MaterialNotifyType.ZenmeNia,
                                    MaterialID = tagert.ID,
                                    MaterialOperate = MaterialOperateType.Insert
                                });
                            }
                        }

                    }


                    // Committed before publishing, so handlers that reload entities by ID read the
                    // stored rows.
                    worker.Commit();
                    if (updateModels.Count > 0)
                        _ea.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(materialType, updateModels));
                }
            }, true);
            progressBar.ShowDialog();
        }

        /// <summary>
        /// Reverts the selected rows to their last synced state: local-only rows are deleted, while
        /// modified or deleted rows are restored from their backups and written back. Rows already
        /// in Default report no change.
        /// </summary>
        private void RestoreSelectZenmeniaItems()
        {
            _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.RestoreZenmeNia));
            IBulkUpdate<AdZenmeNia> batchUpdater = null;
            BatchOperateOnSelectedItems("请勾选需要还原的高级样式", "确定要执行还原操作吗？提醒：还原操作将会撤销所选范围内所有未发布更改，并使物料恢复为上一次与服务器同步后的状态。",
            (repository, item) =>
            {
                if (batchUpdater == null)
                    batchUpdater = repository.GetBulkUpdate(new string[] { "Data", "Status", "LocalStatus", "IsError", "Errors", "LocalUpdateTime" });
                switch (item.LocalStatus)
                {
                    case LocalOperateState.Default:
                        break;
                    case LocalOperateState.New:
                        repository.Delete(item.ID);
                        // After a row is removed, ProcessExists lets the repository update other
                        // rows that are affected by the removal and mirrors their error state into
                        // the grid.
                        ProcessExists(repository, item, isAddError: false);
                        return MaterialOperateType.Delete;
                    case LocalOperateState.Modify:
                        item.RestoreToOriginal();
                        item.LocalUpdateTime = DateTime.Now;
                        batchUpdater.Update(item.ToEntity());
                        return MaterialOperateType.Modify;
                    case LocalOperateState.Delete:
                        item.RestoreToOriginal();
                        item.LocalUpdateTime = DateTime.Now;
                        batchUpdater.Update(item.ToEntity());
                        // A restored deletion is passed with isAddError true, so the repository
                        // can flag rows that conflict with the revived one.
                        ProcessExists(repository, item, isAddError: true);
                        return MaterialOperateType.Modify;
                }
                return null;
            });
            UpdateEditMode();
        }

        /// <summary>
        /// Flips only synced (Default) rows to Modify and clears their errors, so the next upload
        /// sends them again; there is no confirmation prompt.
        /// </summary>
        private void DeleteAndReCreate()
        {
            IBulkUpdate<AdZenmeNia> batchUpdater = null;
            BatchOperateOnSelectedItems("请勾选需要删除重提的高级样式", null, (repository, item) =>
            {
                if (item.LocalStatus == LocalOperateState.Default)
                {
                    item.LocalStatus = LocalOperateState.Modify;
                    item.Errors = null;
                    item.IsError = false;
                    item.LocalUpdateTime = DateTime.Now;
                    if (batchUpdater == null)
                        batchUpdater = repository.GetBulkUpdate(new string[] { "LocalStatus", "IsError", "Errors", "LocalUpdateTime" });
                    batchUpdater.Update(item.ToEntity());
                    return MaterialOperateType.Modify;
                }
                return null;
            });
        }

        /// <summary>
        /// Local-only rows are deleted outright; every other row that is not already marked is set
        /// to Delete and has its errors cleared; rows already marked Delete report no change.
        /// </summary>
        private void DeleteSelectZenmeniaItems()
        {
            IBulkUpdate<AdZenmeNia> batchUpdater = null;
            BatchOperateOnSelectedItems("请勾选需要删除的高级样式", "确定要执行删除操作吗？提醒：删除操作将会删除所选范围内所有新增物料，并对历史物料进行删除标记，在下次上传时将在服务器端也把物料删除。",
            (repository, item) =>
            {
                if (item.LocalStatus.HasValue && item.LocalStatus == LocalOperateState.New)
                {
                    repository.Delete(item.ID);
                    ProcessExists(repository, item, isAddError: false);
                    return MaterialOperateType.Delete;
                }
                else if (item.LocalStatus != LocalOperateState.Delete)
                {
                    item.LocalStatus = LocalOperateState.Delete;
                    item.Errors = null;
                    item.IsError = false;
                    item.LocalUpdateTime = DateTime.Now;
                    if (batchUpdater == null)
                        batchUpdater = repository.GetBulkUpdate(new string[] { "LocalStatus", "IsError", "Errors", "LocalUpdateTime" });
                    batchUpdater.Update(item.ToEntity());
                    ProcessExists(repository, item, isAddError: false);
                    return MaterialOperateType.Modify;
                }
                return null;
            });
        }

        /// <summary>
        /// When the repository's UpdateExist returns a row, the in-memory row with the same ID gets
        /// its IsError, Errors and LocalUpdateTime, so the grid matches without a reload.
        /// </summary>
        private void ProcessExists(IAdZenmeNiaRepository repository, ZenmeNiaModel model, bool isAddError = false)
        {
            var temp = repository.UpdateExist(model, isAddError: isAddError);
            if (temp != null)
            {
                var obj = ZenmeNiaItems?.FirstOrDefault(p => p.ID == temp.ID);
                if (obj != null)
                {
                    obj.IsError = temp.IsError;
                    obj.Errors = temp.Errors;
                    obj.LocalUpdateTime = temp.LocalUpdateTime;
                }
            }
        }

        /// <summary>
        /// Shared runner for the selection commands. A null or empty message skips the matching
        /// dialog: with no tip, an empty selection returns silently, and with no confirmation, the
        /// batch runs straight away. The operation returns the change kind for a row, or null when
        /// the row was left unchanged.
        /// </summary>
        protected virtual void BatchOperateOnSelectedItems(string noneSelectionTipMsg, string confirmTipMsg, Func<IAdZenmeNiaRepository, ZenmeNiaModel, MaterialOperateType?> operate)
        {
            if (SelectedZenmeniaItems == null || SelectedZenmeniaItems.Count() == 0)
            {
                if (!string.IsNullOrEmpty(noneSelectionTipMsg))
                {
                    DialogMessageBox.Show(noneSelectionTipMsg, "提示信息");
                }

                return;
            }

            if (string.IsNullOrEmpty(confirmTipMsg) || DialogMessageBox.Show(confirmTipMsg, "提示信息", MessageBoxButton.YesNo, 414) == MessageBoxResult.OK)
            {
                // One progress step per selected row; the batch runs in the progress bar's worker
                // while ShowDialog blocks the caller.
                var progressBar = new CommonProgressBar(SelectedZenmeniaItems.Count(), true, "正在处理中...");
                progressBar.BeginProcess(() =>
                {
                    using (var worker = DBContext.CreateUnitOfWork())
                    using (var repository = worker.GetRepository<IAdZenmeNiaRepository>())
                    {
                        var updateModels = new List<MaterialUpdateModel>();
                        // The selection is copied up front, so a selection change during the batch
                        // cannot alter the loop. The cast means every selected object must be a
                        // ZenmeNiaModel of TItemModel.
                        foreach (ZenmeNiaModel<TItemModel> item in SelectedZenmeniaItems.ToList())
                        {
                            // A null result sends no change message for that row, but still
                            // advances the progress bar.
                            var operateResult = operate(repository, item);
                            if (operateResult != null)
                            {
                                // Parent IDs travel with each message, so subscribers can see the
                                // group and plan of the changed row.
                                updateModels.Add(new MaterialUpdateModel
                                {
                                    MaterialType = MaterialNotifyType.ZenmeNia,
                                    MaterialID = item.ID,
                                    DirectParentID = item.AdGroupLocalID,
                                    UpperParentID = item.AdPlanLocalID,
                                    MaterialOperate = operateResult.Value
                                });
                            }

                            progressBar.Value++;
                        }

                        // Committed before publishing; because the event uses the publisher
                        // thread, OnMaterialSourceShowChange then runs on this worker thread.
                        worker.Commit();

                        if (updateModels.Count > 0)
                            _ea.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(MaterialNotifyType.ZenmeNia, updateModels));
                    }
                }, true);
                progressBar.ShowDialog();
            }
        }


        /// <summary>
        /// Called by the repository once per loading step; the zero check avoids dividing by a
        /// total that was never set.
        /// </summary>
        private void NotifyBusyIndicateMsg(long loadCount)
        {
            loadMaterialCount++;
            BusyIndicateMsg = $"正在加载数据{loadMaterialCount}";
            if (materialTotalCount != 0)
                IndicateProgressValue = (double)loadMaterialCount / materialTotalCount;
        }

        /// <summary>
        /// Stores the scope even when the view is inactive, so OnNavigatedTo can use it later, but
        /// a load only starts while active.
        /// </summary>
        public virtual void UpdateAdZenmeniaSource(long? planId = null, long? groupId = null)
        {
            _planId = planId;
            _groupId = groupId;
            // Any load still running is cancelled before a new one starts. The old task still
            // checks its own token before replacing ZenmeNiaItems.
            if (innerOperateTask != null)
            {
                if (innerOperateTask.Status == TaskStatus.Running || innerOperateTask.Status == TaskStatus.WaitingToRun)
                {
                    innerCancellationTokenSource.Cancel();
                }
            }

            if (IsActive)
            {
                innerCancellationTokenSource = new CancellationTokenSource();
                // The token source is replaced before the task starts, and the task receives that
                // token as its state argument.
                innerOperateTask = Task.Factory.StartNew(token =>
                {
                    var userId = Global.CurrentUser?.UserId;
                    // On failure, the list is cleared on the dispatcher, the error is logged and
                    // the busy flag is dropped.
                    AspectF.Define.ErrorHandle(error =>
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            ZenmeNiaItems?.Clear();
                        });
                        CommonHelper.Logger.LogException(error);
                        IsBusy = false;
                    })
                    .Do(() =>
                    {
                        // The visible list is emptied before loading, so the grid shows no stale
                        // rows while the new ones are fetched.
                        Application.Current.Dispatcher.Invoke(() => { ZenmeNiaItems?.Clear(); });
                        IsBusy = true;
                        BusyIndicateMsg = "正在加载数据...";
                        var cancelToken = (CancellationToken)token;
                        ObservableCollectionEx<ZenmeNiaModel<TItemModel>> zenmeniaItems = null;
                        // With no logged-in user, nothing is queried and the list is set to null.
                        if (userId != null)
                        {
                            using (var repository = DBContext.GetRepository<IAdZenmeNiaRepository>())
                            {
                                // A missing plan or group ID is passed as 0 in the query model.
                                var model = new AdModel()
                                {
                                    AdUserID = userId.Value,
                                    AdPlanLocalID = planId.HasValue ? planId.Value : 0,
                                    AdGroupLocalID = groupId.HasValue ? groupId.Value : 0,
                                    ZenmeNiaType = CurrentZenmeNiaType,
                                    ZenmeNiaDevice = CurrentDevice
                                };
                                // The count is fetched first so progress has a denominator; the
                                // row loader gets the same count, the token and the progress
                                // callback.
                                materialTotalCount = repository.FindCount(model);
                                loadMaterialCount = 0;
                                // Each fetched row has its JSON parsed while the collection is
                                // built, and the token can stop the build early.
                                zenmeniaItems = repository.FindItems<ZenmeNiaModel<TItemModel>>(materialTotalCount, model, cancelToken,
                                    NotifyBusyIndicateMsg).ToObservableCollectionEx(cancelToken, ParseJson);
                            }
                        }
                        // A cancelled load neither replaces the list nor records its identity, so
                        // the next navigation can still see that a reload is needed.
                        if (!cancelToken.IsCancellationRequested)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                ZenmeNiaItems = zenmeniaItems;
                            });
                            //设置标记，切换选中时是否需要重新加载数据
                            materialLoadIdentify.RecordMaterialLoadIdentify(userId, planId, groupId);
                        }
                        // Only the newest load clears IsBusy. For example, if load A is superseded
                        // by load B, A ends while the field already holds B's token, so the
                        // indicator stays on until B finishes.
                        if (cancelToken == innerCancellationTokenSource.Token)
                        {
                            IsBusy = false;
                        }
                    });
                }, innerCancellationTokenSource.Token);
            }
        }
        /// <summary>
        /// Hook that turns a row's Data into its List; it is used for loading, for inserted rows
        /// and for patched rows.
        /// </summary>
        protected virtual void ParseJson(ZenmeNiaModel<TItemModel> model)
        {
            ZenmeNiaModel<TItemModel>.ParseJson(model);
        }

        /// <summary>
        /// Applies one batch text rule to a single string. Null inputs become empty strings, which
        /// also writes empty strings back into the dialog model. A full-field replace swaps the
        /// whole value only on an exact (or case-folded) match; a partial replace replaces every
        /// occurrence. For example, with origin "Spring Sale", target "sale", modify "Deal" and
        /// case ignored, the result is "Spring Deal". An unknown edit type returns origin
        /// unchanged.
        /// </summary>
        protected string TextEdit<TZenmeNiaBatchEditTargetType>(string origin, ZenmeNiaBatchTextEditViewModel<TZenmeNiaBatchEditTargetType> batchTextEditModel) where TZenmeNiaBatchEditTargetType : IConvertible
        {
            if (origin == null)
            {
                origin = string.Empty;
            }
            if (batchTextEditModel.ModifyContent == null)
            {
                batchTextEditModel.ModifyContent = string.Empty;
            }
            if (batchTextEditModel.TargetContent == null)
            {
                batchTextEditModel.TargetContent = string.Empty;
            }
            var resultStr = origin;
            switch (batchTextEditModel.SelectEditType)
            {
                case IdeaEditType.Replace:
                    if (batchTextEditModel.IsFullFieldMatch)
                    {
                        if (!batchTextEditModel.IsCaseSensitive)
                        {
                            if (origin.ToLower() == batchTextEditModel.TargetContent.ToLower())
                            {
                                resultStr = batchTextEditModel.ModifyContent;
                            }
                        }
                        else
                        {
                            if (origin == batchTextEditModel.TargetContent)
                            {
                                return batchTextEditModel.ModifyContent;
                            }
                        }
                    }
                    else
                    {
                        if (!batchTextEditModel.IsCaseSensitive)
                        {
                            resultStr = CommonHelper.Replace(origin, batchTextEditModel.TargetContent, batchTextEditModel.ModifyContent, StringComparison.OrdinalIgnoreCase);
                        }
                        else
                        {
                            // With an empty TargetContent, this calls String.Replace with an empty
                            // old value, which throws ArgumentException.
                            resultStr = origin.Replace(batchTextEditModel.TargetContent, batchTextEditModel.ModifyContent);
                        }
                    }
                    break;
                case IdeaEditType.Append:
                    // Start inserts the text at index 0; any other append type adds it at the end.
                    if (batchTextEditModel.AppendType == BatchEditAppendType.Start)
                    {
                        resultStr = origin.Insert(0, batchTextEditModel.ModifyContent);
                    }
                    else
                    {
                        resultStr = origin.Insert(origin.Length, batchTextEditModel.ModifyContent);
                    }
                    break;
                case IdeaEditType.AllReplace:
                    resultStr = batchTextEditModel.ModifyContent;
                    break;
            }
            return resultStr;
        }
        #endregion

        #region 导航处理
        /// <summary>
        /// Takes plan, group and device from the navigation parameters. The device is adopted only
        /// when it is listed and differs from the current one, so OnDeviceChange is not triggered
        /// needlessly. A reload starts only when the load identity says the scope changed and no
        /// load is running; filters are cleared on every visit.
        /// </summary>
        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
            IsActive = true;
            _planId = (long?)navigationContext.Parameters["PlanLocalId"];
            _groupId = (long?)navigationContext.Parameters["GroupLocalId"];
            var device = (ZenmeNiaDeviceType?)navigationContext.Parameters["Device"];
            if (device.HasValue && DeviceItems.Contains(device.Value) && CurrentDevice != device)
            {
                CurrentDevice = device;
            }
            if (materialLoadIdentify.IsNeedReLoadMatrial(Global.CurrentUser?.UserId, _planId, _groupId) && IsBusy == false)
            {
                UpdateAdZenmeniaSource(_planId, _groupId);
            }
            ClearAllFilters();
        }

        /// <summary>
        /// Always true, so navigation reuses this instance rather than creating a new one.
        /// </summary>
        public virtual bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Marks the view inactive, so later UpdateAdZenmeniaSource calls only record their scope.
        /// </summary>
        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
            IsActive = false;
        }
        #endregion

        /// <summary>
        /// Runs every validation rule of the edit model; OnConfirm writes nothing when any of them
        /// fails.
        /// </summary>
        protected virtual bool Validate()
        {
            EditModel.ValidateAll();
            return !EditModel.HasError;
        }
        /// <summary>
        /// The dialog receives an anonymous object carrying the style type and device.
        /// </summary>
        protected virtual void OnBatchEdit()
        {
            ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.ZenmeNiaBatchEdit, new { ZenmeNiaType = CurrentZenmeNiaType, CurrentDevice = CurrentDevice });
        }

        /// <summary>
        /// Derived views override this to call DoBatchTextEditCore with their own category
        /// settings.
        /// </summary>
        protected virtual void OnBatchTextEdit()
        {

        }

        /// <summary>
        /// Builds edit categories from the caption, suffix character and count, preselects the
        /// first one, and shows the dialog. The chosen rule is then applied to every selected row.
        /// By default the category ID picks the List entry (index i); with
        /// selectCategoryIndexApplyOnChild it picks the child index j within every entry instead.
        /// For example, category 1 with the flag false edits only List[1] and all of its children,
        /// while with the flag true it edits child 1 of every entry. ID -1 edits everything.
        /// </summary>
        protected void DoBatchTextEditCore<TZenmeNiaBatchEditTargetType>(string categoryCaption, char beginSuffix, int count, bool selectCategoryIndexApplyOnChild = false) where TZenmeNiaBatchEditTargetType : IConvertible
        {
            _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.BatchTextZenmeNia));
            //检测勾选
            if (SelectedZenmeniaItems == null || SelectedZenmeniaItems.Count() == 0)
            {
                DialogMessageBox.Show("请勾选需要修改的高级创意", "提示信息");
                return;
            }

            var batchTextEditModel = new ZenmeNiaBatchTextEditViewModel<TZenmeNiaBatchEditTargetType>
            {
                EditCategorys = ZenmeNiaBatchEditTargetCategory.Build(categoryCaption, beginSuffix, count).ToItems(),
            };
            // A null category list leaves no category selected, which later means that all entries
            // are edited.
            batchTextEditModel.SelectEditCategory = batchTextEditModel.EditCategorys?.FirstOrDefault();
            batchTextEditModel.EditTargetType = batchTextEditModel.EditTargetTypeSource.First();
            ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.ZenmeNiaBatchTextEdit, batchTextEditModel);

            if (batchTextEditModel.ExitMode == DialogExitMode.Cancel)
                return;
            {
                // Only enum values carrying ApplyTargetFieldAttribute take part. The selected
                // target is a flag set, and each value is tested by bitwise AND, so
                // TZenmeNiaBatchEditTargetType must be an int-backed flags enum.
                List<TZenmeNiaBatchEditTargetType> associateTargetFieldEnumLst =
               Enum.GetValues(typeof(TZenmeNiaBatchEditTargetType)).Cast<TZenmeNiaBatchEditTargetType>().Where(
                   b => (b as Enum).GetCustomAttribute<ApplyTargetFieldAttribute>() != null).ToList();
                Dictionary<TZenmeNiaBatchEditTargetType, ApplyTargetFieldAttribute> applyTargetFieldAttributeMap =
                    associateTargetFieldEnumLst.ToDictionary(b => b,
                    b => (b as Enum).GetCustomAttribute<ApplyTargetFieldAttribute>());

                var watch = Stopwatch.StartNew();
                watch.Restart();
                IBulkUpdate<AdZenmeNia> batchUpdater = null;
                BatchOperateOnSelectedItems(null, null, (repository, zenmeniaItem) =>
                {
                    var item = zenmeniaItem as ZenmeNiaModel<TItemModel>;
                    foreach (TZenmeNiaBatchEditTargetType zenmeNiaBatchEditTargetType in associateTargetFieldEnumLst)
                    {
                        // Bitwise flag test, e.g. a selected target of 5 (1|4) matches value 4
                        // because 5 & 4 == 4, but not value 2, because 5 & 2 == 0.
                        if (((int)(object)batchTextEditModel.EditTargetType & (int)(object)zenmeNiaBatchEditTargetType) == (int)(object)zenmeNiaBatchEditTargetType)
                        {
                            // A non-empty scope names a list property on TItemModel whose elements
                            // hold the target field; an empty scope means the field sits directly
                            // on TItemModel.
                            var scopeName = applyTargetFieldAttributeMap[zenmeNiaBatchEditTargetType].TargertScope;
                            var fieldName = applyTargetFieldAttributeMap[zenmeNiaBatchEditTargetType].TargetField;
                            if (!string.IsNullOrEmpty(scopeName))
                            {
                                //有范围
                                var scopeProperty = typeof(TItemModel).GetProperty(scopeName);
                                var fieldProperty = applyTargetFieldAttributeMap[zenmeNiaBatchEditTargetType].TargertScopeItemType.GetProperty(fieldName);
                                // Each scope value must implement IList, since it is cast and then
                                // indexed; results are trimmed by TrimSpace before being stored.
                                for (int i = 0; i < item.List.Count; i++)
                                {
                                    var scopeList = scopeProperty.GetValue(item.List.ElementAt(i)) as System.Collections.IList;
                                    if (batchTextEditModel.SelectEditCategory == null
                                    || batchTextEditModel.SelectEditCategory.ID == -1 || selectCategoryIndexApplyOnChild || batchTextEditModel.SelectEditCategory.ID == i)
                                    {
                                        for (int j = 0; j < scopeList.Count; j++)
                                        {
                                            if (!selectCategoryIndexApplyOnChild
                                                || batchTextEditModel.SelectEditCategory.ID == -1
                                                || j == batchTextEditModel.SelectEditCategory.ID)
                                                fieldProperty.SetValue(scopeList[j], this.TextEdit<TZenmeNiaBatchEditTargetType>(fieldProperty.GetValue(scopeList[j]) as string, batchTextEditModel).TrimSpace(), null);
                                        }
                                    }
                                }

                            }
                            else
                            {
                                // The field is looked up on TItemModel and must be a string-typed
                                // property, because its value is read with an as-string cast and
                                // written back as a string.
                                var fieldProperty = typeof(TItemModel).GetProperty(fieldName);
                                for (int i = 0; i < item.List.Count; i++)
                                {
                                    //无范围
                                    if (batchTextEditModel.SelectEditCategory == null
                                    || batchTextEditModel.SelectEditCategory.ID == -1 || batchTextEditModel.SelectEditCategory.ID == i)
                                        fieldProperty.SetValue(item.List.ElementAt(i), this.TextEdit<TZenmeNiaBatchEditTargetType>(fieldProperty.GetValue(item.List.ElementAt(i)) as string, batchTextEditModel).TrimSpace(), null);
                                }
                            }
                        }
                    }

                    // Rows marked for deletion keep their previous error state; all other rows are
                    // revalidated against the edited content.
                    if (item.LocalStatus != LocalOperateState.Delete)
                    {
                        var validateResult = ZenmeNiaValidator.Validate(item, onlyComposed: false, isExist: true);
                        item.IsError = !validateResult.Item1;
                        item.Errors = validateResult.Item2?.Join("\r\n");
                    }

                    // Serialized back into Data before the entity is built, so the bulk update
                    // writes the edited List.
                    item.ToJson();
                    item.UpdateLocalStatus();
                    item.LocalUpdateTime = DateTime.Now;

                    //更新数据库
                    {

                        if (batchUpdater == null)
                            batchUpdater = repository.GetBulkUpdate(new string[] { "Data", "LocalStatus", "IsError", "Errors", "LocalUpdateTime" });
                        batchUpdater.Update(item.ToEntity());
                    }

                    return MaterialOperateType.Modify;
                });
                // Reached only after the progress dialog closes, because ShowDialog blocks; the
                // elapsed time then goes to the console and the log.
                batchUpdater?.Dispose();
                watch.Stop();
                Console.WriteLine("凤舞批量文本编辑耗时：" + watch.Elapsed.ToString());
                CommonHelper.WriteLog("凤舞批量文本编辑耗时：{0}", watch.Elapsed);
                UpdateEditMode();
            }
        }

        /// <summary>
        /// Validates the edit model first, then gives every selected row the edit model's List
        /// instance, clears its errors, serializes it and writes it in bulk. The edit model is
        /// rebuilt afterwards.
        /// </summary>
        protected virtual void OnConfirm()
        {
            if (!Validate())
            {
                return;
            }

            IBulkUpdate<AdZenmeNia> batchUpdater = null;
            BatchOperateOnSelectedItems("请勾选需要编辑的高级样式", null, (repository, zenmeniaItem) =>
            {
                var item = zenmeniaItem as ZenmeNiaModel<TItemModel>;
                item.List = EditModel.List;
                item.Errors = string.Empty;
                item.IsError = false;
                item.ToJson();
                item.UpdateLocalStatus();
                item.LocalUpdateTime = DateTime.Now;

                //更新数据库
                {
                    if (batchUpdater == null)
                        batchUpdater = repository.GetBulkUpdate(new string[] { "Data", "Status", "LocalStatus", "IsError", "Errors", "LocalUpdateTime" });
                    batchUpdater.Update(item.ToEntity());
                }

                return MaterialOperateType.Modify;
            });
            UpdateEditMode();
        }

        /// <summary>
        /// Replaces each entry with a blank item tagged with the current device; the number of
        /// entries is unchanged, and an empty list is left alone.
        /// </summary>
        protected virtual void OnReset()
        {
            if (EditModel.List == null || EditModel.List.Count == 0)
            {
                return;
            }

            for (int i = 0; i < EditModel.List.Count; i++)
            {
                EditModel.List[i] = CurrentDevice.HasValue ? new TItemModel { Device = CurrentDevice.Value } : new TItemModel();
            }
        }

        /// <summary>
        /// Only rows with a local change go to the upload dialog, e.g. 5 selected rows of which 2
        /// are Default give 3 IDs; the dialog opens even when none qualify.
        /// </summary>
        protected virtual void OnUpload()
        {
            _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.UploadZenmeNia));
            if (SelectedZenmeniaItems == null || SelectedZenmeniaItems.Count() == 0)
            {
                DialogMessageBox.Show("请勾选需要上传的高级样式", "提示信息");
                return;
            }

            var uploadIds = new List<long>();
            foreach (ZenmeNiaModel<TItemModel> item in SelectedZenmeniaItems)
            {
                if (item.LocalStatus != null && item.LocalStatus.Value != LocalOperateState.Default)
                {
                    uploadIds.Add(item.ID);
                }
            }
            var model = new UploadViewModel(_ea, OptLayer.ZenmeNia, adZenmeniaIds: uploadIds);
            ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.MaterialUpload, model);
        }

        /// <summary>
        /// Opens the import dialog without passing it any selection.
        /// </summary>
        private void OnImport()
        {
            _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.ImportZenmeNia));
            ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.ZenmeNiaImport);
        }

        /// <summary>
        /// The file name is built from the user name, the style type, the device description and a
        /// random code. Rows are written in selection order after a type-specific header, using the
        /// system default encoding. Any failure is logged and reported in a dialog, and a partially
        /// written file is left in place.
        /// </summary>
        private void OnExport()
        {
            if (SelectedZenmeniaItems == null || SelectedZenmeniaItems.Count() == 0)
            {
                DialogMessageBox.Show("请勾选需要导出的高级样式", "提示信息");
                return;
            }

            var fileTypeStr = CurrentZenmeNiaType.GetDescription();
            var deviceStr = CurrentDevice.GetDescription();
            var saveFileDlg = CommonHelper.SaveFileDialog(Global.CurrentUser.UserName + "_" + fileTypeStr + "_" + deviceStr + "_" + CommonHelper.GetRamCode(), null, "csv文件(*.csv)| *.csv");

            if (saveFileDlg.ShowDialog() == Forms.DialogResult.OK)
            {
                var filePath = saveFileDlg.FileName;

                var progressBar = new CommonProgressBar(SelectedZenmeniaItems.Count(), true, "正在导出物料中...");
                progressBar.BeginProcess(() =>
                {
                    try
                    {
                        using (var resultFile = new StreamWriter(filePath, false, Encoding.Default))
                        {
                            resultFile.WriteLine(ZenmeNiaImportModel.ExportHeader(CurrentZenmeNiaType));
                            // Enumerates the live selection from the worker thread, writing one
                            // record and one progress step per row.
                            foreach (ZenmeNiaModel<TItemModel> item in SelectedZenmeniaItems)
                            {
                                var record = ZenmeNiaImportModel.Export(item);
                                resultFile.WriteLine(record);
                                progressBar.Value++;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonHelper.Logger.LogException(ex);
                        DialogMessageBox.Show("导出错误：" + ex.Message, "提示信息");
                    }
                }, true);
                progressBar.ShowDialog();
            }
        }
    }
}

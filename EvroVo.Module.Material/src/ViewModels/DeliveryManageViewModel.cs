/*
 * Drives the delivery management page. It keeps the navigation path of plan and group nodes and
 * prepends the current user to it. Each path change is passed to the plan, group, idea, ZenmeNia
 * and keyword child view models. It loads the account tree on a worker thread through
 * MaterialTreeDataAdapter, and a token cancels any load that a newer one replaces. Report span and
 * device choices become a MaterialReportShowEvent. Aggregator events for user changes, downloads,
 * material edits and tree navigation trigger reloads, patches to tree counts or changes to the
 * selection. The constructor has to build commands, lists and child view models before it runs the
 * first user-change reset, because that reset reads them.
 */
using Unity;
using EvroVo.Common.Commands;
using EvroVo.Common.Interfaces;
using EvroVo.Common.Utils;
using EvroVo.Controls;
using EvroVo.Controls.Interfaces;
using EvroVo.Domain;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.DataSourceProvider;
using EvroVo.Module.Material.FastFilters;
using EvroVo.Module.Material.ViewModels.DeliveryManage;
using NewLife;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvroVo.Module.Material.ViewModels
{
    #region DeliveryManageViewModel

    public class DeliveryManageViewModel : BindableBase
    {
        #region Fields

        private readonly IEventAggregator _ea;
        private readonly IMenuManager _menuManager;

        /// <summary>
        /// Option list for the report span. ID -1 means no report. The constructor fills in the
        /// fixed entries, and OnSelectCustomDateSpan adds a Specified entry later once a custom
        /// range has been picked.
        /// </summary>
        private ObservableCollection<CommonItem> reportSpanType; // 数据报告时间跨度
        private ObservableCollection<CommonItem> reportDeviceTypes; // 数据报告的设备类型
        private bool dataReportEnable; // 数据报告是否可用
        /// <summary>
        /// Held as an int and cast to ReportDeviceType only when the report event is published.
        /// </summary>
        private int selectReportDeviceType;
        private CommonItem selectedReportSpan; // 选择的数据报告范围
        private DateTime reportStartDate; // 自定义范围的开始时间
        private DateTime reportEndDate; // 自定义范围的结束时间
        private bool isShowMaterialDataReport; // 是否显示推广管理数据报告
        private bool isShowMaterialCount;
        private bool isShowCustomDatePanel; // 是否显示自定义时间范围选择面板
        /// <summary>
        /// Stays null until the user confirms a range in the custom panel. OnSelectReportChanged
        /// sets it back to null whenever Custom is chosen again.
        /// </summary>
        private Tuple<DateTime, DateTime> selectedCustomDateSpan; // 选择的自定义时间范围
        private object currentActiveMaterialView; // 当前活动的物料视图
        private int selectedMaterialViewType; // 当前选择的物料视图类型  0 ： 高级样式 1：搜索概览 

        private AdGroupManageViewModel _AdGroupManageViewModel;
        private KeywordsManageViewModel _KeywordsManageViewModel;
        private IAsyncCommand searchCmd; // 搜索命令

        private string searchText; // 搜索文本
        /// <summary>
        /// Starts out non-null so the first search has something to cancel. SearchPromotionInfo
        /// replaces it on every run, and only the newest token can clear the loading flag.
        /// </summary>
        private CancellationTokenSource _loadAccountTreeTaskCancelToken = new CancellationTokenSource();
        private bool isLoadingExhibitionTree; // 是否正在加载投放管理树

        private ObservableCollection<Node> fastFiltersSource;
        private IEnumerable navigationSelection;
        /// <summary>
        /// Holds the navigation path with the current user's node at index 0. A count of 2
        /// therefore means a plan is selected, and 3 means a plan plus a group.
        /// </summary>
        private IList accountNavigationSelection;
        private DelegateCommand<object> navigationSelectChangeCmd;

        /// <summary>
        /// Default order for the account tree. Changing it reloads the tree through the
        /// SelectedOrderType setter.
        /// </summary>
        private PlanTreeOrderType selectedOrderType = PlanTreeOrderType.OrderByTime;

        #endregion Fields

        #region Commands

        /// <summary>
        /// 投放管理树搜索命令
        /// </summary>
        public IAsyncCommand SearchCmd
        {
            get { return searchCmd; }
            set { searchCmd = value; }
        }

        /// <summary>
        /// 导航按钮
        /// </summary>
        public DelegateCommand<object> NavigationSelectChangeCmd
        {
            get { return navigationSelectChangeCmd; }
            set { navigationSelectChangeCmd = value; }
        }

        /// <summary>
        /// 日数据导出
        /// </summary>
        public DelegateCommand ExportDataReportByDayCmd
        {
            get; set;
        }

        /// <summary>
        /// 汇总数据导出
        /// </summary>
        public DelegateCommand ExportDataReportBySummaryCmd
        {
            get; set;
        }

        /// <summary>
        /// 数据报告选择变化
        /// </summary>
        public DelegateCommand ReportSpanSelectionChangeCmd
        {
            get; set;
        }

        /// <summary>
        /// 页面加载时执行
        /// </summary>
        public DelegateCommand OnLoadedCmd
        {
            get; set;
        }

        /// <summary>
        /// 上传命令
        /// </summary>
        public DelegateCommand UploadCmd { get; private set; }

        /// <summary>
        /// 导入命令
        /// </summary>
        public ICommand ImportCmd { get; private set; }

        /// <summary>
        /// 导出命令
        /// </summary>
        public DelegateCommand ExportCmd { get; private set; }

        /// <summary>
        /// 配置同组重复关键词
        /// </summary>
        public DelegateCommand ConfigRepeatKeywordCmd
        {
            get; set;
        }

        #endregion Commands

        #region Properties
        /// <summary>
        /// The setter starts a tree reload and does not wait for it. SearchPromotionInfo is called
        /// even when SetProperty reports no change.
        /// </summary>
        public PlanTreeOrderType SelectedOrderType
        {
            get { return selectedOrderType; }
            set
            {
                // SetProperty has to run before the reload starts, because the worker reads
                // SelectedOrderType to choose the sort order.
                SetProperty(ref selectedOrderType, value);
                SearchPromotionInfo();
            }
        }

        /// <summary>
        /// 数据报告时间范围条目
        /// </summary>
        public ObservableCollection<CommonItem> ReportSpanType
        {
            get { return reportSpanType; }
            set { SetProperty(ref reportSpanType, value); }
        }

        /// <summary>
        /// Device options. Their IDs are the ReportDeviceType values that SelectReportDeviceType
        /// receives.
        /// </summary>
        public ObservableCollection<CommonItem> ReportDeviceTypes
        {
            get { return reportDeviceTypes; }
            set { SetProperty(ref reportDeviceTypes, value); }
        }

        public bool DataReportEnable
        {
            get { return dataReportEnable; }
            set { SetProperty(ref dataReportEnable, value); }
        }

        /// <summary>
        /// A device change republishes the report for the current span through
        /// OnReportSpanSelection. SelectedReportSpan therefore has to be set already, which the
        /// constructor ensures by running the user reset.
        /// </summary>
        public int SelectReportDeviceType
        {
            get { return selectReportDeviceType; }
            set
            {
                SetProperty(ref selectReportDeviceType, value);

                OnReportSpanSelection();
            }
        }

        /// <summary>
        /// 选择的数据报告范围
        /// </summary>
        public CommonItem SelectedReportSpan
        {
            get { return selectedReportSpan; }
            set
            {
                // Runs before the field is updated. ReportStartDate and ReportEndDate therefore
                // already hold the new range when listeners of SelectedReportSpan see the change.
                // It also runs when the same item is assigned again, which is how the Specified
                // dates get refreshed.
                OnSelectReportChanged(value);

                SetProperty(ref selectedReportSpan, value);
            }
        }

        /// <summary>
        /// 自定义时间范围的开始时间
        /// </summary>
        public DateTime ReportStartDate
        {
            get { return reportStartDate; }
            set { SetProperty(ref reportStartDate, value); }
        }

        /// <summary>
        /// 自定义时间范围的结束时间
        /// </summary>
        public DateTime ReportEndDate
        {
            get { return reportEndDate; }
            set { SetProperty(ref reportEndDate, value); }
        }

        /// <summary>
        /// 是否显示推广管理数据报告
        /// </summary>
        public bool IsShowMaterialDataReport
        {
            get { return isShowMaterialDataReport; }
            set { SetProperty(ref isShowMaterialDataReport, value); }
        }

        /// <summary>
        /// False only while the search overview tab is active. See
        /// OnActiveMaterialViewActiveChanged.
        /// </summary>
        public bool IsShowMaterialCount
        {
            get { return isShowMaterialCount; }
            set { SetProperty(ref isShowMaterialCount, value); }
        }

        /// <summary>
        /// 控制时间范围选择自定义Panel显示
        /// </summary>
        public bool IsShowCustomDatePanel
        {
            get { return isShowCustomDatePanel; }
            set
            {
                SetProperty(ref isShowCustomDatePanel, value);
                // If the panel closes without a range being picked, OnCustomDateSpanSelectClose
                // moves the span back to no report.
                if (!value)
                {
                    OnCustomDateSpanSelectClose();
                }
            }
        }

        /// <summary>
        /// 选择的自定义时间范围
        /// </summary>
        public Tuple<DateTime, DateTime> SelectedCustomDateSpan
        {
            get { return selectedCustomDateSpan; }
            set
            {
                SetProperty(ref selectedCustomDateSpan, value);
                // Called on every assignment, including null. Selecting Custom assigns null, so
                // OnSelectCustomDateSpan has to tell an open panel apart from a closed one.
                OnSelectCustomDateSpan();
            }
        }

        /// <summary>
        /// 当前活动的推广管理视图
        /// </summary>
        public object CurrentActiveMaterialView
        {
            get { return currentActiveMaterialView; }
            set
            {
                // Receives the old value while the field still holds it. This lets the outgoing
                // tab be told it is being left before the field changes.
                OnActiveMaterialViewActiveChanged(currentActiveMaterialView, value);
                SetProperty(ref currentActiveMaterialView, value);
            }
        }

        /// <summary>
        /// 当前选择的物料视图类型  0 ： 高级样式 1：搜索概览 
        /// </summary>
        public int SelectedMaterialViewType
        {
            get { return selectedMaterialViewType; }
            set { SetProperty(ref selectedMaterialViewType, value); }
        }

        /// <summary>
        /// 搜索概览视图模型
        /// </summary>
        public SearchOverviewViewModel SearchOverviewViewModel
        {
            get; set;
        }

        /// <summary>
        /// 推广计划管理视图模型
        /// </summary>
        public PlansManageViewModel PlansManageViewModel
        {
            get; set;
        }

        /// <summary>
        /// 创意管理视图模型
        /// </summary>
        public IdeasManageViewModel AdIdeaManageViewModel
        {
            get; set;
        }

        /// <summary>
        /// 蜂巢管理视图模型
        /// </summary>
        public ZenmeNiaManageViewModel AdZenmeNiaManageViewModel
        {
            get; set;
        }

        /// <summary>
        /// 推广组管理视图模型
        /// </summary>
        public AdGroupManageViewModel AdGroupManageViewModel
        {
            get
            {
                // Created lazily on first access. The AccountNavigationSelection setter and
                // OnCurrentUserChanged both reach this getter, so the instance always exists
                // before it is used.
                return _AdGroupManageViewModel ?? (_AdGroupManageViewModel = new AdGroupManageViewModel(_ea));
            }

            set
            {
                _AdGroupManageViewModel = value;
            }
        }

        /// <summary>
        /// 关键词管理视图模型
        /// </summary>
        public KeywordsManageViewModel KeywordsManageViewModel
        {
            get
            {
                // Lazily created in the same way as AdGroupManageViewModel. Both are built with
                // the event aggregator only.
                return _KeywordsManageViewModel ?? (_KeywordsManageViewModel = new KeywordsManageViewModel(_ea));
            }

            set
            {
                _KeywordsManageViewModel = value;
            }
        }

        /// <summary>
        /// 账户树 TreeView 数据源
        /// </summary>
        public MaterialTreeDataAdapter ExhibitionTreeNavSourceAdapter { get; set; } = new MaterialTreeDataAdapter();

        /// <summary>
        /// 搜索的text
        /// </summary>
        public string SearchText
        {
            get { return searchText; }
            set { SetProperty(ref searchText, value); }
        }

        /// <summary>
        /// 是否正在加载
        /// </summary>
        public bool IsLoadingExhibitionTree
        {
            get { return isLoadingExhibitionTree; }
            set { SetProperty(ref isLoadingExhibitionTree, value); }
        }

        /// <summary>
        /// 快速筛选TreeSource
        /// </summary>
        public ObservableCollection<Node> FastFiltersSource
        {
            get
            {
                return fastFiltersSource;
            }

            set
            {
                // Plain assignment plus RaisePropertyChanged. Unlike SetProperty, this raises the
                // notification even when the same collection is assigned again.
                fastFiltersSource = value;
                RaisePropertyChanged(nameof(FastFiltersSource));
            }
        }

        /// <summary>
        /// 导航 (可选择 账户-计划-组)
        /// </summary>
        public IEnumerable NavigationSelection
        {
            get { return navigationSelection; }
            set
            {
                // The raw path, without the user node, is stored here. The same value is then
                // passed to AccountNavigationSelection, which prepends the user and fans the path
                // out to the child view models.
                navigationSelection = value;
                AccountNavigationSelection = value;
                RaisePropertyChanged(nameof(NavigationSelection));
            }
        }

        public IEnumerable AccountNavigationSelection
        {
            get
            {
                return accountNavigationSelection;
            }

            set
            {
                //账户切换手动GC
                GC.Collect();

                // With no current user there is nothing to scope the child views to. Every child
                // is cleared and the account path stays null.
                if (Global.CurrentUser == null)
                {
                    accountNavigationSelection = null;
                    RaisePropertyChanged(nameof(AccountNavigationSelection));
                    // 清理物料视图的数据显示
                    PlansManageViewModel.UpdateAdPlanSource(null);
                    AdIdeaManageViewModel.UpdateAdIdeasSource(null);
                    AdZenmeNiaManageViewModel.UpdateDataSource(null);
                    AdGroupManageViewModel.NotifyCurrentUserChanged(new AdModel());
                    KeywordsManageViewModel.NotifyCurrentUserChanged(new AdModel());

                    return;
                }

                // Example: a NavigationSelection of [plan P, group G] becomes [user, P, G]. The
                // count is 3, so ideas and ZenmeNia are scoped to (P.ID, G.ID). An empty or null
                // value leaves only [user], a count of 1, and every child view is cleared.
                var tempNavigation = new List<object>();
                tempNavigation.Add(new Node()
                {
                    ID = Global.CurrentUser.UserId,
                    Name = Global.CurrentUser.UserName
                });
                if (value != null)
                {
                    foreach (var v in value)
                        tempNavigation.Add(v);
                }
                accountNavigationSelection = tempNavigation;
                // Any plan in the path refreshes the plan list. Ideas, ZenmeNia and the
                // group/keyword views are scoped to the plan alone or to plan plus group,
                // depending on the depth.
                if (accountNavigationSelection.Count > 1)
                {
                    // Every child of the path is assumed to be a Node. The plan list always gets
                    // the plan ID at index 1. A path deeper than three entries updates only the
                    // plan list.
                    PlansManageViewModel.UpdateAdPlanSource((tempNavigation[1] as Node).ID);
                    if (accountNavigationSelection.Count == 2)
                    {
                        var node = tempNavigation[1] as Node;
                        // At plan depth, the group and keyword views receive a model that carries
                        // only the plan, so they show everything under that plan.
                        var adModel = new AdModel() { AdPlanLocalID = node.ID, AdPlanTitle = node.Name };
                        AdGroupManageViewModel.NotifyCurrentUserChanged(adModel);
                        AdIdeaManageViewModel.UpdateAdIdeasSource(node.ID);
                        AdZenmeNiaManageViewModel.UpdateDataSource(node.ID);
                        KeywordsManageViewModel.NotifyCurrentUserChanged(adModel);
                    }
                    else if (accountNavigationSelection.Count == 3)
                    {
                        var plan = tempNavigation[1] as Node;
                        var group = tempNavigation[2] as Node;
                        AdIdeaManageViewModel.UpdateAdIdeasSource(plan.ID, group.ID);
                        AdZenmeNiaManageViewModel.UpdateDataSource(plan.ID, group.ID);
                        var adModel = new AdModel() { AdPlanLocalID = plan.ID, AdPlanTitle = plan.Name, AdGroupLocalID = group.ID, AdGroupTitle = group.Name };
                        AdGroupManageViewModel.NotifyCurrentUserChanged(adModel);
                        KeywordsManageViewModel.NotifyCurrentUserChanged(adModel);
                    }
                }
                else
                {
                    // A count of 1 means only the user is selected. This clears the same views as
                    // the no-user branch, but the user node stays in the path.
                    PlansManageViewModel.UpdateAdPlanSource(null);
                    AdIdeaManageViewModel.UpdateAdIdeasSource(null);
                    AdZenmeNiaManageViewModel.UpdateDataSource(null);
                    AdGroupManageViewModel.NotifyCurrentUserChanged(new AdModel());
                    KeywordsManageViewModel.NotifyCurrentUserChanged(new AdModel());
                }
                RaisePropertyChanged(nameof(AccountNavigationSelection));
            }
        }
        #endregion Properties

        #region Ctor

        /// <summary>
        /// The order of steps matters. Subscriptions and commands are set up first, then child view
        /// models and option lists. OnCurrentUserChanged runs last because it selects from
        /// ReportSpanType and calls into every child view model.
        /// </summary>
        public DeliveryManageViewModel(IEventAggregator ea
            , IMenuManager menuManager
            , IRegionManager regionManager
            , IUnityContainer container)
        {
            _menuManager = menuManager;
            _ea = ea;

            // User changes and completed downloads both lead to the full user reset, run on the UI
            // thread.
            _ea.GetEvent<CurrentUseChangeEvent>().Subscribe(OnCurrentUserChanged, ThreadOption.UIThread);
            _ea.GetEvent<UserMaterialUpdateEvent>()
                .Subscribe(OnDownloadComplete, ThreadOption.UIThread);

            // Two filtered subscriptions share one event. Keyword, idea and ZenmeNia changes patch
            // tree counts. Plan and group changes restructure the tree and may also invalidate the
            // selection. The handlers run on the publisher thread and use a strong reference.
            _ea.GetEvent<MaterialItemsSourceChangedEvent>()
                .Subscribe(
                    OnMaterialIdeaOrKeywordChange,
                    ThreadOption.PublisherThread,
                    true,
                    filter => filter != null
                             && (filter.MaterialType.Has(MaterialNotifyType.Keyword)
                                || filter.MaterialType.Has(MaterialNotifyType.Idea)
                                || filter.MaterialType.Has(MaterialNotifyType.ZenmeNia)
                                ));
            _ea.GetEvent<MaterialItemsSourceChangedEvent>()
                .Subscribe(
                    OnMaterialSourceChange,
                    ThreadOption.PublisherThread,
                    true,
                    filter => filter != null
                             && (filter.MaterialType.Has(MaterialNotifyType.Plan)
                                || filter.MaterialType.Has(MaterialNotifyType.Group)));
            // 响应推广计划, 推广组树控件定位节点
            _ea.GetEvent<MaterialNavigationEvent>().Subscribe(OnMaterialNavigationEvent, ThreadOption.UIThread);

            // The command returns the tree-loading task, so callers can await it. Each call
            // cancels the previous load.
            SearchCmd = AsyncCommand.Create(SearchPromotionInfo);
            NavigationSelectChangeCmd = new DelegateCommand<object>(BreadSelectChange);
            UploadCmd = new DelegateCommand(OnUpload);

            //初始化搜索概览APP
            SearchOverviewViewModel = new SearchOverviewViewModel(ea);

            //初始化推广计划管理视图模型
            PlansManageViewModel = new PlansManageViewModel(ea);

            //初始化创意管理视图模型
            AdIdeaManageViewModel = new IdeasManageViewModel(ea);

            //初始化蜂巢管理视图模型
            AdZenmeNiaManageViewModel = new ZenmeNiaManageViewModel(regionManager, container);

            // 下载 导入 导出
            ImportCmd = new DelegateCommand<MaterialType?>(OnImport);
            ExportCmd = new DelegateCommand(OnExport);

            //数据报告初始化
            ExportDataReportByDayCmd = new DelegateCommand(() => { ExportDataReport(false); });
            ExportDataReportBySummaryCmd = new DelegateCommand(() => { ExportDataReport(true); });
            ReportSpanSelectionChangeCmd = new DelegateCommand(OnReportSpanSelection);
            OnLoadedCmd = new DelegateCommand(OnLoaded);
            ConfigRepeatKeywordCmd = new DelegateCommand(ConfigRepeatKeyword);

            ReportSpanType = new ObservableCollection<CommonItem>();
            // ID -1 is the no-report entry. OnReportSpanSelection, OnSelectCustomDateSpan,
            // OnCustomDateSpanSelectClose and OnCurrentUserChanged all find it with Single, so
            // exactly one -1 entry must exist.
            ReportSpanType.Add(new CommonItem() { ID = -1, Name = "不显示数据报告" });
            ReportSpanType.Add(new CommonItem() { ID = (int)DataReportSpanSelect.Yestoday, Name = "昨天" });
            ReportSpanType.Add(new CommonItem() { ID = (int)DataReportSpanSelect.LastSevenDays, Name = "最近7天" });
            ReportSpanType.Add(new CommonItem() { ID = (int)DataReportSpanSelect.ThisMonth, Name = "本月" });
            ReportSpanType.Add(new CommonItem() { ID = (int)DataReportSpanSelect.LastMonth, Name = "上个月" });
            // Custom only opens the date panel. The dates actually used come from the Specified
            // entry that OnSelectCustomDateSpan adds once a range is confirmed.
            ReportSpanType.Add(new CommonItem() { ID = (int)DataReportSpanSelect.Custom, Name = "自定义日期范围" });

            ReportDeviceTypes = new ObservableCollection<CommonItem>();
            ReportDeviceTypes.Add(new CommonItem() { ID = (int)ReportDeviceType.All, Name = "全部设备" });
            ReportDeviceTypes.Add(new CommonItem() { ID = (int)ReportDeviceType.PC, Name = "计算机" });
            ReportDeviceTypes.Add(new CommonItem() { ID = (int)ReportDeviceType.Mobile, Name = "移动" });

            // Builds a filter node whose ID is the enum value and whose Tag holds the filter
            // object from FastFilterManager.
            Func<FastFilterType, Node> fc = (fastFilterType) => new Node()
            {
                ID = (int)fastFilterType,
                Name = fastFilterType.GetDescription(),
                Tag = FastFilterManager.GetFastFilter(fastFilterType)
            };
            FastFiltersSource = new ObservableCollection<Node>()
            {
                new Node()
                {
                    // The wait-to-upload group node has no Tag of its own. It only groups the
                    // local add, modify and delete filters as children.
                    ID = (int)FastFilterType.MaterialWaitToUpload,
                    Name = FastFilterType.MaterialWaitToUpload.GetDescription(),
                    Children =
                    {
                        fc(FastFilterType.MaterialLocalAdd),
                        fc(FastFilterType.MaterialLocalModify),
                        fc(FastFilterType.MaterialLocalDelete) ,
                    }
                },
                fc(FastFilterType.CreativeQualityFilter),
                fc(FastFilterType.MaterialDataFilter),
                fc(FastFilterType.KeywordStatusFilter),
                fc(FastFilterType.MaterialEnableFilter),
                fc(FastFilterType.MediaAuditStatusFilter),
                fc(FastFilterType.MaterialHasError)
            };

            // Initialize is called only on the top-level nodes, including the group node.
            foreach (var fastFilter in FastFiltersSource)
            {
                fastFilter.Initialize();
            }

            // Sets the starting state the same way a real user switch would: no report, empty
            // search, cleared filters and a tree load.
            OnCurrentUserChanged();
        }
        #endregion

        #region 导出数据报告
        /// <summary>
        /// Called by ReportSpanSelectionChangeCmd and by changes to the device type. It decides
        /// whether to publish report settings, using the span and dates that OnSelectReportChanged
        /// already applied.
        /// </summary>
        private void OnReportSpanSelection()
        {
            if (SelectedReportSpan.ID != -1)
            {
                //选择的时间范围非管理员不可用，则弹出温馨提示
                var isDate = SelectedReportSpan.ID == (int)DataReportSpanSelect.Custom;

                // When Global.Auth() returns false, the span is forced back to no report and
                // nothing is published. Assigning the span here does not call this method again,
                // because the setter only runs OnSelectReportChanged.
                if (!Global.Auth())
                {
                    SelectedReportSpan = ReportSpanType.Single(b => b.ID == -1);
                    return;
                }
                if (isDate && SelectedReportSpan.ID != (int)DataReportSpanSelect.Custom)
                {
                    //非管理员进入数据报告模式，且时间范围不为自定义时间范围，则直接选中自定义时间范围
                    SelectedReportSpan = ReportSpanType.Single(b => b.ID == (int)DataReportSpanSelect.Custom);
                }
            }
            // Publishing waits in one case only: Custom has been chosen but no range has been
            // confirmed yet. Every other choice, including -1, publishes the current span, device
            // and dates.
            if (SelectedReportSpan.ID != (int)DataReportSpanSelect.Custom || SelectedCustomDateSpan != null)
                _ea.GetEvent<MaterialReportShowEvent>().Publish(new MaterialReportChangeModel()
                {
                    ReportSpanSelect = (DataReportSpanSelect)SelectedReportSpan.ID,
                    DeviceType = (ReportDeviceType)SelectReportDeviceType,
                    StartDate = ReportStartDate,
                    EndDate = ReportEndDate
                });

            // The report export commands are usable only while a real span is selected.
            DataReportEnable = !(SelectedReportSpan.ID == -1);
        }

        /// <summary>
        /// 投放管理加载时试图检测异常的用户信息
        /// </summary>
        private void OnLoaded()
        {
            // Guards the page against being opened with no account. It clears the path, tells the
            // user to set a default account and switches the menu.
            if (Global.CurrentUser == null)
            {
                AccountNavigationSelection = null;
                DialogMessageBox.Show("请先添加并设置一个常用账户", "提示信息");
                _menuManager.SetCurrentMenu(1, 0);
            }
        }

        /// <summary>
        /// 数据报告时间范围变更
        /// </summary>
        /// <param name="selectedReportSpanItem"></param>
        private void OnSelectReportChanged(CommonItem selectedReportSpanItem)
        {
            // The cast happens before the -1 check. A -1 ID matches no case in the switch below,
            // so the dates stay unchanged.
            var selectId = (DataReportSpanSelect)selectedReportSpanItem.ID;
            if (selectedReportSpanItem.ID != -1)
            {
                // Any real span choice, Custom and Specified included, records one data-report
                // page view.
                Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.DataReport, 1));
            }

            var today = DateTime.Today;

            switch (selectId)
            {
                case DataReportSpanSelect.Yestoday:
                    ReportStartDate = today.AddDays(-1);
                    ReportEndDate = today.AddDays(-1);
                    break;

                case DataReportSpanSelect.LastSevenDays:
                    // Seven full days that end yesterday and leave today out. Example: on the 15th
                    // the range runs from the 8th to the 14th.
                    ReportStartDate = today.AddDays(-7);
                    ReportEndDate = today.AddDays(-1);
                    break;

                case DataReportSpanSelect.ThisMonth:
                    // From the first of the current month through today, today included.
                    ReportStartDate = new DateTime(today.Year, today.Month, 1);
                    ReportEndDate = DateTime.Today;
                    break;

                case DataReportSpanSelect.LastMonth:
                    // The first day of this month minus one day is the last day of the previous
                    // month. The start is then the first of that month, which works across a year
                    // boundary as well.
                    var lastMonthDate = new DateTime(today.Year, today.Month, 1).AddDays(-1);
                    ReportStartDate = new DateTime(lastMonthDate.Year, lastMonthDate.Month, 1);
                    ReportEndDate = lastMonthDate;
                    break;

                case DataReportSpanSelect.Custom:
                    // The panel is shown before the span is cleared. OnSelectCustomDateSpan sees a
                    // null span with the panel open and waits. If the panel were closed, it would
                    // reset the selection to no report.
                    IsShowCustomDatePanel = true;
                    SelectedCustomDateSpan = null;
                    break;

                case DataReportSpanSelect.Specified:
                    // Specified is reached only through OnSelectCustomDateSpan, after a range has
                    // been set. Only the date parts are kept, so both ends become whole days.
                    if (SelectedCustomDateSpan != null)
                    {
                        ReportStartDate = SelectedCustomDateSpan.Item1.Date;
                        ReportEndDate = SelectedCustomDateSpan.Item2.Date;
                    }
                    break;
            }
        }

        /// <summary>
        /// 导出数据报告。
        /// </summary>
        /// <param name="isBySummary">是否是按照汇总导出。</param>
        private void ExportDataReport(bool isBySummary = true)
        {
            // Export goes to the active tab's content. The DataContext of that content must
            // implement IExport, otherwise nothing happens.
            if (CurrentActiveMaterialView != null && (CurrentActiveMaterialView as TabItem).Content is FrameworkElement
                && ((CurrentActiveMaterialView as TabItem).Content as FrameworkElement).DataContext is IExport)
            {
                (((CurrentActiveMaterialView as TabItem).Content as FrameworkElement).DataContext as IExport).DataExport(isBySummary);
            }
        }

        private void OnSelectCustomDateSpan()
        {
            // A null range means the user is still choosing while the panel is open, or has
            // cancelled once the panel is closed. Only the second case reverts to no report.
            if (SelectedCustomDateSpan == null)
            {
                if (!IsShowCustomDatePanel)
                {
                    SelectedReportSpan = ReportSpanType.Single(b => b.ID == -1);
                }
                return;
            }
            // The Specified entry is added on first use and renamed on later ones, so the list
            // never holds two of them. Its name is the range formatted with the invariant culture.
            var span = ReportSpanType.SingleOrDefault(b => b.ID == (int)DataReportSpanSelect.Specified);
            var name = SelectedCustomDateSpan.Item1.ToString("yyyy/MM/dd", DateTimeFormatInfo.InvariantInfo) + "-" +
                        SelectedCustomDateSpan.Item2.ToString("yyyy/MM/dd", DateTimeFormatInfo.InvariantInfo);
            if (span == null)
            {
                ReportSpanType.Add(new CommonItem() { ID = (int)DataReportSpanSelect.Specified, Name = name });
            }
            else if (span.Name != name)
            {
                span.Name = name;
            }
            // Selecting the entry runs OnSelectReportChanged even when this item is already
            // selected. That copies the range into ReportStartDate and ReportEndDate.
            SelectedReportSpan = ReportSpanType.Single(b => b.ID == (int)DataReportSpanSelect.Specified);
        }

        private void OnCustomDateSpanSelectClose()
        {
            // Reverts only if Custom is still selected with no range. If a range was confirmed
            // first, the selection has already moved to Specified and is kept.
            if (SelectedCustomDateSpan == null && SelectedReportSpan.ID == (int)DataReportSpanSelect.Custom)
            {
                SelectedReportSpan = ReportSpanType.Single(b => b.ID == -1);
            }
        }
        #endregion

        #region 切换推广管理物料视图进行数据加载
        /// <summary>
        /// 切换物料活动视图，进行视图切换通知，视图数据加载
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        private void OnActiveMaterialViewActiveChanged(object from, object to)
        {
            // The outgoing tab's view model gets OnNevigateFrom before the incoming one gets
            // OnNevigateTo. Content without an INevigate DataContext is skipped.
            if (from is TabItem

               && (from as TabItem).Content is FrameworkElement
               && ((from as TabItem).Content as FrameworkElement).DataContext is INevigate)
            {
                (((from as TabItem).Content as FrameworkElement).DataContext as INevigate).OnNevigateFrom();
            }

            if (to is TabItem
                && (to as TabItem).Content is FrameworkElement
                && ((to as TabItem).Content as FrameworkElement).DataContext is INevigate)
            {
                (((to as TabItem).Content as FrameworkElement).DataContext as INevigate).OnNevigateTo();
            }

            // The header text decides whether report panels are shown. A null or non-tab value
            // gives a null header, so both the report and the counts are shown.
            var header = (to as TabItem)?.Header?.ToString();
            if (header == "搜索概览" || header == "高级样式") //搜索概览和高级样式不显示报告
                IsShowMaterialDataReport = false;
            else
                IsShowMaterialDataReport = true;
            // The advanced style tab hides the report but still shows counts. Search overview
            // hides both.
            IsShowMaterialCount = header != "搜索概览";
        }
        #endregion

        #region 账户树导航
        /// <summary>
        /// 账户节点后退
        /// </summary>
        /// <param name="o"></param>
        private void BreadSelectChange(object o)
        {
            // Trims the path for breadcrumb clicks. The parameter is how many leading nodes to
            // keep. Example: clicking 1 on [P, G] keeps [P], so the plan stays and the group is
            // dropped.
            var temp = new List<object>();
            if (NavigationSelection != null)
            {
                var i = 0;
                // A value of 0 gives max -1, so no node is kept. The empty path then clears every
                // child view through AccountNavigationSelection.
                var max = Convert.ToInt32(o) - 1;
                foreach (var node in NavigationSelection)
                {
                    if (i > max) break;
                    temp.Add(node);
                    i++;
                }
            }
            // Always assigns a new list, even when nothing was trimmed. The fan-out to the child
            // views therefore runs again.
            NavigationSelection = temp;
        }
        #endregion Methord

        #region 账号物料更新事件

        /// <summary>
        /// The download details are not used. Any account material update reruns the full user
        /// reset, reloading the tree and marking every child for reload.
        /// </summary>
        private void OnDownloadComplete(DownloadChangedParameter para)
        {
            OnCurrentUserChanged();
        }
        #endregion

        #region 处理用户信息变化事件
        /// <summary>
        /// 处理用户信息变化事件
        /// </summary>
        private async void OnCurrentUserChanged()
        {
            // 清空数据报告
            SelectedReportSpan = ReportSpanType.Single(b => b.ID == -1);

            // The method is async void and is called from event handlers and the constructor.
            // Errors are handled inside, because nothing awaits it from outside.
            SearchText = string.Empty;

            // Filters are cleared before the tree reload so the new account does not open with the
            // previous account's filters.
            PlansManageViewModel.ClearAllFilters();
            AdGroupManageViewModel.ClearAllFilters();
            AdIdeaManageViewModel.ClearAllFilters();
            AdZenmeNiaManageViewModel.ClearAllFilters();
            KeywordsManageViewModel.ClearAllFilters();

            // A TaskCanceledException means a newer load has taken over, so it is ignored. Any
            // other error is logged and recorded as an exception page view, and the reset
            // continues.
            try
            {
                await SearchPromotionInfo();
            }
            catch (TaskCanceledException) { }
            catch (Exception ex)
            {
                CommonHelper.Logger.LogException(ex);
                Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.Exception, 1, ex));
            }

            // Marked after the tree load has ended. The child views fetch their data again when
            // they are next used.
            PlansManageViewModel.MarkNeedReloadData();
            AdIdeaManageViewModel.MarkNeedReloadData();
            AdZenmeNiaManageViewModel.MarkNeedReloadData();
            AdGroupManageViewModel.MarkNeedReloadData();
            KeywordsManageViewModel.MarkNeedReloadData();

            // Goes through AccountNavigationSelection and not NavigationSelection. The child views
            // are cleared, or scoped to the user alone, while the stored raw path stays as it was.
            AccountNavigationSelection = null;
        }
        #endregion Methord

        #region 投放管理树一些业务响应
        /// <summary>
        /// 负责执行搜索操作
        /// </summary>
        /// <returns></returns>
        private Task SearchPromotionInfo()
        {
            // The flag is set on the calling thread before any work starts. The worker clears it
            // only if no newer search has cancelled this one.
            IsLoadingExhibitionTree = true;

            // Cancels the load that is still running. The old token's owner sees the request and
            // leaves the loading flag to the new load.
            _loadAccountTreeTaskCancelToken?.Cancel();

            _loadAccountTreeTaskCancelToken = new CancellationTokenSource();
            var ct = _loadAccountTreeTaskCancelToken.Token;

            // The token is also passed to Task.Run. A load cancelled before it starts ends as a
            // cancelled task, which OnCurrentUserChanged catches as TaskCanceledException.
            return Task.Run(() =>
            {
                if (ct.IsCancellationRequested)
                    return;

                // Trimming happens on the worker thread and goes through the setter, so bindings
                // to SearchText receive the trimmed text.
                if (SearchText != null)
                {
                    SearchText = SearchText.Trim();
                }

                #region access current account plans and groups in DB.

                var stopwatch = Stopwatch.StartNew();
                try
                {
                    // The token is passed into Init so that a long build of the tree can stop
                    // early when a newer search starts.
                    ExhibitionTreeNavSourceAdapter.Init(Global.CurrentUser?.UserId, SearchText,
                        SelectedOrderType, ct);
                }
                finally
                {
                    stopwatch.Stop();
                    // The finally block still runs when Init throws. The loading flag is cleared
                    // unless a newer search has taken over.
                    if (!ct.IsCancellationRequested)
                        IsLoadingExhibitionTree = false;
                }

                #endregion

                // Logged only when Init returns normally, with the user name and the elapsed time.
                CommonHelper.WriteLog("查询[{0}]账户树计划和推广组耗时:{1}", Global.CurrentUser?.UserName, stopwatch.Elapsed); // 查询账户树计划和推广组耗时

            }, _loadAccountTreeTaskCancelToken.Token);
        }
        #endregion

        #region 通知
        /// <summary>
        /// Runs on the publisher's thread. The type check repeats the subscription filter. Keyword
        /// updates and idea/ZenmeNia updates go to separate arguments, so the adapter patches only
        /// counts and not plans or groups.
        /// </summary>
        private void OnMaterialIdeaOrKeywordChange(MaterialItemsSourceChangedParameter materialItemsSourceChangedParameter)
        {
            if (materialItemsSourceChangedParameter == null
                || !(materialItemsSourceChangedParameter.MaterialType.Has(MaterialNotifyType.Keyword)
                || materialItemsSourceChangedParameter.MaterialType.Has(MaterialNotifyType.Idea)
                || materialItemsSourceChangedParameter.MaterialType.Has(MaterialNotifyType.ZenmeNia)))
                return;

            var tmuKeywords = materialItemsSourceChangedParameter.MaterialUpdateModels
                    .Where(b => b.MaterialType == MaterialNotifyType.Keyword);

            // Idea and ZenmeNia updates are joined into one sequence. Both sequences are lazy and
            // are enumerated only when Update reads them.
            var tmuZenmeNia = materialItemsSourceChangedParameter.MaterialUpdateModels
                    .Where(b => b.MaterialType == MaterialNotifyType.Idea || b.MaterialType == MaterialNotifyType.ZenmeNia);

            ExhibitionTreeNavSourceAdapter.Update(null, null, tmuKeywords, tmuZenmeNia);
        }

        private void OnMaterialSourceChange(MaterialItemsSourceChangedParameter materialItemsSourceChangedParameter)
        {
            if (materialItemsSourceChangedParameter == null
                || !(materialItemsSourceChangedParameter.MaterialType.Has(MaterialNotifyType.Plan)
                || materialItemsSourceChangedParameter.MaterialType.Has(MaterialNotifyType.Group)))
                return;

            var tmuPlans = materialItemsSourceChangedParameter.MaterialUpdateModels
                    .Where(b => b.MaterialType == MaterialNotifyType.Plan);

            var tmuGroups = materialItemsSourceChangedParameter.MaterialUpdateModels
                    .Where(b => b.MaterialType == MaterialNotifyType.Group);

            // Checked against the path before the tree changes. The first node of the raw path is
            // the selected plan, and the plan counts as removed if a delete update carries its ID.
            var isSelectionPlanRemoved = NavigationSelection != null
                        && (NavigationSelection as IEnumerable<object>).Count() >= 1
                        && tmuPlans.FirstOrDefault(b => b.MaterialOperate == MaterialOperateType.Delete && b.MaterialID ==
                            ((NavigationSelection as IEnumerable<object>).First() as Node).ID) != null;

            // Checked only when the plan is not removed and the path is exactly [plan, group]. A
            // plan removal already covers its group.
            var isSelectionGroupRemoved = !isSelectionPlanRemoved &&
                                          (NavigationSelection != null
                        && (NavigationSelection as IEnumerable<object>).Count() == 2
                        && tmuGroups.FirstOrDefault(b => b.MaterialOperate == MaterialOperateType.Delete && b.MaterialID ==
                            ((NavigationSelection as IEnumerable<object>).Last() as Node).ID) != null);

            // Over 20000 group updates, the tree is rebuilt in full instead of being patched, and
            // Wait blocks the publisher thread until the load ends. In this branch the selection
            // is fixed before the reload. In the patch branch it is fixed after the update.
            if (tmuGroups.Count() > 20000)
            {
                UpdateSelectionWhenSelectionRemoved(isSelectionPlanRemoved, isSelectionGroupRemoved);
                SearchPromotionInfo().Wait();
                return;
            }

            ExhibitionTreeNavSourceAdapter.Update(tmuPlans, tmuGroups, null, null);

            UpdateSelectionWhenSelectionRemoved(isSelectionPlanRemoved, isSelectionGroupRemoved);
        }

        /// <summary>
        /// The handlers run on the publisher thread, so the selection change is marshalled to the
        /// UI dispatcher. Setting NavigationSelection starts the fan-out to the child views.
        /// </summary>
        private void UpdateSelectionWhenSelectionRemoved(bool isSelectionPlanRemoved, bool isSelectionGroupRemoved)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (isSelectionPlanRemoved)
                {
                    // A removed plan moves the selection to the tree's first node. With an empty
                    // tree the selection becomes null. GetFirst is called twice.
                    NavigationSelection = ExhibitionTreeNavSourceAdapter.GetFirst() == null
                        ? null
                        : new List<Node>() { (Node)ExhibitionTreeNavSourceAdapter.GetFirst() };
                }
                else if (isSelectionGroupRemoved)
                {
                    // A removed group leaves only the plan in the path, which widens the child
                    // views back to the whole plan.
                    NavigationSelection = (NavigationSelection as IEnumerable<object>).Take(1);
                }
            });
        }

        /// <summary>
        /// Sets the raw path sent by the plan or group views. The same fan-out as a tree click then
        /// runs.
        /// </summary>
        private void OnMaterialNavigationEvent(IEnumerable nodes)
        {
            NavigationSelection = nodes;
        }
        #endregion Event

        #region Action
        /// <summary>
        /// 处理上传点击
        /// </summary>
        private void OnUpload()
        {
            //埋点
            _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.Upload, 1));
            // Records an upload page view, then opens the upload dialog with no argument.
            ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.MaterialUpload, null);
        }

        /// <summary>
        /// 物料导入
        /// </summary>
        /// <param name="materialType"></param>
        private void OnImport(MaterialType? materialType)
        {
            // A null material type records the generic import page view. Each known type records
            // its own. All paths then open the same import dialog.
            if (materialType == null)
                _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.ImportAccount, 1));
            else
                switch (materialType)
                {
                    case MaterialType.AdPlan:
                        _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.ImportPlan, 1));
                        break;
                    case MaterialType.AdGroup:
                        _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.ImportGroup, 1));
                        break;
                    // Any material type without a case here records no page view, and the import
                    // dialog still opens.
                    case MaterialType.Creativity:
                        _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.ImportAdvert, 1));
                        break;
                    case MaterialType.Keyword:
                        _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.ImportKeywords, 1));
                        break;
                }

            ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.Import, null);
        }

        private void OnExport()
        {
            // Opens the export dialog with no argument and records no page view.
            ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.Export, null);
        }

        /// <summary>
        /// 配置重复关键词
        /// </summary>
        private void ConfigRepeatKeyword()
        {
            // Opens the dialog for the same-group repeated keyword setting, with no argument.
            ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.ConfigRepeatKeywordSet, null);
        }
        #endregion
    }
    #endregion
}

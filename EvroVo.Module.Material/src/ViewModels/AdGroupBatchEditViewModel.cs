/*
 * Drives a dialog that batch-creates or batch-updates ad groups in one of two grid modes, then
 * saves the result. In exclude mode, each row's group name, status text and price is applied to
 * every plan checked in Tree. In include mode, each row names its own plan, and a plan that cannot
 * be found is queued for creation. OnNext validates the rows and sorts them into AddPlans,
 * AddGroups, UpdateGroups and IgnoreGroups, then switches to the confirm view. OnConfirm writes
 * those lists in one unit of work and publishes a change event, so it depends on OnNext having
 * filled them first.
 */
using CommonServiceLocator;
using Prism.Commands;
using Prism.Events;
using EvroVo.Common;
using EvroVo.Common.Utils;
using EvroVo.Controls;
using EvroVo.Controls.Behaviors;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Undo;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace EvroVo.Module.Material.ViewModels
{
    // 批量添加组
    public class AdGroupBatchEditViewModel : BaseViewModel
    {
        #region Common Properties
        /// <summary>
        /// Hands GarbageCollect to the host so that closing the window some other way still empties
        /// the collections.
        /// </summary>
        public Action OnCloseCallBack { get { return this.GarbageCollect; } }

        /// <summary>
        /// Number of blank rows that each grid starts with, both at construction and after a reset.
        /// </summary>
        const int TableCount = 20;

        private IEventAggregator _ea = null;

        private ObservableCollection<Node> _Tree;
        /// <summary>
        /// Holds one node per normal plan found by OnSearch, with the AdPlan kept in Tag so OnNext
        /// can read the checked plans back.
        /// </summary>
        public ObservableCollection<Node> Tree
        {
            get { return _Tree; }
            private set { SetProperty(ref _Tree, value, "Tree"); }
        }
        /// <summary>
        /// Keeps the full tree while IsOnlyShow shows a filtered one, so that turning the filter
        /// off can put it back.
        /// </summary>
        private ObservableCollection<Node> treeTmp;

        private bool _IsSelectAll;
        public bool IsSelectAll
        {
            get
            {
                return _IsSelectAll;
            }
            set
            {
                SetProperty(ref _IsSelectAll, value, "IsSelectAll");
                if (Tree != null && Tree.Count > 0)
                {
                    // Each node's CheckedChange handler is detached while the node is set, so
                    // TreeNode_CheckedChange does not recount and re-test select-all once per
                    // node; one recount follows the loop.
                    foreach (var node in Tree)
                    {
                        node.CheckedChange -= TreeNode_CheckedChange;
                        node.IsChecked = value;
                        node.CheckedChange += TreeNode_CheckedChange;
                    }
                    this.ComputeExcludesCount();
                }
            }
        }

        private bool _IsOnlyShow;
        public bool IsOnlyShow
        {
            get
            {
                return _IsOnlyShow;
            }
            set
            {
                SetProperty(ref _IsOnlyShow, value, "IsOnlyShow");
                if (value)
                {
                    if (Tree != null && Tree.Count > 0)
                    {
                        // The full tree is parked in treeTmp and Tree becomes a collection of only
                        // the checked nodes; turning the flag off restores treeTmp.
                        treeTmp = Tree;
                        Tree = CommonHelper.ToObservableCollectionEx(Tree.Where(p => p.IsChecked.Value));
                    }
                }
                else
                {
                    if (treeTmp != null)
                    {
                        Tree = treeTmp;
                    }
                }
            }
        }

        private string _SearchKey;
        public string SearchKey
        {
            get
            {
                return _SearchKey;
            }
            set
            {
                // The key is normalised through CommonHelper.TrimNull before it is stored, and
                // OnSearch passes it to the plan query as is.
                value = CommonHelper.TrimNull(value);
                SetProperty(ref _SearchKey, value, "SearchKey");
            }
        }

        /// <summary>
        /// Exclude-mode rows; each row added to this collection is hooked by
        /// Excludes_CollectionChanged so that edits refresh ExcludesDisplayCount.
        /// </summary>
        private ObservableCollectionUndo<AdGroupBatchEditUndo> _Excludes;
        public ObservableCollectionUndo<AdGroupBatchEditUndo> Excludes
        {
            get
            {
                return _Excludes;
            }
            set
            {
                SetProperty(ref _Excludes, value, "Excludes");
            }
        }

        /// <summary>
        /// Takes the form rows x checked plans = product, e.g. "3x4=12", as built by
        /// ComputeExcludesCount.
        /// </summary>
        private string _ExcludesDisplayCount;
        public string ExcludesDisplayCount
        {
            get
            {
                return _ExcludesDisplayCount;
            }
            set
            {
                SetProperty(ref _ExcludesDisplayCount, value, "ExcludesDisplayCount");
            }
        }

        /// <summary>
        /// Include-mode rows; each row also carries a plan title, and added rows are hooked by
        /// Includes_CollectionChanged.
        /// </summary>
        private ObservableCollectionUndo<AdGroupBatchEditUndo> _Includes;
        public ObservableCollectionUndo<AdGroupBatchEditUndo> Includes
        {
            get
            {
                return _Includes;
            }
            set
            {
                SetProperty(ref _Includes, value, "Includes");
            }
        }

        private string _IncludesDisplayCount;
        public string IncludesDisplayCount
        {
            get
            {
                return _IncludesDisplayCount;
            }
            set
            {
                SetProperty(ref _IncludesDisplayCount, value, "IncludesDisplayCount");
            }
        }

        private bool _IsExclude = true;      // 是否是开启排除模式, true-开启排除模式, false-包含模式
        public bool IsExclude
        {
            get
            {
                return _IsExclude;
            }
            set
            {
                SetProperty(ref _IsExclude, value, "IsExclude");
            }
        }

        private bool _IsShowGrid = true;    // 是否显示编辑表格界面
        public bool IsShowGrid
        {
            get
            {
                return _IsShowGrid;
            }
            set
            {
                SetProperty(ref _IsShowGrid, value, "IsShowGrid");
            }
        }

        private bool _IsShowValidate;
        public bool IsShowValidate
        {
            get
            {
                return _IsShowValidate;
            }
            set
            {
                SetProperty(ref _IsShowValidate, value, "IsShowValidate");
            }
        }

        #endregion

        #region 仓储接口对象
        private IAdPlanRepository AdPlanRepository { get; set; }
        private IAdGroupRepository AdGroupRepository { get; set; }
        #endregion

        #region 交互属性
        /// <summary>
        /// Plans to be created, keyed by title, filled only by ValidateDataWithInclude and inserted
        /// first by OnConfirm.
        /// </summary>
        public Dictionary<string, AdPlan> AddPlans { get; set; }               // 新增推广计划词典集合

        private int _AddPlanCount;
        public int AddPlanCount               // 新增推广计划数
        {
            get
            {
                return _AddPlanCount;
            }
            set
            {
                SetProperty(ref _AddPlanCount, value, "AddPlanCount");
            }
        }

        private List<AdGroupModel> _AddGroups;
        /// <summary>
        /// The setter raises no change notification, so OnNext raises one by name after filling the
        /// list.
        /// </summary>
        public List<AdGroupModel> AddGroups    // 访问器
        {
            get
            {
                return _AddGroups;
            }
            set
            {
                _AddGroups = value;
            }
        }

        private int _AddGroupCount;
        public int AddGroupCount               // 新增推广组数
        {
            get
            {
                return _AddGroupCount;
            }
            set
            {
                SetProperty(ref _AddGroupCount, value, "AddGroupCount");
            }
        }
        /// <summary>
        /// When false, OnConfirm neither inserts AddGroups nor counts them in its progress total.
        /// </summary>
        private bool _IsAddGroup = true;
        public bool IsAddGroup                 // 是否添加新增的组
        {
            get
            {
                return _IsAddGroup;
            }
            set
            {
                _IsAddGroup = value;
            }
        }

        /// <summary>
        /// Holds the looked-up group records with the new status or price copied onto them;
        /// OnConfirm writes only those two fields and the validation fields.
        /// </summary>
        private List<AdGroupModel> _UpdateGroups;
        public List<AdGroupModel> UpdateGroups // 访问器
        {
            get
            {
                return _UpdateGroups;
            }
            set
            {
                _UpdateGroups = value;
            }
        }

        /// <summary>
        /// Holds the row models that matched existing groups, kept beside UpdateGroups for display.
        /// </summary>
        private List<AdGroupModel> _UpdateGroupsForUI;
        public List<AdGroupModel> UpdateGroupsForUI // 访问器
        {
            get
            {
                return _UpdateGroupsForUI;
            }
            set
            {
                _UpdateGroupsForUI = value;
            }
        }

        private int _UpdateGroupCount;
        public int UpdateGroupCount            // 更新组数量
        {
            get
            {
                return _UpdateGroupCount;
            }
            set
            {
                SetProperty(ref _UpdateGroupCount, value, "UpdateGroupCount");
            }
        }
        private bool _IsUpdateGroup = true;
        public bool IsUpdateGroup              // 是否更新组
        {
            get
            {
                return _IsUpdateGroup;
            }
            set
            {
                _IsUpdateGroup = value;
            }
        }

        /// <summary>
        /// Rows rejected during validation, each with IsError set and a reason appended to Errors.
        /// </summary>
        private List<AdGroupModel> _IgnoreGroups;
        public List<AdGroupModel> IgnoreGroups // 忽略的组
        {
            get
            {
                return _IgnoreGroups;
            }
            set
            {
                _IgnoreGroups = value;
            }
        }

        private int _IgnoreGroupCount;
        public int IgnoreGroupCount            // 忽略组数
        {
            get
            {
                return _IgnoreGroupCount;
            }
            set
            {
                SetProperty(ref _IgnoreGroupCount, value, "IgnoreGroupCount");
            }
        }

        private BatchOptExpanded _BatchOptExpanded;
        public BatchOptExpanded BatchOptExpanded // 批量操作扩展
        {
            get
            {
                return _BatchOptExpanded;
            }
            set
            {
                SetProperty(ref _BatchOptExpanded, value, "BatchOptExpanded");
            }
        }
        #endregion

        #region Ctor
        /// <summary>
        /// Caches plans found by title in include mode; it lives for the whole view model, and only
        /// hits are stored, so a title that was not found is queried again on the next OnNext.
        /// </summary>
        private Dictionary<string, AdPlan> planDic = new Dictionary<string, AdPlan>();
        public AdGroupBatchEditViewModel(IEventAggregator ea)
        {
            _ea = ea;

            // These repositories serve the lookups during OnNext, while OnConfirm saves through
            // repositories from its own unit of work.
            AdPlanRepository = DBContext.GetRepository<IAdPlanRepository>();
            AdGroupRepository = DBContext.GetRepository<IAdGroupRepository>();

            CopyCmd = new DelegateCommand<object>(this.OnCopy);
            PasteCmd = new DelegateCommand<object>(this.OnPaste);
            ResetCmd = new DelegateCommand(this.OnReset);
            SearchCmd = new DelegateCommand(this.OnSearch);
            NextCmd = new DelegateCommand<object>(this.OnNext);
            LastCmd = new DelegateCommand<object>(this.OnLast);
            ConfirmCmd = new DelegateCommand<object>(this.OnConfirm);
            CancleCmd = new DelegateCommand<object>(this.OnCancle);

            // Seeds both grids and starts the plan query before the window is shown.
            this.BindDataAsync();
        }
        #endregion

        #region CopyCmd
        public DelegateCommand<object> CopyCmd { get; private set; }
        // 复制选中的行数据到剪贴板
        private void OnCopy(object data)
        {
            var rows = data as IList<object>;   // 选中的行集合
            if (rows != null && rows.Count() > 0)
            {
                // Columns follow the layout OnPaste reads: group name, status text and price, with
                // the plan title in front in include mode, so copied rows can be pasted back.
                if (IsExclude)
                {
                    var sb = new System.Text.StringBuilder();
                    foreach (AdGroupBatchEditUndo model in rows)
                    {
                        sb.AppendFormat("{0}\t{1}\t{2}\r\n", model.Title, model.DisplayStatusStr, model.Price);
                    }
                    ClipboardHelper.SetDataObject(sb.ToString());
                }
                else
                {
                    var sb = new System.Text.StringBuilder();
                    foreach (AdGroupBatchEditUndo model in rows)
                    {
                        sb.AppendFormat("{0}\t{1}\t{2}\t{3}\r\n", model.AdPlanTitle, model.Title, model.DisplayStatusStr, model.Price);
                    }
                    ClipboardHelper.SetDataObject(sb.ToString());
                }
            }
        }
        #endregion

        #region PasteCmd
        public DelegateCommand<object> PasteCmd { get; private set; }   // 粘贴到文本框到集合中
        private void OnPaste(object data)
        {
            var pasteData = data as PasteParam;
            if (pasteData == null || string.IsNullOrWhiteSpace(pasteData.Text))
                return;
            var lines = pasteData.Text.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (lines == null || lines.Length == 0)
                return;
            // Pasted lines go into the grid for the current mode, starting at the first selected
            // row, or at row 0 when nothing is selected.
            var undoList = IsExclude ? Excludes : Includes;
            int index = 0;
            if (pasteData.SelectedItems != null && pasteData.SelectedItems.Count > 0)
            {
                var start = pasteData.SelectedItems[0] as AdGroupBatchEditUndo;
                index = undoList.IndexOf(start);
            }
            foreach (var line in lines)
            {
                var items = line.Split('\t');
                var count = items.Length;
                if (items != null && count != 0)
                {
                    // Lines beyond the last row append a new blank row; the CollectionChanged
                    // handler subscribes it, and the code below then detaches and reattaches that
                    // subscription.
                    if (index >= undoList.Count)
                        undoList.Add(new AdGroupBatchEditUndo());
                    var model = undoList[index];
                    var i = 0;
                    if (!IsExclude)                   // 包含方式
                    {
                        model.AdPlanTitle = items[i];
                        i++;
                        // The row's handler is detached while several fields are written, so the
                        // count is computed once at the end instead of after each field.
                        model.PropertyChanged -= this.IncludeItem_PropertyChanged;
                    }
                    else
                    {
                        model.PropertyChanged -= this.ExcludeItem_PropertyChanged;
                    }
                    // Missing columns become null. For example, the include-mode line "P1\tG1"
                    // sets the plan title to P1, the group name to G1 and the status to null, and
                    // leaves the price unchanged.
                    model.Title = items.Length > i ? items[i] : null;                                  // 组名
                    model.DisplayStatusStr = items.Length > i + 1 ? items[i + 1] : null;                // 状态
                    decimal price;
                    // A price that is missing or does not parse as a decimal keeps the row's
                    // previous price.
                    if (items.Length > (i + 2) && decimal.TryParse(items[i + 2], out price))
                        model.Price = price;                                                      // 出价

                    index++;
                    if (!IsExclude)                   // 包含方式
                    {
                        model.PropertyChanged += this.IncludeItem_PropertyChanged;
                    }
                    else
                    {
                        model.PropertyChanged += this.ExcludeItem_PropertyChanged;
                    }
                }
            }
            // The counter is refreshed once here, because the row handlers were detached during
            // the writes.
            if (IsExclude)
                this.ComputeExcludesCount();
            else
                this.ComputeIncludesCount();
        }
        #endregion

        #region ResetCmd - 重置表格命令
        public DelegateCommand ResetCmd { get; private set; }
        private void OnReset()
        {
            if (IsExclude)
            {
                // Only the grid for the current mode is replaced. The handler is attached before
                // the rows are added so that each new row is subscribed.
                Excludes = new ObservableCollectionUndo<AdGroupBatchEditUndo>();
                Excludes.CollectionChanged += Excludes_CollectionChanged;
                for (int i = 0; i < TableCount; i++)
                {
                    Excludes.Add(new AdGroupBatchEditUndo());
                }
                this.ComputeExcludesCount();
            }
            else
            {
                Includes = new ObservableCollectionUndo<AdGroupBatchEditUndo>();
                Includes.CollectionChanged += Includes_CollectionChanged;
                for (int i = 0; i < TableCount; i++)
                {
                    Includes.Add(new AdGroupBatchEditUndo());
                }
                this.ComputeIncludesCount();
            }
        }
        #endregion

        #region SearchCmd - 查找事件
        // 搜索事件
        public DelegateCommand SearchCmd { get; private set; }
        private async void OnSearch()
        {
            // The old tree is discarded and nodes are added as the query completes, so a new
            // search also clears all checks.
            Tree = new ObservableCollection<Node>();
            // treeTmp is cleared first, so setting IsOnlyShow to false below cannot swap the
            // previous search's tree back in.
            treeTmp = null;
            // 查询符合条件到普通推广计划集合
            var plans = await this.AdPlanRepository.FindItemsAsync(
                Global.CurrentUser.UserId, SearchKey, PlanType.NormalPlan);
            if (plans != null && plans.Count() > 0)
            {
                foreach (var plan in plans)
                {
                    var node = new Node()
                    {
                        ID = plan.ID,
                        Name = plan.Title,
                        Tag = plan,
                    };
                    // Each node reports check changes so that the counter and the select-all box
                    // stay in step.
                    node.CheckedChange += TreeNode_CheckedChange;
                    Tree.Add(node);
                }
            }
            // Going through the setters here resets the select-all box (and recounts) and clears
            // the checked-only filter for the new results.
            IsSelectAll = false;
            IsOnlyShow = false;
        }
        // 节点选中触发
        private void TreeNode_CheckedChange(object sender, EventArgs e)
        {
            this.ComputeExcludesCount();
            var curNode = sender as Node;
            // The backing field is set directly, because the IsSelectAll setter would push the
            // value back onto every node.
            if (curNode.IsChecked == false && _IsSelectAll)
            {
                _IsSelectAll = false;
                RaisePropertyChanged("IsSelectAll");
            }
            else if (curNode.IsChecked == true && !_IsSelectAll)
            {
                // Select-all is raised only when every node is checked; the first unchecked node
                // ends the handler with the flag unchanged.
                foreach (var node in Tree)
                {
                    if (node.IsChecked != true)
                        return;
                }
                _IsSelectAll = true;
                RaisePropertyChanged("IsSelectAll");
            }
        }
        #endregion

        #region NextCmd - 下一步，显示确认界面
        public DelegateCommand<object> NextCmd { get; private set; }
        private void OnNext(object win)
        {
            // All result lists are rebuilt, so going back with OnLast and pressing Next again does
            // not add to the results of the earlier pass.
            AddPlans = new Dictionary<string, AdPlan>();
            AddGroups = new List<AdGroupModel>();
            UpdateGroups = new List<AdGroupModel>();
            UpdateGroupsForUI = new List<AdGroupModel>();
            IgnoreGroups = new List<AdGroupModel>();
            if (IsExclude)     // 排除方式
            {
                // 获取选中的推广计划
                IEnumerable<AdPlan> selectedPlans = null;
                if (Tree != null && Tree.Count > 0)
                {
                    // The plans come back out of each checked node's Tag.
                    selectedPlans = Tree.Where(p => p.IsChecked.Value).Select(s => s.Tag as AdPlan);
                }
                if (selectedPlans == null || selectedPlans.Count() == 0)
                {
                    DialogMessageBox.Show("请先选择一个计划！", "提示信息", MessageBoxButton.OK, 300);
                    return;
                }
                var list = new List<AdGroupBatchEditUndo>();
                var groupNameDic = new Dictionary<string, bool>();
                foreach (var item in Excludes)
                {
                    // Rows with no name, status or price are skipped as blank table rows.
                    if (string.IsNullOrWhiteSpace(item.Title)
                        && string.IsNullOrWhiteSpace(item.DisplayStatusStr)
                        && item.Price == null)
                    {
                        continue;
                    }
                    // Rows with a blank name are all kept, so validation can report them as
                    // ignored; among named rows only the first of each name is kept.
                    if (string.IsNullOrWhiteSpace(item.Title))
                    {
                        list.Add(item);
                    }
                    else if (!groupNameDic.ContainsKey(item.Title))
                    {
                        list.Add(item);
                        groupNameDic.Add(item.Title, true);
                    }
                }
                // Every kept row is validated once against every checked plan; 3 plans and 4 rows
                // give 12 validations, each on its own new model.
                var total = selectedPlans.Count() * list.Count;
                if (total > 0)
                {
                    var progressBar = new CommonProgressBar(total, true, "正在处理中...");
                    progressBar.BeginProcess(() =>
                    {
                        foreach (var plan in selectedPlans)
                        {
                            foreach (var item in list)
                            {
                                var group = new AdGroupModel()
                                {
                                    Title = item.Title,
                                    DisplayStatusStr = item.DisplayStatusStr,
                                    Price = item.Price,
                                };
                                // SetAdPlanInfo ties the model to the plan, so the lookup in
                                // ValidateDataWithExclude searches within that plan.
                                group.SetAdPlanInfo(plan);
                                this.ValidateDataWithExclude(group);
                                progressBar.Value++;
                            }
                        }
                    }, true);
                    progressBar.ShowDialog();
                }
            }
            else               // 包含方式
            {
                var list = new List<AdGroupBatchEditUndo>();
                var nameSet = new HashSet<string>();
                foreach (var item in Includes)
                {
                    if (string.IsNullOrWhiteSpace(item.AdPlanTitle)
                        && string.IsNullOrWhiteSpace(item.Title)
                        && string.IsNullOrWhiteSpace(item.DisplayStatusStr)
                        && item.Price == null)
                    {
                        continue;
                    }
                    // Duplicates are detected by plan title and group name together; rows
                    // "P1","G1" and "P1","G1" become one entry, while "P1","G1" and "P2","G1" stay
                    // two.
                    var key = string.Format("{0}_{1}", item.AdPlanTitle, item.Title);
                    if (!nameSet.Contains(key))
                    {
                        nameSet.Add(key);
                        list.Add(item);
                    }
                }
                var total = list.Count;
                if (total > 0)
                {
                    var progressBar = new CommonProgressBar(total, true, "正在处理中...");
                    progressBar.BeginProcess(() =>
                    {
                        foreach (var item in list)
                        {
                            // AutoMapper copies the row's fields, including the plan title, into a
                            // group model for validation.
                            var group = AutoMapper.Mapper.Map<AdGroupModel>(item);
                            this.ValidateDataWithInclude(group);
                            progressBar.Value++;
                        }
                    }, true);
                    progressBar.ShowDialog();
                }
            }
            // The counts feed the confirm view and OnConfirm's progress total, and they come from
            // the lists the validation filled.
            AddPlanCount = AddPlans.Count;
            AddGroupCount = AddGroups.Count;
            UpdateGroupCount = UpdateGroups.Count;
            IgnoreGroupCount = IgnoreGroups.Count;
            // The list setters raise no notification, so the views are told by name here.
            RaisePropertyChanged("AddPlans");
            RaisePropertyChanged("AddGroups");
            RaisePropertyChanged("UpdateGroups");
            RaisePropertyChanged("UpdateGroupsForUI");
            RaisePropertyChanged("IgnoreGroups");
            IsShowGrid = false;
            IsShowValidate = true;
        }
        #endregion

        #region LastCmd - 上一步，返回编辑界面
        public DelegateCommand<object> LastCmd { get; private set; }
        private void OnLast(object win)
        {
            // Only the views are switched; the result lists stay until the next OnNext rebuilds
            // them.
            IsShowGrid = true;
            IsShowValidate = false;
        }
        #endregion

        #region ConfirmCmd - 将推广计划-推广组保存到数据库
        public DelegateCommand<object> ConfirmCmd { get; private set; }
        private void OnConfirm(object win)
        {
            // Includes only the parts that will be saved. With 2 new plans, 5 new groups and 3
            // updates, turning off IsUpdateGroup gives 2 + 5 + 0 = 7.
            var total = AddPlanCount + (IsAddGroup ? AddGroupCount : 0) + (IsUpdateGroup ? UpdateGroupCount : 0);
            if (total > 0)
            {
                var progressBar = new CommonProgressBar(total, true, "正在处理中...");
                progressBar.BeginProcess(async () =>
                {
                    var updateModels = new List<MaterialUpdateModel>();
                    var notifyType = MaterialNotifyType.None;
                    using (var unitOfWork = DBContext.CreateUnitOfWork())
                    {
                        var planRepository = unitOfWork.GetRepository<IAdPlanRepository>();
                        var groupRepository = unitOfWork.GetRepository<IAdGroupRepository>();
                        // 批量保存新增计划
                        if (AddPlans != null && AddPlans.Count > 0)
                        {
                            notifyType |= MaterialNotifyType.Plan;
                            foreach (var item in AddPlans.Values)
                            {
                                progressBar.Value++;
                                // Plans are validated and inserted before any group, so groups
                                // created for a new plan can take that plan's info from AddPlans.
                                AdModel.ValidatePlan(item, true);
                                await planRepository.InsertAsync(item);
                                updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Plan, MaterialOperateType.Insert, item.ID));
                            }
                        }
                        // 批量保存新增组
                        if (IsAddGroup && AddGroups != null && AddGroups.Count > 0)
                        {
                            notifyType |= MaterialNotifyType.Group;
                            foreach (var item in AddGroups)
                            {
                                progressBar.Value++;
                                // A group still without a plan id belongs to a plan created in
                                // this batch; it is found in AddPlans by title, and the group is
                                // skipped when no such entry exists.
                                if (item.AdPlanLocalID == 0)
                                {
                                    if (!AddPlans.ContainsKey(item.AdPlanTitle))
                                        continue;
                                    var plan = AddPlans[item.AdPlanTitle];
                                    item.SetAdPlanInfo(plan);
                                }
                                // The model is mapped to an AdGroup entity and validated against
                                // the plan's amount before it is inserted.
                                var group = AutoMapper.Mapper.Map<AdGroup>(item);
                                AdModel.ValidateGroup(group, item.AdPlanExpAmt, true);
                                groupRepository.Insert(group);
                                updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Group, MaterialOperateType.Insert, group.ID, false, group.AdPlanLocalID));
                            }
                        }
                        if (IsUpdateGroup && UpdateGroups != null && UpdateGroups.Count > 0)
                        {
                            notifyType |= MaterialNotifyType.Group;
                            foreach (var item in UpdateGroups)
                            {
                                progressBar.Value++;
                                // The progress value has already moved, so skipped rows still
                                // advance the bar; a row with neither price nor status has nothing
                                // to write.
                                if (item.Price == null && item.Status == null)
                                    continue;
                                var group = AutoMapper.Mapper.Map<AdGroup>(item);
                                AdModel.ValidateGroup(group, item.AdPlanExpAmt, false);
                                // The partial entity carries only keys, price, status and
                                // validation results, so UpdatePart leaves the record's other
                                // columns alone.
                                var update = new AdGroup()
                                {
                                    ID = group.ID,
                                    AdGroupID = group.AdGroupID,
                                    AdUserID = group.AdUserID,
                                    Price = group.Price,                // Price
                                    Status = group.Status,              // Status
                                    IsError = group.IsError,                  // 验证是否通过
                                    Errors = group.Errors                     // 错误信息
                                };
                                // LocalStatus is derived from the model's own state and copied
                                // onto the partial entity.
                                item.UpdateLocalStatus();
                                update.LocalStatus = (int?)item.LocalStatus;
                                groupRepository.UpdatePart(update);
                                updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Group, MaterialOperateType.Modify, group.ID, true, item.AdPlanLocalID));
                            }
                        }
                        unitOfWork.Commit();
                        planRepository.Dispose();
                        groupRepository.Dispose();
                    }
                    // The event is published only when something was saved; the flags name each
                    // saved kind, plus RefreshUI.
                    if (updateModels.Count > 0)
                    {
                        _ea.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(notifyType | MaterialNotifyType.RefreshUI, updateModels));
                    }
                }, true);
                progressBar.ShowDialog();
            }
            // The work item runs to completion before this message and the disposal below. Win
            // must be a Window, or the cast throws.
            DialogMessageBox.Show("操作已完成！", "提示信息", MessageBoxButton.OK, 300);
            this.AdPlanRepository.Dispose();
            this.AdGroupRepository.Dispose();
            ((Window)win).Close();
            this.GarbageCollect();
        }
        #endregion

        #region CancleCmd - 取消，并关闭窗口
        public DelegateCommand<object> CancleCmd { get; private set; }
        private void OnCancle(object win)
        {
            // Releases the repositories, closes the window and empties the collections, the same
            // steps that follow a confirm.
            this.AdPlanRepository.Dispose();
            this.AdGroupRepository.Dispose();
            ((Window)win).Close();
            this.GarbageCollect();
        }
        private void GarbageCollect()
        {
            // The grids, tree and three of the result lists are cleared and released before a
            // forced collection.
            Excludes?.Clear();
            Excludes = null;
            Includes?.Clear();
            Includes = null;
            Tree?.Clear();
            Tree = null;
            AddGroups?.Clear();
            AddGroups = null;
            UpdateGroups?.Clear();
            UpdateGroups = null;
            IgnoreGroups?.Clear();
            IgnoreGroups = null;
            GC.Collect();
        }
        #endregion

        #region Fucntions
        // 绑定数据
        private void BindDataAsync()
        {
            // A handler is attached to each collection before the rows are added, so every seeded
            // row is subscribed.
            Excludes = new ObservableCollectionUndo<AdGroupBatchEditUndo>();
            Excludes.CollectionChanged += Excludes_CollectionChanged;
            Includes = new ObservableCollectionUndo<AdGroupBatchEditUndo>();
            Includes.CollectionChanged += Includes_CollectionChanged;
            for (int i = 0; i < TableCount; i++)
            {
                Excludes.Add(new AdGroupBatchEditUndo());
                Includes.Add(new AdGroupBatchEditUndo());
            }
            // OnSearch is async void and returns at its first incomplete await, so the tree may
            // still be empty when the counts below are computed.
            this.OnSearch();
            this.ComputeExcludesCount();
            this.ComputeIncludesCount();
        }
        private void Excludes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (AdGroupBatchEditUndo item in e.NewItems)
                {
                    // Only added rows are subscribed, and rows removed from the collection are not
                    // unhooked here.
                    item.PropertyChanged += this.ExcludeItem_PropertyChanged;
                }
            }
        }

        // 监听推广计划标题和状态属性改变的变化
        private void ExcludeItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the three fields that ComputeExcludesCount reads trigger a recount.
            if (e.PropertyName == "Title" || e.PropertyName == "Price" || e.PropertyName == "DisplayStatusStr")
                this.ComputeExcludesCount();
        }

        // 统计排除模式有多少个有效数据
        public void ComputeExcludesCount()
        {
            // A row counts when any of its three fields is filled. With 3 such rows and 4 checked
            // plans, the display reads "3x4=12".
            var treeCount = Tree == null || Tree.Count == 0 ? 0 : Tree.Where(p => p.IsChecked.Value).Count();
            var groupCount = Excludes.Count(p => !string.IsNullOrWhiteSpace(p.Title) || !string.IsNullOrWhiteSpace(p.DisplayStatusStr) || p.Price != null);
            ExcludesDisplayCount = string.Format("{0}x{1}={2}", groupCount, treeCount, treeCount * groupCount);
        }

        private void Includes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (AdGroupBatchEditUndo item in e.NewItems)
                {
                    // Mirrors Excludes_CollectionChanged for the include grid.
                    item.PropertyChanged += this.IncludeItem_PropertyChanged;
                }
            }
        }

        // 统计需要执行操作的记录数
        private void IncludeItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The plan title is included here because include-mode rows count when it alone is
            // filled.
            if (e.PropertyName == "AdPlanTitle" || e.PropertyName == "Title" || e.PropertyName == "Price" || e.PropertyName == "DisplayStatusStr")
                this.ComputeIncludesCount();
        }

        // 统计包含模式有多少个有效数据
        public void ComputeIncludesCount()
        {
            // Unlike exclude mode, the count is not multiplied by plans, because each row names
            // its own plan.
            var total = Includes.Count(p => !string.IsNullOrWhiteSpace(p.AdPlanTitle) || !string.IsNullOrWhiteSpace(p.Title) || !string.IsNullOrWhiteSpace(p.DisplayStatusStr) || p.Price != null);
            IncludesDisplayCount = total.ToString();
        }

        // 排除方式验证数据
        private void ValidateDataWithExclude(AdGroupModel model)
        {
            long userId = Global.CurrentUser.UserId;
            // A blank name is rejected before any lookup, so no repository call is made for that
            // row.
            if (string.IsNullOrWhiteSpace(model.Title))                  // 组名为空
            {
                model.IsError = true;
                model.Errors += "推广组名称不能为空;";
                this.IgnoreGroups.Add(model);
                return;
            }
            model.AdUserID = userId;
            // Looks the group up by name, user and the plan id set on the model, so the same name
            // under two plans matches separately.
            var group = this.AdGroupRepository.Find(new AdGroupModel()
            {
                Title = model.Title,
                AdUserID = userId,
                AdPlanLocalID = model.AdPlanLocalID
            });
            if (group != null)                          // 推广组已存在
            {
                // In edit mode SetModel converts non-blank status text and rounds the price,
                // leaving null for fields the row left empty.
                this.SetModel(model, true);
                // When the conversion leaves neither a status nor a price, there is nothing to
                // change and the row is ignored.
                if (model.Status == null && model.Price == null)  // 批量添加的数据与已有的数据一样，无需保存
                {
                    model.IsError = true;
                    model.Errors += "数据无更新;";
                    this.IgnoreGroups.Add(model);
                    return;
                }
                // Only the fields the row supplied overwrite the stored record, which then goes to
                // UpdateGroups.
                if (model.Status != null)
                    group.Status = model.Status;
                if (model.Price != null)
                    group.Price = model.Price;
                this.UpdateGroups.Add(group);
                this.UpdateGroupsForUI.Add(model);
            }
            else
            {
                // A group not found is added with the defaults that SetModel applies for new
                // groups.
                this.AddGroups.Add(this.SetModel(model));
            }
        }

        // 包含方式验证数据
        private void ValidateDataWithInclude(AdGroupModel model)
        {
            long userId = Global.CurrentUser.UserId;
            // The plan title is checked before the group name, so a row missing both gets only the
            // plan error.
            if (string.IsNullOrWhiteSpace(model.AdPlanTitle))              // 计划名为空
            {
                model.IsError = true;
                model.Errors += "推广计划名称不能为空;";
                this.IgnoreGroups.Add(model);
                return;
            }
            if (string.IsNullOrWhiteSpace(model.Title))                  // 组名为空
            {
                model.IsError = true;
                model.Errors += "推广组名称不能为空;";
                this.IgnoreGroups.Add(model);
                return;
            }
            model.AdUserID = userId;
            // 验证新增推广计划
            if (this.AddPlans.ContainsKey(model.AdPlanTitle))
            {
                this.AddGroups.Add(this.SetModel(model));
                return;
            }
            AdPlan plan = null;
            // The cache is checked before the repository, so a title found once is not queried
            // again.
            if (planDic.ContainsKey(model.AdPlanTitle))
            {
                plan = planDic[model.AdPlanTitle];
            }
            else
            {
                plan = this.AdPlanRepository.Find(new AdPlan()
                {
                    AdUserID = userId,
                    Title = model.AdPlanTitle,
                });
                if (plan != null)
                {
                    planDic.Add(model.AdPlanTitle, plan);
                }
            }
            // An unknown plan is created with its title, Status 1 and the New local state. Its
            // group gets no plan id here, which is the case OnConfirm resolves through AddPlans.
            if (plan == null)    // 计划不存在
            {
                var newPlan = new AdPlan()
                {
                    Title = model.AdPlanTitle,
                    Status = 1,
                    LocalStatus = (int)LocalOperateState.New,
                    AdUserID = userId,
                };
                this.AddPlans.Add(newPlan.Title, newPlan);
                this.AddGroups.Add(this.SetModel(model));
            }
            else
            {
                // !校验计划类型
                if (plan.Type == (int)PlanType.DynamicGoodsPlan)
                {
                    // Plans of the dynamic goods type reject these groups, and the row is ignored
                    // with that reason.
                    model.IsError = true;
                    model.Errors += "商品计划不能添加普通组;";
                    this.IgnoreGroups.Add(model);
                    return;
                }
                // The plan info is copied onto the model so the group lookup and OnConfirm use
                // this plan's id.
                model.SetAdPlanInfo(plan);
                // 检查推广组是否已经存在
                var group = this.AdGroupRepository.Find(new AdGroupModel()
                {
                    Title = model.Title,
                    AdUserID = userId,
                    AdPlanLocalID = plan.ID
                });
                // From here on the logic matches the existing-group and new-group branches of
                // ValidateDataWithExclude.
                if (group != null)                          // 推广组已存在
                {
                    this.SetModel(model, true);
                    if (model.Status == null && model.Price == null)  // 批量添加的数据与已有的数据一样，无需保存
                    {
                        model.IsError = true;
                        model.Errors += "数据无更新;";
                        this.IgnoreGroups.Add(model);
                        return;
                    }
                    if (model.Status != null)
                        group.Status = model.Status;
                    if (model.Price != null)
                        group.Price = model.Price;
                    this.UpdateGroups.Add(group);
                    this.UpdateGroupsForUI.Add(model);
                }
                else
                {
                    this.AddGroups.Add(this.SetModel(model));
                }
            }
        }
        /// <summary>
        /// Returns the same instance it changes, so callers can add the result to a list directly.
        /// </summary>
        private AdGroupModel SetModel(AdGroupModel model, bool isEdit = false)
        {
            if (isEdit)
            {
                // Blank status text is left alone, so Status stays null and the row does not
                // change the stored status.
                if (!string.IsNullOrWhiteSpace(model.DisplayStatusStr))
                    model.Status = (EnableState?)AdModel.ConvertToStatus(model.DisplayStatusStr);
                // Rounds to two places away from zero; 1.005 becomes 1.01.
                if (model.Price != null)
                    model.Price = Math.Round(model.Price.Value, 2, MidpointRounding.AwayFromZero);
            }
            else
            {
                // New groups are enabled unless the status text equals the pause literal exactly.
                model.Status = model.DisplayStatusStr == "暂停" ? EnableState.Pause : EnableState.Enable;
                // A new group with no price gets 0.3; otherwise the price is rounded as in edit
                // mode, so 0.125 becomes 0.13.
                model.Price = model.Price == null ? 0.3m : Math.Round(model.Price.Value, 2, MidpointRounding.AwayFromZero);
            }
            return model;
        }
        #endregion
    }
}

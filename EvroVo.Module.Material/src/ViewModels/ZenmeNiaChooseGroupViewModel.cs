/*
 * Shows a dialog that lists plans and their ad groups as a checkable tree, keeps a select-all flag
 * and the confirm button in step with the checks, and on confirm copies the checked groups into
 * SelectGroups. Search, the filter command and the device filter command all end in OnSearch,
 * which rebuilds Tree from the repository and subscribes to each node's change events.
 * TreeNode_PropertyChanged updates IsSelectAll and IsExecute as nodes are checked or unchecked.
 * When PlanID is set, Confirm reads the top-level nodes as groups; otherwise it reads the children
 * of each top-level node. Callers read SelectGroups and ExitMode after the window closes.
 */
using EvroVo.Common.Utils;
using static EvroVo.Domain.Data.DBContext;
using EvroVo.Domain.Models;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// 凤巢计划选择 创意组
    /// </summary>
    public class ZenmeNiaChooseGroupViewModel : BindableBase
    {
        private ObservableCollection<Node> _Tree;
        public bool IsShowDashed
        {
            get
            {
                // Has no change notification, and IsCanShowDevice and IsShowFilter are plain
                // auto-properties, so both should be set before the view binds.
                return IsCanShowDevice || IsShowFilter;
            }
        }

        /// <summary>
        /// 是否能展示设备备份
        /// </summary>
        public bool IsCanShowDevice { get; set; }
        /// <summary>
        /// 添加移动列标记按钮之前使用
        /// </summary>
        public bool IsShowDevice
        {
            get
            {
                // Is false when the device option is disabled or no user is logged in; otherwise
                // it needs the user's PlanDeviceType to equal 3.
                return IsCanShowDevice && Global.CurrentUser != null && Global.CurrentUser.PlanDeviceType == 3;
            }
        }
        /// <summary>
        /// 是否显示过滤
        /// </summary>
        public bool IsShowFilter { get; set; }

        /// <summary>
        /// 树
        /// </summary>
        public ObservableCollection<Node> Tree
        {
            get { return _Tree; }
            private set { SetProperty(ref _Tree, value); }
        }

        private bool _IsSelectAll;
        /// <summary>
        /// 是否全选
        /// </summary>
        public bool IsSelectAll
        {
            get { return _IsSelectAll; }
            set
            {
                SetProperty(ref _IsSelectAll, value);
                // Only top-level nodes are set here, and each node's own IsChecked change then
                // reaches TreeNode_PropertyChanged.
                if (Tree != null && Tree.Count > 0)
                {
                    foreach (var node in Tree)
                    {
                        node.IsChecked = value;
                    }
                }
            }
        }

        /// <summary>
        /// Confirm appends the checked groups here, on both the confirm and the cancel path.
        /// </summary>
        public List<AdGroupModel> SelectGroups { get; set; } = new List<AdGroupModel>();
        /// <summary>
        /// 退出方式
        /// </summary>
        public DialogExitMode ExitMode = DialogExitMode.Cancel;

        private string _SearchKey;
        /// <summary>
        /// 搜索关键词
        /// </summary>
        public string SearchKey
        {
            get
            {
                return _SearchKey;
            }
            set
            {
                value = CommonHelper.TrimNull(value);
                SetProperty(ref _SearchKey, value);
            }
        }
        /// <summary>
        /// 设备类型
        /// </summary>
        public ReleaseDeviceType? DeviceType { get; set; }
        /// <summary>
        /// 凤巢 创意类型
        /// </summary>
        public ZenmeNiaTypeWithoutAll? ZenmeNiaType { get; set; }
        /// <summary>
        /// 凤巢 设备类型
        /// </summary>
        public ZenmeNiaDeviceType? ZenmeNiaDevice { get; set; }
        /// <summary>
        /// 计划 Id
        /// </summary>
        public long? PlanID { get; set; }

        /// <summary>
        /// Tri-state filter value that OnFilter stores and OnSearch passes to the repository; null
        /// is passed through as is.
        /// </summary>
        private bool? filter;
        /// <summary>
        /// 是否执行确定命令
        /// </summary>
        public bool IsExecute { get; set; }

        /// <summary>
        /// 搜索命令
        /// </summary>
        public DelegateCommand SearchCmd { get; private set; }
        private DelegateCommand<object> confirmCmd;
        /// <summary>
        /// 确定命令
        /// </summary>
        public DelegateCommand<object> ConfirmCmd
        {
            get { return confirmCmd; }
            set { confirmCmd = value; }
        }
        private DelegateCommand<object> cancelCmd;
        /// <summary>
        /// 取消命令
        /// </summary>
        public DelegateCommand<object> CancelCmd
        {
            get { return cancelCmd; }
            set { cancelCmd = value; }
        }

        /// <summary>
        /// 过滤命令
        /// </summary>
        public ICommand FilterCmd { get; set; }

        /// <summary>
        /// 过滤命令
        /// </summary>
        public ICommand FilterDeviceCmd { get; set; }

        public ZenmeNiaChooseGroupViewModel(long? planId = null)
        {
            this.PlanID = planId;
            SearchCmd = new DelegateCommand(OnSearch);
            // Cancel reuses Confirm with isCancel set: it still gathers checked groups and closes
            // the window, but records Cancel.
            CancelCmd = new DelegateCommand<object>(w => Confirm(w, true));
            ConfirmCmd = new DelegateCommand<object>(w => Confirm(w), t => IsExecute);
            // The command parameter must be a bool or null, because the command is typed
            // DelegateCommand<bool?>.
            FilterCmd = new DelegateCommand<bool?>(OnFilter);
            FilterDeviceCmd = new DelegateCommand<bool?>(OnDeviceFilter);
        }
        /// <summary>
        /// 过滤func
        /// </summary>
        public virtual void OnFilter(bool? filter)
        {
            this.filter = filter;
            OnSearch();
        }

        /// <summary>
        /// 过滤func
        /// </summary>
        public virtual void OnDeviceFilter(bool? filter)
        {
            // Maps the tri-state parameter to a device type: null clears it, true selects
            // PCAndMobile, and false selects Mobile. The query is then rerun.
            if (filter == null)
            {
                DeviceType = null;
            }
            else if (filter == true)
            {
                DeviceType = ReleaseDeviceType.PCAndMobile;
            }
            else if (filter == false)
            {
                DeviceType = ReleaseDeviceType.Mobile;
            }
            OnSearch();
        }
        private void Confirm(object wnd, bool isCancel = false)
        {
            if (Tree != null && Tree.Count > 0)
            {
                // With a fixed plan, the top-level nodes are the groups themselves. Without one,
                // the top-level nodes are plans and the groups sit one level down.
                if (PlanID != null)
                {
                    foreach (var node in Tree)
                    {
                        if (node.IsChecked != null && node.IsChecked == true)
                        {
                            // Tag is read dynamically, so its members are resolved at runtime, and
                            // a missing member throws a RuntimeBinderException at this point.
                            dynamic t = node.Tag;
                            this.SelectGroups.Add(new AdGroupModel
                            {
                                AdPlanLocalID = t.AdPlanLocalID,
                                AdPlanID = t.AdPlanID,
                                AdPlanTitle = t.AdPlanTitle,
                                AdPlanDevice = (ReleaseDeviceType?)t.Device,
                                AdPlanExpAmt = t.ExpAmt,
                                ID = t.AdGroupLocalID,
                                AdGroupID = t.AdGroupID,
                                Title = t.AdGroupTitle,
                            });
                        }
                    }
                }
                else
                {
                    foreach (var node in Tree)
                    {
                        if (node.Children != null && node.Children.Count > 0)
                        {
                            foreach (var item in node.Children)
                            {
                                if (item.IsChecked != null && item.IsChecked == true)
                                {
                                    dynamic t = item.Tag;
                                    this.SelectGroups.Add(new AdGroupModel
                                    {
                                        AdPlanLocalID = t.AdPlanLocalID,
                                        AdPlanID = t.AdPlanID,
                                        AdPlanTitle = t.AdPlanTitle,
                                        AdPlanDevice = (ReleaseDeviceType?)t.Device,
                                        AdPlanExpAmt = t.ExpAmt,
                                        ID = t.AdGroupLocalID,
                                        AdGroupID = t.AdGroupID,
                                        Title = t.AdGroupTitle,
                                    });
                                }
                            }
                        }
                    }
                }
            }

            // The window arrives as the command parameter. Any other object skips the close, but
            // ExitMode is still set.
            var wndTemp = wnd as Window;
            if (wndTemp != null)
            {
                wndTemp.Close();
            }
            // Set after Close returns, so handlers of the window's Closing or Closed events, which
            // run inside Close, still see the earlier value.
            ExitMode = isCancel ? DialogExitMode.Cancel : DialogExitMode.Confirm;
        }

        /// <summary>
        /// 搜索命令
        /// </summary>
        public void OnSearch()
        {
            // The search key, plan, device type, tri-state filter, type and device all come from
            // current view-model state, so any of them can change the result set.
            var list = PlanRepository.GetPlanAndGroupsForZenmeNia(Global.CurrentUser.UserId, SearchKey, PlanID, DeviceType, this.filter, this.ZenmeNiaType, this.ZenmeNiaDevice);
            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    // Handlers are attached to top-level nodes and to one level of children only,
                    // which matches the two levels that Confirm reads.
                    item.PropertyChanged += TreeNode_PropertyChanged;
                    if (item.Children != null && item.Children.Count > 0)
                    {
                        foreach (var sitem in item.Children)
                        {
                            sitem.PropertyChanged += TreeNode_PropertyChanged;
                        }
                    }
                }
            }
            Tree = list;
            // Going through the property setter also sets IsChecked to false on each new top-level
            // node and clears the select-all box.
            IsSelectAll = false;
        }
        private void TreeNode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var node = sender as Node;
            if (e.PropertyName == nameof(Node.IsChecked))
            {
                if (node.IsChecked == true)
                {
                    // The first checked node enables the confirm button.
                    if (!IsExecute)
                    {
                        IsExecute = true;
                        ConfirmCmd.RaiseCanExecuteChanged();
                    }
                    // The handler returns as soon as one parent with children is not fully
                    // checked. Without a fixed plan, parents without children are ignored when
                    // deciding select-all.
                    if (!_IsSelectAll)
                    {
                        foreach (var it in Tree)
                        {
                            // Example without a plan: the tree holds A with children and B with
                            // none. Once A is checked, B is skipped and the loop ends, so
                            // select-all becomes true.
                            if (PlanID != null || it.HasChildren)
                            {
                                if (it.IsChecked == null || it.IsChecked == false)
                                    return;
                            }
                        }
                        // Writes the backing field and raises the notification itself, because the
                        // setter would push the value back onto every node.
                        _IsSelectAll = true;
                        this.RaisePropertyChanged(nameof(IsSelectAll));
                    }
                }
                else if (node.IsChecked == false)
                {
                    // Any uncheck clears select-all.
                    if (IsSelectAll)
                    {
                        _IsSelectAll = false;
                        this.RaisePropertyChanged(nameof(IsSelectAll));
                    }
                    if (IsExecute)
                    {
                        // Confirm stays enabled while any top-level node is checked or partly
                        // checked (null). Only when every top-level node is false does it become
                        // disabled.
                        foreach (var it in Tree)
                        {
                            if (it.IsChecked == null || it.IsChecked == true)
                            {
                                return;
                            }
                        }

                        IsExecute = false;
                        ConfirmCmd.RaiseCanExecuteChanged();
                    }
                }
            }
        }
    }
}

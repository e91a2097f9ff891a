/*
 * Backs the dialog that picks a paste target in the current account: a plan, or with isChooseGroup
 * a group. The choice comes from a tree of plans and groups loaded from the local database and
 * filtered by SearchKey. Confirm is enabled only for a node of the required kind. Both buttons
 * record ExitMode and close the window passed as the command parameter, after which the caller
 * reads ExitMode and SelectedNode.
 */
using EvroVo.Common.Utils;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using System.Windows;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// 选择粘贴的目标：当前账户的推广计划（粘贴推广组时）或推广组（粘贴关键词、创意时）
    /// </summary>
    public class ChooseGroupViewModel : BindableBase
    {
        private ObservableCollection<Node> _Tree;
        private Node _SelectedNode;
        private string _SearchKey;

        /// <summary>
        /// Stays Cancel unless Confirm ran, so closing the window any other way reads as a cancel.
        /// </summary>
        public DialogExitMode ExitMode = DialogExitMode.Cancel;

        /// <summary>
        /// isChooseGroup: a group must be chosen (the tree lists plans with their groups);
        /// otherwise a plan.
        /// </summary>
        public ChooseGroupViewModel(bool isChooseGroup)
        {
            IsChooseGroup = isChooseGroup;
            SearchCmd = new DelegateCommand(OnSearch);
            ConfirmCmd = new DelegateCommand<object>(OnConfirm, w => IsSelectionValid);
            CancelCmd = new DelegateCommand<object>(OnCancel);
            // The first load runs with no search key.
            OnSearch();
        }

        public bool IsChooseGroup { get; private set; }

        public ObservableCollection<Node> Tree
        {
            get { return _Tree; }
            private set { SetProperty(ref _Tree, value); }
        }

        /// <summary>
        /// The tree's selected node: a plan node, or a group node under its plan.
        /// </summary>
        public Node SelectedNode
        {
            get { return _SelectedNode; }
            // Re-evaluates Confirm's enabled state on every selection change.
            set { SetProperty(ref _SelectedNode, value); ConfirmCmd?.RaiseCanExecuteChanged(); }
        }

        public string SearchKey
        {
            get { return _SearchKey; }
            set { SetProperty(ref _SearchKey, CommonHelper.TrimNull(value)); }
        }

        /// <summary>
        /// A group node has its plan as parent; a plan node has none.
        /// </summary>
        public bool IsSelectionValid => SelectedNode != null && (IsChooseGroup ? SelectedNode.Parent != null : SelectedNode.Parent == null);

        public DelegateCommand SearchCmd { get; private set; }
        public DelegateCommand<object> ConfirmCmd { get; private set; }
        public DelegateCommand<object> CancelCmd { get; private set; }

        private void OnSearch()
        {
            // A node from the old tree is not kept as the selection.
            SelectedNode = null;
            if (Global.CurrentUser == null)
            {
                Tree = new ObservableCollection<Node>();
                return;
            }
            using (var repository = DBContext.GetRepository<IAdPlanRepository>())
            {
                // A null result becomes an empty tree, the same as having no current account.
                Tree = repository.GetPlanAndGroups(Global.CurrentUser.UserId, SearchKey, null, IsChooseGroup) ?? new ObservableCollection<Node>();
            }
        }

        private void OnConfirm(object win)
        {
            // Repeats the enabled check for callers that execute the command directly.
            if (!IsSelectionValid)
            {
                return;
            }
            ExitMode = DialogExitMode.Confirm;
            (win as Window)?.Close();
        }

        private void OnCancel(object win)
        {
            ExitMode = DialogExitMode.Cancel;
            (win as Window)?.Close();
        }
    }
}

/*
 * View model for an area-picking dialog: it loads the region tree from the area repository and
 * shows the root's children as the list. It marks the node whose id was passed in, and on confirm
 * it takes the first checked node it finds as SelectedNode. Result records OK or Cancel before the
 * window passed as the command parameter is closed, so the caller can read it afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Commands;
using Prism.Mvvm;
using EvroVo.Domain.Data;
using EvroVo.Domain.Models;
using System.Windows;

namespace EvroVo.Module.Material.ViewModels
{
    public class AreaSelectViewModel : BindableBase
    {
        public MessageBoxResult Result { get; private set; }
        public Node RootNode { get; set; }
        public IEnumerable<Node> SubNodes { get; set; }
        /// <summary>
        /// Starts as a stub holding only the ID. If no checked node is found on confirm, the stub
        /// stays and the caller gets the original id back.
        /// </summary>
        public Node SelectedNode { get; set; }

        public AreaSelectViewModel(long id)
        {
            // 这里需要传过来打开界面时，已选中的id
            SelectedNode = new Node { ID = id };


            ConfirmCmd = new DelegateCommand<object>(OnConfirm);
            CancleCmd = new DelegateCommand<object>(OnCancle);

            BindData();
        }

        public DelegateCommand<object> ConfirmCmd { get; private set; }
        private void OnConfirm(object win)
        {
            // Set before Close so the value is already in place when the dialog's owner resumes.
            Result = MessageBoxResult.OK;
            //需要返回选中的省、市、县的id
            SetSelectedNode();
            ((Window)win).Close();
        }

        public DelegateCommand<object> CancleCmd { get; set; }
        private void OnCancle(object win)
        {
            Result = MessageBoxResult.Cancel;
            ((Window)win).Close();
        }

        private void BindData()
        {
            // First() throws if the repository returns no regions.
            var regions = DBContext.GetRepository<IAreaRepository>(null).GetRegions(false, false);
            //全国上级 
            RootNode = regions.First();
            //全国的下级
            SubNodes = RootNode.Children;
            //数据绑定
            RootNode.InitializeRoot(RootNode, true);
            InitSelected();
        }

        private void InitSelected()
        {
            // An id of 0 means nothing was preselected, so no node is checked.
            if (SelectedNode == null || SelectedNode.ID == 0) return;
            // Only the two levels below each SubNodes entry are searched, so a match at the
            // SubNodes level itself is never checked.
            foreach (var child in SubNodes)
            {
                foreach (var item in child.Children)
                {
                    if (item.ID == SelectedNode.ID)
                    {
                        item.IsChecked = true;
                        return;
                    }
                    foreach (var subItem in item.Children)
                    {
                        if (subItem.ID == SelectedNode.ID)
                        {
                            subItem.IsChecked = true;
                            return;
                        }
                    }
                }
            }
        }

        private void SetSelectedNode()
        {
            foreach (var child in SubNodes)
            {
                foreach (var item in child.Children)
                {
                    // A null IsChecked is skipped. A checked node at this level wins over any
                    // checked child beneath it.
                    if (item.IsChecked != null)
                    {
                        if (item.IsChecked.Value)
                        {
                            SelectedNode = item;
                            return;
                        }
                        
                    }
                    foreach (var subItem in item.Children)
                    {
                        if (subItem.IsChecked != null)
                        {
                            if (subItem.IsChecked.Value)
                            {
                                SelectedNode = subItem;
                                return;
                            }
                        }
                    }
                }
            }
        }
    }
}

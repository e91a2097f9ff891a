/*
 * Models a checkable, editable tree node whose check and area-ratio state flow both down to
 * children and up to the parent. Setting IsChecked or AreaRatio pushes the value into the children
 * through SetIsChecked or SetAreaRatio, then makes the parent re-derive its own value from its
 * children. A parent therefore shows true, false or null (mixed) for checks, and a shared or mixed
 * text for ratios. The _isRaisingEvent flag is shared by these calls and events to block re-entry.
 * Initialize or InitializeRoot must run after Children is filled, so that Parent, Root and
 * IsSingleCheck are set before any propagation.
 */
using Prism.Mvvm;
using EvroVo.Controls.Virtualize;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Commands;
using System.Collections;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// a node, with a string description and 0 or more children
    /// </summary>
    public class Node : BindableBase, IMaterialModel, ITreeViewItemModel
    {
        #region RealTree

        /// <summary>
        /// Set on every descendant by InitializeRoot, which leaves the root's own Root unassigned.
        /// OnEdit and single-check mode reach the whole tree through it.
        /// </summary>
        public Node Root { get; set; }

        private Node _parent;
        /// <summary>
        /// The setter raises no change notice. Initialize and InitializeRoot write _parent
        /// directly.
        /// </summary>
        public Node Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        public long ID { get; set; }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public ObservableCollection<Node> Children { get; set; }
        public object Tag { get; set; }

        /// <summary>
        /// Returns false for a null Children as well as an empty one. Adding to Children raises no
        /// notice for this property, so SetAreaRatio and UpdateHasChidrenChanged raise it.
        /// </summary>
        public bool HasChildren
        {
            get
            {
                if (this.Children == null || this.Children.Count == 0)
                    return false;
                else
                    return true;
            }
        }

        public bool HasParent
        {
            get { return Parent != null; }
        }

        /// <summary>
        /// When true, checking this node while children updates are off first clears every checked
        /// node under Root, so one node stays checked.
        /// </summary>
        public bool IsSingleCheck
        {
            get;
            set;
        }

        /// <summary>
        /// Holds one of three things: a one-decimal text from "1.0" to "10.0", an empty string for
        /// a parent with no checked children, or the mixed marker written by UpdateParentAreaRatio.
        /// </summary>
        private string _areaRatio = "1.0";
        /// <summary>
        ///  区域比例,范围为 1-10，值保存到数据库时，值已经乘以10了，保存到数据库的值，范围是1-100 所以计算的时候需要除10
        /// </summary>
        public string AreaRatio
        {
            get { return _areaRatio; }
            set
            {
                // After validating, pushing to children and rechecking the parent,
                // UpdateParentAreaRatio re-derives the text from the checked children. A parent
                // with no checked children therefore ends up with an empty string.
                SetAreaRatio(value, this.UpdateChildren, this.UpdateParent);
                UpdateParentAreaRatio();
            }
        }

        public DelegateCommand EditCmd { get; private set; }

        public Node()
        {
            this.Children = new ObservableCollection<Node>();
            this.EditCmd = new DelegateCommand(OnEdit);
        }

        /// <summary>
        /// Clears IsEditing across the tree starting at Root, or at this node when Root is null,
        /// then marks only this node as editing.
        /// </summary>
        private void OnEdit()
        {
            if (this.Root != null)
            {
                this.Root.ClearAllEditingStates();
            }
            else
            {
                this.ClearAllEditingStates();
            }
            this.IsEditing = true;
            this.RaisePropertyChanged(nameof(IsEditing));
        }

        /// <summary>
        /// Depth-first recursion that resets this node and every descendant.
        /// </summary>
        public void ClearAllEditingStates()
        {
            this.IsEditing = false;
            this.RaisePropertyChanged(nameof(IsEditing));
            foreach (Node item in this.Children)
            {
                item.ClearAllEditingStates();
            }
        }

        /// <summary>
        /// Last text that parsed. An unparsable input falls back to it, or to "1.0" before anything
        /// has parsed.
        /// </summary>
        private string _previousAreaRatio;

        /// <summary>
        /// Example: "12.34" rounds to 12.3 and clamps to "10.0". "0.45" rounds away from zero to
        /// 0.5 and clamps to "1.0". "3.25" becomes "3.3", and "abc" restores the last valid text.
        /// Input equal to the stored text returns early with no notices.
        /// </summary>
        private void SetAreaRatio(string value, bool updateChildren, bool updateParent)
        {
            #region 检查数据的合法性

            if (_areaRatio == value)
            {
                return;
            }

            decimal areaRatio;

            if (decimal.TryParse(value, out areaRatio))
            {
                areaRatio = Math.Round(areaRatio, 1, MidpointRounding.AwayFromZero);
                if (areaRatio > 10)
                {
                    _areaRatio = "10.0";
                }
                else if (areaRatio < 1)
                {
                    _areaRatio = "1.0";
                }
                else
                {
                    _areaRatio = areaRatio.ToString("0.0");
                }
                _previousAreaRatio = _areaRatio;
            }
            else
            {
                _areaRatio = _previousAreaRatio == null ? "1.0" : _previousAreaRatio;
            }

            #endregion 检查数据的合法性

            #region 点击节点需要通知所有的子节点同步修改

            // Children get the raw input, not the clamped text, and each clamps it the same way.
            // updateParent is false, so they do not call back into this node mid-update.
            if (updateChildren && this.Children.Count > 0)
            {
                foreach (var node in this.Children)
                {
                    node.SetAreaRatio(value, true, false);
                }
            }

            #endregion 点击节点需要通知所有的子节点同步修改

            #region 点击节点需要通知父节点重新检查数据值的一致性

            // The parent adopts a value only when all its children agree. That call passes
            // updateParent true, so agreement climbs toward the root.
            if (updateParent && this.Parent != null)
            {
                this.Parent.VerifyDataConsistency();
            }

            #endregion 点击节点需要通知父节点重新检查数据值的一致性

            #region 点击节点需要通知旁系节点重新检查数据一致性

            // A node whose Tag is the int 3 also makes its parent recompute its ratio from its
            // checked children.
            if (updateParent && this.Parent != null)
            {
                var value1 = this.Tag;
                if (value1 is int)
                {
                    int tag = (int)value1;
                    if (tag == 3)
                    {
                        Parent.UpdateParentAreaRatio();
                    }
                }
            }

            #endregion 点击节点需要通知旁系节点重新检查数据一致性

            // The parent is notified too, since the calls above may have changed its ratio.
            RaisePropertyChanged(nameof(AreaRatio));
            RaisePropertyChanged(nameof(HasChildren));
            this.Parent?.RaisePropertyChanged(nameof(AreaRatio));
        }

        /// <summary>
        /// 获取选中的子节点个数
        /// </summary>
        public int SelectedChildrenCount
        {
            get
            {
                return this.Children.Count(child => child.IsChecked == true);
            }
        }

        /// <summary>
        /// 获取节点子节点总个数
        /// </summary>
        public int TotalChildrenCount
        {
            get
            {
                return this.Children.Count;
            }
        }

        private bool isEditing;
        public bool IsEditing
        {
            get { return isEditing; }
            set { SetProperty(ref isEditing, value); RaisePropertyChanged(nameof(IsEditing)); }
        }

        /// <summary>
        /// 验证数据的一致性, parentAreaRatio 应该只针对创意进行校验
        /// </summary>
        private void VerifyDataConsistency()
        {
            int count = this.Children.Count;
            if (count == 0)
            {
                return;
            }

            // Compares stored texts. When every child matches the first, this node takes that text
            // without pushing it back down, and passes the check on to its own parent.
            var firstChildData = this.Children[0].AreaRatio;
            //循环遍历所有的孩子节点
            if (this.Children.All(c => object.Equals(c.AreaRatio, firstChildData)))
            {
                SetAreaRatio(firstChildData, false, true);
            }
        }

        public void UpdateHasChidrenChanged()
        {
            RaisePropertyChanged(nameof(HasChildren));
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Initialize()
        {
            // Only links Parent down the tree. Unlike InitializeRoot, it leaves Root and
            // IsSingleCheck untouched and derives no ratios.
            foreach (var child in this.Children)
            {
                child._parent = this;
                child.Initialize(); //递归调用初始化孩子节点
            }
        }

        /// <summary>
        /// 初始化RootNode节点子孙节点
        /// </summary>
        public void InitializeRoot(Node root,bool isSingleCheck)
        {
            // Children are initialised before this node's UpdateParentAreaRatio runs, so ratios
            // are derived bottom-up from the leaves to the root.
            foreach (var child in this.Children)
            {
                child._parent = this; //设置父节点
                child.IsSingleCheck = isSingleCheck;//设置是否是单选节点
                child.Root = root;
                child.InitializeRoot(root,isSingleCheck); //递归调用初始化孩子节点
            }

            UpdateParentAreaRatio();
        }

        /// <summary>
        /// null means the children's states are mixed.
        /// </summary>
        private bool? _isChecked = false;

        /// <summary>
        ///  获取或设置节点是否选中
        /// </summary>
        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                // Ignores assignments made while this node is already propagating, such as a
                // binding echoing the value back during SetIsChecked.
                if (_isRaisingEvent)
                {
                    return;
                }
                _isRaisingEvent = true;
                SetIsChecked(value, UpdateChildren, UpdateParent);
                _isRaisingEvent = false;
                RaiseCheckedChange();
            }
        }

        /// <summary>
        /// 是否更新孩子节点,给checkbox使用
        /// </summary>
        public bool UpdateChildren { get; set; } = true;

        /// <summary>
        /// 是否更新父亲节点,给checkbox使用
        /// </summary>
        public bool UpdateParent { get; set; } = true;

        private bool isExpanded;
        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set { SetProperty(ref isExpanded, value); }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set { SetProperty(ref isSelected, value); }
        }

        /// <summary>
        /// Explicit interface members expose the same children and parent to the tree control's
        /// model interface.
        /// </summary>
        IEnumerable<ITreeViewItemModel> ITreeViewItemModel.Children => Children;
        ITreeViewItemModel ITreeViewItemModel.Parent => Parent;

        /// <summary>
        /// Depth found by walking Parent links: 0 for a node with no parent, 1 for its children,
        /// and so on.
        /// </summary>
        public int Hierarchy
        {
            get
            {
                int h = 0;
                ITreeViewItemModel node = this.Parent;
                while (node != null)
                {
                    node = node.Parent;
                    h++;
                }

                return h;
            }
        }

        #region SetIsChecked

        /// <summary>
        /// Does nothing for a node without children. Only checked children count, and none checked
        /// gives an empty string. Example: checked children at "2.0" and "2.0" give "2.0", while
        /// "2.0" and "3.5" give the mixed marker. The field is written directly, so nothing is
        /// clamped or propagated.
        /// </summary>
        public void UpdateParentAreaRatio()
        {
            if (!this.HasChildren)
            {
                return;
            }
            List<Node> nodes = Children.Where(child => child.IsChecked == true).ToList();
            if (!nodes.Any())
            {
                _areaRatio = string.Empty;
                RaisePropertyChanged(nameof(AreaRatio));
                return;
            };

            string firstSelectedChildAreaRatio = nodes[0].AreaRatio;
            if (nodes.All(c => c.AreaRatio == firstSelectedChildAreaRatio))
            {
                _areaRatio = firstSelectedChildAreaRatio;
            }
            else
            {
                _areaRatio = "<各异>";
            }
            RaisePropertyChanged(nameof(AreaRatio));
        }

        /// <summary>
        /// Returns early on an equal value, which also ends the back-and-forth between a parent's
        /// VerifyCheckState and its children.
        /// </summary>
        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (value == _isChecked)
            {
                return;
            }

            _isChecked = value;

            #region 点击节点需要通知所有的子节点同步修改

            // A null (mixed) value is never pushed down; only true or false reach the children.
            if (_isChecked.HasValue)
            {

                if (updateChildren)
                {
                    foreach (Node child in Children)
                    {
                        // Setting each child's flag suppresses that child's CheckedChange event
                        // and VerifyCheckState during the cascade.
                        child._isRaisingEvent = true;
                        child.SetIsChecked(_isChecked, true, false);
                        child._isRaisingEvent = false;
                    }
                }
                else
                {
                    // With children updates off, checking a single-check node first unchecks every
                    // node below Root, including this one. The next lines then restore this node's
                    // own value.
                    if (_isChecked.Value == true && this.Root != null)
                    {
                        if (IsSingleCheck)
                        {
                            this.Root.SetUncheck();
                            _isChecked = value;
                        }
                    }
                }
            }

            #endregion 点击节点需要通知所有的子节点同步修改

            #region 点击节点需要通知父节点重新检查IsChecked的状态值

            // The parent re-derives its state from all of its children after this change.
            if (updateParent && _parent != null)
            {
                _parent.VerifyCheckState();
            }

            #endregion 点击节点需要通知父节点重新检查IsChecked的状态值

            RaisePropertyChanged(nameof(IsChecked));
            RaiseCheckedChange();

            // With an int Tag of 3, the parent recomputes its ratio. With a Tag of 2, this node
            // recomputes its own ratio and clears editing across the parent's subtree.
            var value1 = this.Tag;
            if (value1 is int)
            {
                int tag = (int)value1;
                if (tag == 3)
                {
                    Parent.UpdateParentAreaRatio();
                }
            }

            value1 = this.Tag;
            if (value1 is int)
            {
                int tag = (int)value1;
                if (tag == 2)
                {
                    this.UpdateParentAreaRatio();

                    this.Parent.ClearAllEditingStates();
                }
            }
        }

        /// <summary>
        /// 验证当前节点的IsChecked的状态
        /// </summary>
        private void VerifyCheckState()
        {
            // Skips while this node is mid-update, such as while its parent's cascade is setting
            // it.
            if (_isRaisingEvent)
            {
                return;
            }

            // Example: children true and true give true; true and false give null. The result is
            // applied with children updates off and parent updates on, so it climbs to the root.
            bool? state = null;
            for (int i = 0; i < this.Children.Count; i++)
            {
                bool? current = Children[i].IsChecked;
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }
            _isRaisingEvent = true;
            SetIsChecked(state, false, true);
            _isRaisingEvent = false;
        }

        /// <summary>
        /// 设置下属节点全部为
        /// </summary>
        private void SetUncheck()
        {
            // Writes the field directly and raises only the property notice, so there is no
            // propagation, parent check or CheckedChange. Children in the null (mixed) state stay
            // null.
            foreach (var child in Children)
            {

                if (child.IsChecked.HasValue)
                {
                    if (child.IsChecked.Value == true)
                    {
                        child._isChecked = false;
                        child.RaisePropertyChanged(nameof(IsChecked));
                    }
                }

                child.SetUncheck();
            }
        }

        #endregion SetIsChecked

        /// <summary>
        /// Raised by RaiseCheckedChange after a check change made outside a cascade.
        /// </summary>
        public event EventHandler CheckedChange;

        #endregion RealTree

        /// <summary>
        /// 引发IsChecked变化事件
        /// </summary>
        protected void RaiseCheckedChange()
        {
            // Shares the re-entry flag with the check logic, so handlers that set IsChecked during
            // this event are ignored.
            if (_isRaisingEvent)
            {
                return;
            }
            _isRaisingEvent = true;
            this.CheckedChange?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(nameof(this.SelectedChildrenCount));
            _isRaisingEvent = false;
        }

        private bool _isRaisingEvent = false;//当多次触发节点事件时，限制当前只有一次触发有效
    }
}

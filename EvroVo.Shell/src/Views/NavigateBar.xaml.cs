/*
 * Builds a two-level navigation menu and publishes the chosen link's source through the
 * SelectedSource dependency property. AddRootMenu creates groups kept sorted by their integer key,
 * and AddSubMenu and AddSubPopMenu append links to the group with that key, so a group must be
 * added before its links. Choosing a group in MenuLb, through SelectedLinkGroup or SetCurrentMenu,
 * fills SubMenuLb with that group's links and selects its remembered link. Choosing a link in
 * SubMenuLb then updates SelectedSource.
 */
namespace EvroVo.Shell.Views
{
    using EvroVo.Controls.Interfaces;
    using EvroVo.Controls.Presentation;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public partial class NavigateBar : IMenuManager
    {
        /// <summary>
        /// The property is typed object, but its default value is an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty SelectedSourceProperty =
            DependencyProperty.Register("SelectedSource", typeof(object), typeof(NavigateBar), new PropertyMetadata(string.Empty));

        /// <summary>
        /// A plain backing field, not a dependency property, so bindings get no change notice when
        /// the group changes.
        /// </summary>
        private LinkGroup _SelectedLinkGroup;

        public NavigateBar()
        {
            InitializeComponent();
            Loaded += OnNavigateBarLoaded;
            MenuLb.ItemsSource = LinkGroups;
        }

        /// <summary>
        /// 选中目标对象
        /// </summary>
        public object SelectedSource
        {
            get { return GetValue(SelectedSourceProperty); }
            set { SetValue(SelectedSourceProperty, value); }
        }

        /// <summary>
        /// 当前选中的行为组
        /// </summary>
        public LinkGroup SelectedLinkGroup
        {
            get { return _SelectedLinkGroup; }
            set
            {
                this._SelectedLinkGroup = value;

                // The check skips a reassignment when the setter is reached from the list's own
                // selection change, where SelectedItem already equals the value.
                if ((MenuLb != null) && (MenuLb.SelectedItem != value))
                {
                    MenuLb.SelectedItem = value;
                }
                // This runs on every set, even when the same group is set again, so SubMenuLb is
                // rebuilt each time.
                ShowLinks(value);
            }
        }

        /// <summary>
        /// 主菜单集合
        /// </summary>
        private LinkGroupCollection LinkGroups = new LinkGroupCollection();

        /// <summary>
        /// NavigateBar Loaded事件处理程序
        /// </summary>
        private void OnNavigateBarLoaded(object sender, RoutedEventArgs e)
        {
            //默认选中第一个链接
            if (SelectedLinkGroup == null)
            {
                // With no groups this gives null, and ShowLinks(null) then leaves SubMenuLb empty.
                SelectedLinkGroup = LinkGroups.FirstOrDefault();
            }

            if (MenuLb.SelectedItem != SelectedLinkGroup)
            {
                MenuLb.SelectedItem = SelectedLinkGroup;
            }
        }

        /// <summary>
        /// Menu-ListBox选择项改变事件处理程序
        /// </summary>
        private void OnSelectedLinkGroupChanged(object sender, SelectionChangedEventArgs e)
        {
            // The as cast yields null when the selection is cleared, and the setter then clears
            // SubMenuLb.
            SelectedLinkGroup = MenuLb.SelectedItem as LinkGroup;
        }

        /// <summary>
        /// Lists the group's links in SubMenuLb with its selected link chosen, which sets
        /// SelectedSource to that link's source.
        /// </summary>
        private void ShowLinks(LinkGroup linkGroup)
        {
            if (SubMenuLb == null)
            {
                return;
            }
            // Items are replaced before the selection is set, so the selected link is already
            // among SubMenuLb's items.
            SubMenuLb.ItemsSource = linkGroup?.Links;
            SubMenuLb.SelectedItem = linkGroup?.SelectedLink;
        }

        /// <summary>
        /// SubMenu-ListBox选择项改变事件处理程序
        /// </summary>
        private void OnSelectedLinkChanged(object sender, SelectionChangedEventArgs e)
        {
            // This becomes null when no item is selected or the item is not a Link.
            SelectedSource = (SubMenuLb.SelectedItem as Link)?.Source;
        }

        /// <summary>
        /// 添加一级菜单
        /// </summary>
        /// <param name="rootMenukey">一级菜单key</param>
        /// <param name="displayName">一级菜单显示名称</param>
        /// <param name="tag">一级菜单标记</param>
        public void AddRootMenu(int rootMenukey, string displayName, object tag = null)
        {
            // The key is stored as Order and serves as both the sort key and the lookup key for
            // the other methods.
            this.LinkGroups.Add(new LinkGroup() { DisplayName = displayName, Order = rootMenukey, Tag = tag });

            #region 只是保证菜单的排序是按顺序来的（手动从小到大排序）
            // An ascending exchange sort over the whole collection runs after each add; for
            // example, orders [3, 1] swap to [1, 3], and equal orders keep their places.
            LinkGroup linkGroup = null;
            for (int i = 0; i < this.LinkGroups.Count; i++)
            {
                for (int j = i + 1; j < this.LinkGroups.Count; j++)
                {
                    if (this.LinkGroups[i].Order > this.LinkGroups[j].Order)
                    {
                        linkGroup = this.LinkGroups[i];
                        this.LinkGroups[i] = this.LinkGroups[j];
                        this.LinkGroups[j] = linkGroup;
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// 添加二级菜单
        /// </summary>
        /// <param name="rootMenukey">一级菜单key</param>
        /// <param name="subMenuDisplayName">二级菜单显示名称</param>
        /// <param name="value">二级菜单对应的值</param>
        /// <param name="canNavigatePredicate">二级菜单可视谓词</param>
        public void AddSubMenu(int rootMenukey, string subMenuDisplayName, object value, Func<bool> canNavigatePredicate = null)
        {
            // Single throws unless exactly one group has this key, so keys must be unique and the
            // group must already exist.
            LinkGroup linkGroup = this.LinkGroups.Single(b => b.Order == rootMenukey);
            linkGroup.Links.Add(new Link() { DisplayName = subMenuDisplayName, Source = value, CanNavigatePredicate = canNavigatePredicate });
            // Only the first link added becomes the group's default selection; later links leave
            // it unchanged.
            if (linkGroup.Links.Count == 1)
            {
                linkGroup.SelectedLink = linkGroup.Links.First();
            }
        }

        /// <summary>
        /// Adds a container link whose SubLinks are built from the dictionary: the key is the
        /// display name, and Item1, Item2 and Item3 give the source, the predicate and the tag.
        /// </summary>
        public void AddSubPopMenu(int rootMenukey, string subMenuDisplayName, Dictionary<string, Tuple<string, Func<bool>, object>> subPopMenus)
        {
            LinkGroup linkGroup = this.LinkGroups.Single(b => b.Order == rootMenukey);
            LinkEx link = new LinkEx { DisplayName = subMenuDisplayName, Source = string.Empty };

            List<Link> links = new List<Link>();

            // A null dictionary leaves the container with an empty SubLinks list.
            if (subPopMenus != null)
            {
                foreach (KeyValuePair<string, Tuple<string, Func<bool>, object>> item in subPopMenus)
                {
                    links.Add(new Link()
                    {
                        DisplayName = item.Key,
                        Source = item.Value.Item1,
                        CanNavigatePredicate = item.Value.Item2,
                        Tag = item.Value.Item3
                    });
                }
            }

            link.SubLinks = links;
            linkGroup.Links.Add(link);

            // As in AddSubMenu, this link becomes the default selection only if it is the group's
            // first link.
            if (linkGroup.Links.Count == 1)
            {
                linkGroup.SelectedLink = linkGroup.Links.First();
            }
        }

        /// <summary>
        /// 根据指定一级菜单和二级菜单的索引设置当前选中项
        /// </summary>
        /// <param name="rootMenukey">一级菜单key</param>
        /// <param name="subMenuIndex">二级菜单索引</param>
        public void SetCurrentMenu(int rootMenukey, int subMenuIndex)
        {
            // An unknown key gives null, so the call does nothing, while a duplicated key still
            // throws.
            LinkGroup linkGroup = this.LinkGroups.SingleOrDefault(b => b.Order == rootMenukey);
            // For example, with three links an index of 2 selects the last link, and an index of 3
            // is ignored.
            if (linkGroup != null && linkGroup.Links != null && linkGroup.Links.Count > subMenuIndex)
            {
                // The link is set before the group, so ShowLinks in the SelectedLinkGroup setter
                // selects this link in SubMenuLb.
                linkGroup.SelectedLink = linkGroup.Links.ElementAt(subMenuIndex);
                SelectedLinkGroup = linkGroup;
            }
        }
    }
}

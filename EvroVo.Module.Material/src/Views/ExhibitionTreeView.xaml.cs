/*
 * Keeps a two-way link between a Selection path of nodes, ordered root to leaf, and the selected
 * item of the inner tree view. Setting Selection from outside walks the tree level by level,
 * matching nodes by ID, expanding items whose containers are not generated yet and selecting the
 * last reachable item. A null or empty Selection instead clears selection along the old path. When
 * the user selects an item, the path is rebuilt by climbing the visual tree and written back to
 * Selection, with isUpdateFromThis stopping the change callback from walking the tree again.
 */
using EvroVo.Domain.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EvroVo.Module.Material.Views
{
    public partial class ExhibitionTreeView : UserControl
    {
        /// <summary>
        /// Is true only while TreeViewItemSelected writes Selection, so the change callback ignores
        /// a path the tree already shows.
        /// </summary>
        private bool isUpdateFromThis = false;
        /// <summary>
        /// Being static, this is shared by every instance; it holds the node that the StatusChanged
        /// handler selects once its container exists.
        /// </summary>
        private static Node selectNode;
        public ExhibitionTreeView()
        {
            InitializeComponent();
        }

        public IEnumerable Selection
        {
            get { return (IEnumerable)GetValue(SelectionProperty); }
            set { SetValue(SelectionProperty, value); }
        }

        public static readonly DependencyProperty SelectionProperty =
            DependencyProperty.Register("Selection", typeof(IEnumerable), typeof(ExhibitionTreeView), new PropertyMetadata(null, SelectionPropertyChangedCallback));

        public static void SelectionPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ExhibitionTreeView exhibitionTreeView = d as ExhibitionTreeView;
            if (exhibitionTreeView.isUpdateFromThis) { return; }

            var selections = e.NewValue as IEnumerable<object>;
            if (selections != null && selections.Count() > 0)
            {
                var source = exhibitionTreeView.innerTreeView.ItemsSource as IEnumerable<Node>;
                var currentItem = exhibitionTreeView.innerTreeView as ItemsControl;
                Node childNode = null;
                if (source != null)
                {
                    // The first element is matched by ID against the top-level items; if none
                    // matches, currentItem stays the TreeView itself and nothing is selected at
                    // the end.
                    childNode = source.SingleOrDefault(b => b.ID == (selections.ElementAt(0) as Node).ID);
                    if (childNode != null)
                    {
                        currentItem = currentItem.ItemContainerGenerator.ContainerFromItem(childNode) as TreeViewItem;
                    }
                }

                for (int i = 1; i < selections.Count(); i++)
                {
                    if (childNode != null && currentItem != null)
                    {
                        childNode = (childNode.Children as IEnumerable<Node>).SingleOrDefault(b => b.ID == (selections.ElementAt(i) as Node).ID);
                        // If the child's container is not generated yet, expanding the parent
                        // starts generation, and the handler selects selectNode later. currentItem
                        // then becomes null, so deeper levels are skipped: for path A, B, C with B
                        // not generated, A is expanded, selectNode is B and C is never reached.
                        if (currentItem.ItemContainerGenerator.ContainerFromItem(childNode) == null)
                        {
                            (currentItem as TreeViewItem).IsExpanded = true;
                            currentItem.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
                        } 
                        currentItem = currentItem.ItemContainerGenerator.ContainerFromItem(childNode) as TreeViewItem;
                    }
                }
                selectNode = childNode;
                if ((currentItem is TreeViewItem) && !(currentItem as TreeViewItem).IsSelected)
                {
                    (currentItem as TreeViewItem).IsSelected = true;
                }    
            }
            else 
            {
                var oldVal = e.OldValue as IEnumerable<object>;
                if(oldVal != null)
                {
                    ItemsControl item = exhibitionTreeView.innerTreeView;
                    // Each old value is looked up inside the previous level's container,
                    // deselecting every generated level; the null-conditional stops lookups once a
                    // level has no container.
                    foreach (var val in oldVal)
                    {
                        item = item?.ItemContainerGenerator.ContainerFromItem(val) as ItemsControl;
                        if (item != null)
                        {
                            (item as TreeViewItem).IsSelected = false;
                        }
                    }
                }
            } 
        }

        private static void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            var generator = sender as ItemContainerGenerator;
            if (generator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                var result = generator.ContainerFromItem(selectNode) as TreeViewItem;
                if (result != null && !result.IsSelected)
                {
                    result.IsSelected = true;
                }
                // The handler unsubscribes only after containers are generated, so it stays
                // attached through earlier status changes.
                generator.StatusChanged -= ItemContainerGenerator_StatusChanged;
            }
        }

        protected void TreeViewItemSelected(object sender, RoutedEventArgs e)
        {
            Stack<object> pushValues = new Stack<object>();
            TreeViewItem treeViewItem = e.OriginalSource as TreeViewItem;
            if (treeViewItem != null)
            {
                DependencyObject dependencyObject = treeViewItem as DependencyObject;
                // DataContexts are pushed leaf first, so the stack enumerates root first, which is
                // the order the change callback reads.
                while (!(dependencyObject is TreeView))
                {
                    pushValues.Push((((FrameworkElement)(dependencyObject as TreeViewItem)).DataContext));
                    dependencyObject = GetSelectedTreeViewItemParent(dependencyObject);
                }
            }
            isUpdateFromThis = true;
            // Counting enumerates Selection, and a different length means the path changed without
            // comparing elements.
            var currentSelectLength = Selection == null ? 0 : Selection.Cast<object>().Count();
            var pushValuesLength = pushValues.Count;
            var isDiff = false;
            if (currentSelectLength == pushValuesLength)
            {

                int index = 0;
                foreach (var val in Selection)
                {
                    // This compares references one position at a time; ElementAt on a stack counts
                    // from the top, which is the root.
                    if(val != pushValues.ElementAt(index++))
                    {
                        isDiff = true;
                        break;
                    }
                }
            }
            else
            {
                isDiff = true;
            }
            if (isDiff)
            {
                // The stack itself becomes the new Selection, and it is assigned only when the
                // path differs, so re-selecting the same item raises no change.
                Selection = pushValues;
            }
            isUpdateFromThis = false;
        }

        protected DependencyObject GetSelectedTreeViewItemParent(DependencyObject item)
        {
            DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent(item);
            // Intermediate visuals between nested items are skipped until an item or the tree
            // itself is reached.
            while (!(parent is TreeViewItem || parent is TreeView))
            {
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
            }
            return parent;
        }
    }
}

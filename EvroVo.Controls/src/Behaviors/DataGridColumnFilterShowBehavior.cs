/*
 * Shows or hides the filter control in the header of one DataGrid column, chosen by its header
 * text. Visibility is worked out again on attach and whenever CanFilter changes. Each pass walks
 * the grid's visual tree to find the generated DataGridColumnHeader for that column, then looks up
 * the element named Filter in the header's template. That control is visible only when the column
 * has a filter view set through the filter extension and CanFilter is true; otherwise it is
 * hidden.
 */
namespace EvroVo.Controls.Behaviors
{
    using EvroVo.Controls.Filters;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Interactivity;
    using System.Windows.Media;

    public class DataGridColumnFilterShowBehavior : Behavior<DataGrid>
    {
        public string ColumnHeaderName { get; set; }

        /// <summary>
        /// Defaults to true. The change callback can run before attach, and in that case
        /// SetFilterVisiable returns early because AssociatedObject is still null.
        /// </summary>
        public static readonly DependencyProperty CanFilterProperty =
            DependencyProperty.Register(
                "CanFilter", typeof(bool), typeof(DataGridColumnFilterShowBehavior), new PropertyMetadata(true, (s, e) =>
                {
                    ((s) as DataGridColumnFilterShowBehavior).SetFilterVisiable();
                }));

        public bool CanFilter
        {
            get { return (bool)this.GetValue(CanFilterProperty); }
            set { SetValue(CanFilterProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            this.SetFilterVisiable();
        }

        /// <summary>
        /// Headers are matched by reference to their Column. This returns null if the headers have
        /// not been generated yet.
        /// </summary>
        private DataGridColumnHeader GetColumnHeaderFromColumn(DataGridColumn column)
        {
            List<DataGridColumnHeader>
                columnHeaders = GetVisualChildCollection<DataGridColumnHeader>(this.AssociatedObject);

            foreach (var columnHeader in columnHeaders)
            {
                if (columnHeader.Column == column)
                {
                    return columnHeader;
                }
            }
            return null;
        }

        public List<T> GetVisualChildCollection<T>(object parent) where T : Visual
        {
            List<T> visualCollection = new List<T>();
            GetVisualChildCollection(parent as DependencyObject, visualCollection);
            return visualCollection;
        }

        /// <summary>
        /// Searches depth first. A child of type T is collected and not searched further, and any
        /// other child is searched recursively, so T elements nested inside a match are not
        /// returned.
        /// </summary>
        private void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : Visual
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                {
                    visualCollection.Add(child as T);
                }
                else if (child != null)
                {
                    GetVisualChildCollection(child, visualCollection);
                }
            }
        }

        protected void SetFilterVisiable()
        {
            var dataGrid = AssociatedObject;
            if (dataGrid == null)
                return;
            foreach (var column in dataGrid.Columns)
            {
                if (column.Header != null && column.Header.ToString() == ColumnHeaderName)
                {
                    object filterView = DateGridFilterExtend.GetFilterView(column);
                    var can = CanFilter;

                    // Each exit below ends the loop and leaves the current visibility unchanged.
                    // Only the first column with a matching header is ever handled.
                    if (filterView == null)
                    break;

                    DataGridColumnHeader columnHeader = GetColumnHeaderFromColumn(column);

                    if (columnHeader == null)
                    break;

                    var bottomBar = columnHeader.Template.FindName("Filter", columnHeader) as Control;

                    if (bottomBar == null)
                    break;

                    // Hidden rather than Collapsed keeps the filter's space in the header layout.
                    bottomBar.Visibility = filterView != null && can ? Visibility.Visible : Visibility.Hidden;
                    break;
                }
            }
        }
    }
}

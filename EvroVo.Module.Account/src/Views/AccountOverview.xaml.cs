/*
 * Code-behind for the account overview grid. Each grid column's visibility is bound to the
 * matching entry in the view model's column chooser. Load and selection events are forwarded to
 * view model commands. While the grid is grouped, horizontal scrolling moves the group header
 * toggle buttons along by the same offset so they stay in view.
 */
using EvroVo.Module.Account.ViewModels;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace EvroVo.Module.Account.Views
{
    /// <summary>
    /// Interaction logic for AccountOverview.xaml
    /// </summary>
    public partial class AccountOverview : UserControl
    {
        /// <summary>
        /// Loads only the XAML; the overload below also attaches the view model.
        /// </summary>
        public AccountOverview()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Built through the container on navigation, with its view model; each grid column
        /// that the column chooser offers shows while its entry is checked.
        /// </summary>
        public AccountOverview(AccountOverviewViewModel viewModel) : this()
        {
            DataContext = viewModel;
            foreach (var column in accountDg.Columns)
            {
                // Columns are matched to chooser entries by SortMemberPath; a column without a
                // matching entry keeps its own visibility, and an unchecked entry collapses its
                // column.
                var columnSelect = viewModel.ColumnSelectSource.FirstOrDefault(b => b.ColumnMemberPath == column.SortMemberPath);
                if (columnSelect != null)
                {
                    BindingOperations.SetBinding(column, DataGridColumn.VisibilityProperty,
                        new Binding("IsChecked") { Source = columnSelect, Converter = new BooleanToVisibilityConverter() });
                }
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            (DataContext as AccountOverviewViewModel)?.OnLoadCmd.Execute();
        }

        /// <summary>
        /// Passes a list copied from SelectedItems at the time of the change.
        /// </summary>
        private void OnAccountDgSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as AccountOverviewViewModel)?.SelectionChangeCmd.Execute(accountDg.SelectedItems.Cast<object>().ToList());
        }

        private void OnAccountDgScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var dg = (DataGrid)sender;
            // Runs only for grouped grids, and only when the horizontal offset actually moved.
            if (dg.IsGrouping && e.HorizontalChange != 0)
            {

                TraverseVisualTree(dg, e.HorizontalOffset); 
            }
        }

        /// <summary>
        /// Walks the visual tree recursively and sets the left margin of every toggle button that
        /// is not a CheckBox to offset + 1; an offset of 120 gives a left margin of 121. It does
        /// not descend into a button it has adjusted.
        /// </summary>
        private void TraverseVisualTree(DependencyObject reference, double offset)
        {

            int count = VisualTreeHelper.GetChildrenCount(reference);
            if (count == 0) return;
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(reference, i);
                if (child is ToggleButton && !(child is CheckBox))
                {
                    ((ToggleButton)child).Margin = new Thickness(offset + 1, 1, 1, 1);
                    continue;
                }
                TraverseVisualTree(child, offset);
            }
        }
    }
}

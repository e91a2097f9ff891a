using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using EvroVo.Module.Material.ViewModels;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The keywords tab of the delivery management page; its view model is KeywordsManageViewModel.
    /// </summary>
    public partial class KeywordsManage : UserControl
    {
        public KeywordsManage()
        {
            InitializeComponent();
            DataContextChanged += (s, e) => BindColumns();
        }

        /// <summary>
        /// Each grid column the column chooser offers shows while its entry is checked.
        /// </summary>
        private void BindColumns()
        {
            var viewModel = DataContext as KeywordsManageViewModel;
            if (viewModel == null)
            {
                return;
            }
            foreach (var column in KeywordsGrid.Columns)
            {
                var columnSelect = viewModel.ColumnSelectSource.FirstOrDefault(b => b.ColumnMemberPath == column.SortMemberPath);
                if (columnSelect != null)
                {
                    BindingOperations.SetBinding(column, DataGridColumn.VisibilityProperty,
                        new Binding("IsChecked") { Source = columnSelect, Converter = new BooleanToVisibilityConverter() });
                }
            }
        }

        /// <summary>
        /// The view model is given the column filter indicator once it exists.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            (DataContext as KeywordsManageViewModel)?.FilterNotifyCmd.Execute(FilterIndicator);
        }
    }
}

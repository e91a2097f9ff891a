using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using EvroVo.Module.Material.ViewModels;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The keyword ranking page; its view model is RankingManageViewModel.
    /// </summary>
    public partial class RankingManage : UserControl
    {
        public RankingManage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Built through the container on navigation, with its view model; each grid column the
        /// column chooser offers shows while its entry is checked.
        /// </summary>
        public RankingManage(RankingManageViewModel viewModel) : this()
        {
            DataContext = viewModel;
            foreach (var column in KeywordsGrid.Columns)
            {
                var columnSelect = viewModel.ColumnSelectSource.FirstOrDefault(b => b.ColumnDisplayTitle == column.Header as string);
                if (columnSelect != null)
                {
                    BindingOperations.SetBinding(column, DataGridColumn.VisibilityProperty,
                        new Binding("IsChecked") { Source = columnSelect, Converter = new BooleanToVisibilityConverter() });
                }
            }
        }

        private RankingManageViewModel ViewModel => DataContext as RankingManageViewModel;

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ViewModel?.LoadedCmd.Execute();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ViewModel?.UnloadedCmd.Execute();
        }

        private void KeywordsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel?.SelectionChangeCmd.Execute(KeywordsGrid.SelectedItems);
        }

        /// <summary>
        /// The price typed is taken when the price box loses focus, unless to the group-price box.
        /// </summary>
        private void PriceBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ViewModel?.EditModel?.PriceLostFocusCmd.Execute(AcceptGroupPriceBox);
        }
    }
}

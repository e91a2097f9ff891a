using EvroVo.Module.Material.ViewModels.DeliveryManage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The plans tab of the delivery management page; its view model is PlansManageViewModel.
    /// </summary>
    public partial class PlansManage : UserControl
    {
        public PlansManage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model is given the column filter indicator once it exists.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            (DataContext as PlansManageViewModel)?.FilterNotifyCmd.Execute(FilterIndicator);
        }

        private void PlansGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (PlansGrid.Tag as ICommand)?.Execute(PlansGrid.SelectedItems);
        }
    }
}

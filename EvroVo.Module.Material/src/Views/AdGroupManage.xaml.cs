using EvroVo.Module.Material.ViewModels.DeliveryManage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The groups tab of the delivery management page; its view model is AdGroupManageViewModel.
    /// </summary>
    public partial class AdGroupManage : UserControl
    {
        public AdGroupManage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model is given the column filter indicator once it exists.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            (DataContext as AdGroupManageViewModel)?.FilterNotifyCmd.Execute(FilterIndicator);
        }

        private void GroupsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (GroupsGrid.Tag as ICommand)?.Execute(GroupsGrid.SelectedItems);
        }
    }
}

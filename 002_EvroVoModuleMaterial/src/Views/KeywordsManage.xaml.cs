using System.Windows;
using System.Windows.Controls;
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

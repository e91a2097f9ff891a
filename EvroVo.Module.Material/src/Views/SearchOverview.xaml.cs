using System.Windows.Controls;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The account-overview tab ("搜索概览") of the delivery-management page; its DataContext is
    /// the page's SearchOverviewViewModel.
    /// </summary>
    public partial class SearchOverview : UserControl
    {
        public SearchOverview()
        {
            InitializeComponent();
        }
    }
}

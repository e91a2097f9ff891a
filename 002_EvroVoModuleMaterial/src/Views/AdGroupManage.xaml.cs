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

        private void GroupsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (GroupsGrid.Tag as ICommand)?.Execute(GroupsGrid.SelectedItems);
        }
    }
}

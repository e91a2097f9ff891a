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

        private void PlansGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (PlansGrid.Tag as ICommand)?.Execute(PlansGrid.SelectedItems);
        }
    }
}

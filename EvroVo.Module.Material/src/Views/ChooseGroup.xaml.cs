using EvroVo.Domain.Models;
using EvroVo.Module.Material.ViewModels;
using System.Windows;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The paste target dialog (a plan or a group of the current account); its view model is
    /// ChooseGroupViewModel.
    /// </summary>
    public partial class ChooseGroup : EvroVo.Controls.DialogWindow
    {
        public ChooseGroup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// TreeView.SelectedItem cannot be bound, so the selected node is handed over here.
        /// </summary>
        private void GroupTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var viewModel = DataContext as ChooseGroupViewModel;
            if (viewModel != null)
            {
                viewModel.SelectedNode = e.NewValue as Node;
            }
        }
    }
}

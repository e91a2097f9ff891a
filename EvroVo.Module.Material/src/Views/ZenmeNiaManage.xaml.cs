using System.Windows;
using System.Windows.Controls;
using EvroVo.Module.Material.ViewModels;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The advanced styles tab; its view model is ZenmeNiaManageViewModel.
    /// </summary>
    public partial class ZenmeNiaManage : UserControl
    {
        public ZenmeNiaManage()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            (DataContext as ZenmeNiaManageViewModel)?.LoadedCmd.Execute(null);
        }
    }
}

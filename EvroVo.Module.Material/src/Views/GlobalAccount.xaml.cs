using System.Windows.Controls;
using EvroVo.Module.Material.ViewModels;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The account bar in the shell's header: the current common account and its download and
    /// upload commands.
    /// </summary>
    public partial class GlobalAccount : UserControl
    {
        public GlobalAccount(GlobalAccountViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}

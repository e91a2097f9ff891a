using NewLife.Log;
using System.Windows;
using System.Windows.Controls;
using EvroVo.Module.Material.ViewModels;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// EffectManage.xaml 的交互逻辑
    /// </summary>
    public partial class EffectManage : UserControl
    {
        public EffectManage()
        {
            // Fields like grid stay null until InitializeComponent loads the XAML.
            InitializeComponent();
        }

        /// <summary>
        /// Built through the container on navigation, with its view model; each showing brings the
        /// list up to date.
        /// </summary>
        public EffectManage(EffectManageViewModel viewModel) : this()
        {
            DataContext = viewModel;
            Loaded += (s, e) => viewModel.LoadedCmd.Execute(null);
        }
    }
}

using NewLife.Log;
using System.Windows;
using System.Windows.Controls;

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
    }
}

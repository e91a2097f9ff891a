/*
 * Code-behind for the area-choosing dialog window; apart from loading its XAML, it only closes the
 * window when the close button's click handler runs.
 */
using System.Windows;
using System.Windows.Controls;
using Prism.Events;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// AreaChoose.xaml 的交互逻辑
    /// </summary>
    public partial class AreaChoose : EvroVo.Controls.DialogWindow
    {
        public AreaChoose()
        {
            InitializeComponent();
        }

        private void CloseBtnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

using EvroVo.Controls;
using System.Windows.Input;

namespace EvroVo.Module.Account.Views
{
    /// <summary>
    /// StartPage.xaml 的交互逻辑
    /// </summary>
    public partial class StartPage : ModernWindow
    {
        public StartPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles the preview event so a title-bar double-click never maximizes the start window.
        /// </summary>
        private void StartWndMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //屏蔽窗体最大化
            e.Handled = true;
        }
        private void StartWnd_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //屏蔽窗体最大化
            e.Handled = true;
        }
    }
}

/*
 * Code-behind for the start window. It swallows double clicks on the window and hands the password
 * box and account type changes to LoginViewModel commands. These handlers act only when the data
 * context is a LoginViewModel.
 */
using EvroVo.Controls;
using EvroVo.Module.Account.ViewModels;
using System.Windows;
using System.Windows.Controls;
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

        /// <summary>
        /// Hands the password box to the view model, which fills in a remembered password.
        /// </summary>
        private void OnPasswordBoxLoaded(object sender, RoutedEventArgs e)
        {
            (DataContext as LoginViewModel)?.PasswordBoxLoadCmd.Execute(psd);
        }

        /// <summary>
        /// Lets the view model react to a new account type; does nothing when the data context is
        /// not a LoginViewModel.
        /// </summary>
        private void OnAccountTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as LoginViewModel)?.OnSelectedAccountTypeChangeCmd.Execute();
        }
    }
}

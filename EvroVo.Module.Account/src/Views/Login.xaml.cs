using EvroVo.Controls;
using EvroVo.Module.Account.ViewModels;
using System.Windows.Controls;
using System.Windows;

namespace EvroVo.Module.Account.Views
{
    /// <summary>
    /// Login.xaml 的交互逻辑
    /// </summary>
    public partial class Login : DialogWindow
    {
        public Login()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes the dialog, which lets ShowDialog in the module's Login handler return.
        /// </summary>
        private void CloseBtnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Hands the password box to the view model, which fills in a remembered password.
        /// </summary>
        private void OnPasswordBoxLoaded(object sender, RoutedEventArgs e)
        {
            (DataContext as LoginViewModel)?.PasswordBoxLoadCmd.Execute(psd);
        }

        private void OnAccountTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as LoginViewModel)?.OnSelectedAccountTypeChangeCmd.Execute();
        }
    }
}

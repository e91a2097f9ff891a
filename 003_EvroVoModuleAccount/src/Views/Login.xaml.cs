using EvroVo.Controls;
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
    }
}

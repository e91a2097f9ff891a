/*
 * Dialog window whose markup is loaded on construction, with a click handler that closes the
 * window.
 */
using EvroVo.Controls;
using System.Windows;
using System.Windows.Controls;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// Schedule.xaml 的交互逻辑
    /// </summary>
    public partial class Schedule : DialogWindow
    {
        public Schedule()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Wired from the markup; closing ends the dialog with no other action.
        /// </summary>
        private void CloseBtnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

/*
 * Shows a modal message box on the UI thread and returns which of its two buttons closed it. Show
 * builds a new DialogMessageBox, sets its text and buttons, and blocks on ShowDialog. The click
 * handlers set Result, which Show reads after the dialog closes.
 */
using System;
using System.Windows;

namespace EvroVo.Controls
{
    /// <summary>
    /// DialogMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class DialogMessageBox
    {
        public DialogMessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dispatcher.Invoke runs synchronously, so Show may be called from a worker thread and
        /// still return the result captured inside the lambda.
        /// </summary>
        public static MessageBoxResult Show(string msg, string caption = "提示信息", MessageBoxButton button = MessageBoxButton.OK, double width = 300)
        {
            MessageBoxResult result = MessageBoxResult.None;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var dialog = new DialogMessageBox();
                // WPF makes the first Window created the MainWindow, so the new dialog can be the
                // main window itself, and a window cannot own itself.
                if (dialog != Application.Current.MainWindow)
                {
                    dialog.Owner = Application.Current.MainWindow;
                }
                dialog.Width = width;
                dialog.Title = caption;
                dialog.txtMsg.Text = msg;
                switch (button)
                {
                    case MessageBoxButton.OK:
                        dialog.btnConfirm.Content = "确定";
                        dialog.btnConfirm.Visibility = Visibility.Visible;
                        dialog.btnCancel.Visibility = Visibility.Collapsed;
                        break;
                    case MessageBoxButton.OKCancel:
                        dialog.btnConfirm.Content = "确定";
                        dialog.btnConfirm.Visibility = Visibility.Visible;
                        dialog.btnCancel.Content = "取消";
                        dialog.btnCancel.Visibility = Visibility.Visible;
                        break;
                    case MessageBoxButton.YesNoCancel:
                    // YesNoCancel shows the same two buttons as YesNo.
                    case MessageBoxButton.YesNo:
                        dialog.btnConfirm.Content = "是";
                        dialog.btnConfirm.Visibility = Visibility.Visible;
                        dialog.btnCancel.Content = "否";
                        dialog.btnCancel.Visibility = Visibility.Visible;
                        break;
                    default:
                        break;
                }
                // ShowDialog blocks until the window closes; if it is closed without either
                // button, Result stays None.
                dialog.ShowDialog();
                result = dialog.Result;
            }));
            return result;
        }

        /// <summary>
        /// Only the two click handlers set this, so it is OK, Cancel or the default None, even for
        /// Yes/No captions.
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.OK;
            // Marking the event handled stops the Click from routing further up the tree.
            e.Handled = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Cancel;
            e.Handled = true;
            this.Close();
        }
    }
}

/*
 * An indeterminate progress window whose message is kept in a TextBlock rather than a view model.
 * BeginProcess runs the action on the thread pool and logs any exceptions. Unless autoClose is
 * false, it then closes the window on the UI thread. Alt+F4 presses are swallowed the same way as
 * in the determinate bar.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using EvroVo.Common.Utils;

namespace EvroVo.Controls
{
    /// <summary>
    /// IndeterminateProgressBar.xaml 的交互逻辑
    /// </summary>
    public partial class IndeterminateProgressBar : DialogWindow
    {
        public bool Result { get; private set; }

        public IndeterminateProgressBar()
        {
            InitializeComponent();
            this.PreviewKeyDown += IndeterminateProgressBar_PreviewKeyDown;
            this.Owner = Application.Current.MainWindow;
        }

        void IndeterminateProgressBar_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Alt && e.KeyStates == System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.F4)) e.Handled = true;
        }

        public IndeterminateProgressBar(string msg = "正在处理中...")
            : this()
        {
            Msg = msg;
        }

        public string Msg
        {
            // Both accessors go through Dispatcher.Invoke, so worker code may read or change the
            // message. When called on the UI thread, Invoke runs the delegate synchronously.
            get { string msg = ""; this.Dispatcher.Invoke(() => msg = txtMsg.Text); return msg; }
            set { this.Dispatcher.Invoke(() => txtMsg.Text = value); }
        }

        public void BeginProcess(Action action, bool autoClose = true)
        {
            if (action != null)
            {
                // A null action does nothing and leaves the window open.
                Task.Run(action).ContinueWith(t =>
                {
                    if (t.Exception != null) t.Exception.Handle(ex => { CommonHelper.Logger.LogException(ex); return true; });
                    if (autoClose) this.Dispatcher.Invoke(() => { Close(); });
                });
            }
        }
    }
}

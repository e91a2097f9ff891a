/*
 * A progress window whose bar and message are bound to a CommonProgressBarViewModel set as its
 * DataContext. Work passed to BeginProcess runs on the thread pool. Its exceptions are logged, and
 * by default the window then closes on the UI thread. Closing the window sets IsEditCancel, which
 * running work can poll to stop early. The view model comes from the four-argument constructor, or
 * else from EnsureViewModel on first use of IsPercent, MaxValue or Text.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using EvroVo.Common.Utils;

namespace EvroVo.Controls
{
    /// <summary>
    /// CommonProgressBar.xaml 的交互逻辑
    /// </summary>
    public partial class CommonProgressBar : DialogWindow
    {
        private CommonProgressBarViewModel viewModel;
        public CommonProgressBar()
        {
            InitializeComponent();
            this.PreviewKeyDown += CommonProgressBar_PreviewKeyDown;
            // Any close raises the flag, including the one BeginProcess makes after the work ends.
            this.Closed += (s, e) => IsEditCancel = true;
            this.Owner = Application.Current.MainWindow;
        }

        void CommonProgressBar_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Marks the key handled when Alt is the only modifier and the key's state equals F4's
            // current state, so that press goes no further.
            if (e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Alt && e.KeyStates == System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.F4)) e.Handled = true;
        }

        public CommonProgressBar(int maximum, bool isShowValue = true, string msg = "正在处理中...", int value = 0)
            : this()
        {
            viewModel = new CommonProgressBarViewModel(maximum, isShowValue, msg, value);
            this.DataContext = viewModel;
        }

        /// <summary>
        /// Set once the window is closed, so work still running stops.
        /// </summary>
        public bool IsEditCancel { get; private set; }

        /// <summary>
        /// Shows the value as its percentage of MaxValue. This and MaxValue and Text make the view
        /// model when the window was built without one.
        /// </summary>
        public bool IsPercent
        {
            get { return EnsureViewModel().IsShowValue; }
            set { EnsureViewModel().IsShowValue = value; }
        }

        public double MaxValue
        {
            get { return EnsureViewModel().Maximum; }
            set { EnsureViewModel().Maximum = value; }
        }

        public string Text
        {
            get { return EnsureViewModel().Msg; }
            set { EnsureViewModel().Msg = value; }
        }

        /// <summary>
        /// Shows a message about the current item at the given place.
        /// </summary>
        public void UpdateCurrentItemInfo(string info, UIPostion postion)
        {
            if (postion == UIPostion.ProgressTip)
            {
                Msg = info;
            }
        }

        /// <summary>
        /// The first call builds a view model with zero maximum, the value shown, no message and
        /// zero value, and binds it. Later calls reuse that same instance.
        /// </summary>
        private CommonProgressBarViewModel EnsureViewModel()
        {
            if (viewModel == null)
            {
                viewModel = new CommonProgressBarViewModel(0, true, null, 0);
                this.DataContext = viewModel;
            }
            return viewModel;
        }

        /// <summary>
        /// Unlike IsPercent, MaxValue and Text, these four read viewModel directly. They need it
        /// built first, either by the four-argument constructor or by EnsureViewModel.
        /// </summary>
        public double Value
        {
            get { return viewModel.Value; }
            set { viewModel.Value = value; }
        }

        public double Maximum
        {
            get { return viewModel.Maximum; }
            set { viewModel.Maximum = value; }
        }

        public string Msg
        {
            get { return viewModel.Msg; }
            set { viewModel.Msg = value; }
        }

        public bool IsShowValue
        {
            get { return viewModel.IsShowValue; }
            set { viewModel.IsShowValue = value; }
        }

        public void BeginProcess(Action action, bool autoClose = true)
        {
            // A null action starts nothing, so the window is not closed automatically.
            if (action != null)
            {
                Task.Run(action).ContinueWith(t =>
                {
                    // Handle returns true for every inner exception, so each one is logged and the
                    // aggregate is not rethrown.
                    if (t.Exception != null) t.Exception.Handle(ex => { CommonHelper.Logger.LogException(ex); return true; });
                    // The continuation runs off the UI thread, so Close is marshalled through the
                    // Dispatcher.
                    if (autoClose) this.Dispatcher.Invoke(() => { Close(); });
                });
            }
        }

        public void BeginProcess(Func<Task> action, bool autoClose = true)
        {
            if (action != null)
            {
                // Task.Run with a Func<Task> waits on the returned task. The continuation
                // therefore fires when the async work finishes, not when it first yields.
                Task.Run(action).ContinueWith(t =>
                {
                    if (t.Exception != null) t.Exception.Handle(ex => { CommonHelper.Logger.LogException(ex); return true; });
                    if (autoClose) this.Dispatcher.Invoke(() => { Close(); });
                });
            }
        }
    }
}

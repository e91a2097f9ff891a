using System;
using System.Windows;
using System.Windows.Threading;
using EvroVo.Module.Material.Views;
using Prism.Mvvm;

namespace EvroVo.Common.Helpers
{
    /// <summary>
    /// Shows the progress of work that runs in the background.
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// Shows a progress bar over the main window, on the thread that asks for it, and returns
        /// its state: the worker counts the rows it has done in Value and closes the bar when done.
        /// </summary>
        public static ProgressBarState ShowProgress()
        {
            var progress = new ProgressBarState();
            // The window is built once the calling handler returns, so it shows while the work
            // the handler queued runs; Close goes through the same dispatcher, after it.
            progress.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                var window = new ProgressIndicator { DataContext = progress, Owner = Application.Current.MainWindow };
                progress.Closed += (s, e) => window.Close();
                window.Show();
            }));
            return progress;
        }
    }

    /// <summary>
    /// What a progress bar shows: the rows done so far and the image beside them.
    /// </summary>
    public class ProgressBarState : BindableBase
    {
        private double value;
        private string imageSource;

        public ProgressBarState()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// The dispatcher of the thread that showed the bar.
        /// </summary>
        public Dispatcher Dispatcher { get; }

        /// <summary>
        /// Rows done; set from the worker thread.
        /// </summary>
        public double Value
        {
            get { return value; }
            set { SetProperty(ref this.value, value); }
        }

        public string ImageSource
        {
            get { return imageSource; }
            set { SetProperty(ref imageSource, value); }
        }

        public event EventHandler Closed;

        /// <summary>
        /// Closes the bar; may be called from any thread.
        /// </summary>
        public void Close()
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => Closed?.Invoke(this, EventArgs.Empty)));
        }
    }
}

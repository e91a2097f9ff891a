using System;
using System.Windows;

namespace EvroVo.Controls
{
    /// <summary>
    /// Shows the dialog window of a view model. The window is found by the Views/ViewModels naming
    /// convention: X.ViewModels.NameViewModel is shown by the window X.Views.Name of the same assembly.
    /// </summary>
    public class DialogHost
    {
        public static DialogHost Share { get; } = new DialogHost();

        /// <summary>
        /// Shows the view model's window modally and returns whether it was confirmed: the view model's
        /// Result property (OK or Yes) where it has one, else the window's DialogResult.
        /// </summary>
        public bool ShowWindow(object viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }
            var vmType = viewModel.GetType();
            var viewName = vmType.FullName.Replace(".ViewModels.", ".Views.");
            if (viewName.EndsWith("ViewModel"))
            {
                viewName = viewName.Substring(0, viewName.Length - "ViewModel".Length);
            }
            var viewType = vmType.Assembly.GetType(viewName);
            if (viewType == null || !typeof(Window).IsAssignableFrom(viewType))
            {
                throw new InvalidOperationException($"No dialog window {viewName} for {vmType.FullName}.");
            }

            var window = (Window)Activator.CreateInstance(viewType);
            window.DataContext = viewModel;
            var owner = Application.Current?.MainWindow;
            if (owner != null && owner != window && owner.IsLoaded)
            {
                window.Owner = owner;
            }
            var dialogResult = window.ShowDialog();
            var result = vmType.GetProperty("Result")?.GetValue(viewModel);
            if (result is MessageBoxResult messageBoxResult)
            {
                return messageBoxResult == MessageBoxResult.OK || messageBoxResult == MessageBoxResult.Yes;
            }
            return dialogResult == true;
        }
    }

    /// <summary>
    /// One showing of a dialog and the content it shows.
    /// </summary>
    public class DialogSession
    {
        public DialogSession(object content)
        {
            Content = content;
        }

        public object Content { get; }
    }
}

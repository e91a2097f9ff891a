using EvroVo.Controls;
using System.ComponentModel;
using System.Windows;

namespace EvroVo.Shell.Views
{
    /// <summary>
    /// The upgrade dialog; its view model is set by the shell's CheckNewVersion handler.
    /// </summary>
    public partial class Upgrade : DialogWindow
    {
        public Upgrade()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                var viewModel = e.NewValue as INotifyPropertyChanged;
                if (viewModel != null)
                {
                    viewModel.PropertyChanged += OnViewModelPropertyChanged;
                }
            };
        }

        /// <summary>
        /// IsEnableSkip depends on the step and raises no change of its own, so it is read again
        /// whenever the step changes.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UpgradeStep")
            {
                Dispatcher.BeginInvoke(new System.Action(() => SkipBtn.GetBindingExpression(IsEnabledProperty)?.UpdateTarget()));
            }
        }
    }
}

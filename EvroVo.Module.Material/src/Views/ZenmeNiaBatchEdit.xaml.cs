using System.ComponentModel;
using System.Windows;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// Adds one advanced style to many groups; its view model is the style type's
    /// ZenmeNia*BatchEditViewModel. The edit pane shows the chosen device's edit model
    /// (PCEditModel or MEditModel) where the type keeps one per device, else EditModel.
    /// </summary>
    public partial class ZenmeNiaBatchEdit : EvroVo.Controls.DialogWindow
    {
        public ZenmeNiaBatchEdit()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                var notify = DataContext as INotifyPropertyChanged;
                if (notify != null)
                    notify.PropertyChanged += (o, args) => ShowEditModel();
                ShowEditModel();
            };
        }

        private void ShowEditModel()
        {
            var viewModel = DataContext;
            if (viewModel == null)
                return;
            var type = viewModel.GetType();
            var pcEditModel = type.GetProperty("PCEditModel")?.GetValue(viewModel);
            if (pcEditModel == null)
            {
                EditContent.Content = type.GetProperty("EditModel")?.GetValue(viewModel);
                return;
            }
            var isSelectPC = (bool)type.GetProperty("IsSelectPC").GetValue(viewModel);
            EditContent.Content = isSelectPC ? pcEditModel : type.GetProperty("MEditModel")?.GetValue(viewModel);
        }
    }
}

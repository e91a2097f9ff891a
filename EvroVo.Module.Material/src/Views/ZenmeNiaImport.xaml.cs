namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// Imports advanced styles from a CSV file; its view model is ZenmeNiaImportViewModel.
    /// </summary>
    public partial class ZenmeNiaImport : EvroVo.Controls.DialogWindow
    {
        public ZenmeNiaImport()
        {
            InitializeComponent();
        }
    }
}

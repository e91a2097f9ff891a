namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The export dialog: the plans and groups to export, the layout and the file; its view model
    /// is ExportViewModel.
    /// </summary>
    public partial class Export : EvroVo.Controls.DialogWindow
    {
        public Export()
        {
            InitializeComponent();
        }
    }
}

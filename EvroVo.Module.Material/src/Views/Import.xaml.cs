namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The import dialog: the mode, the file and the template; its view model is ImportViewModel.
    /// </summary>
    public partial class Import : EvroVo.Controls.DialogWindow
    {
        public Import()
        {
            InitializeComponent();
        }
    }
}

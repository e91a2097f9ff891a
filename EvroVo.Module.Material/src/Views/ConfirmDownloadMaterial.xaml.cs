namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// Asks before a download replaces the local material; its view model is
    /// ConfirmDownloadMaterialViewModel.
    /// </summary>
    public partial class ConfirmDownloadMaterial : EvroVo.Controls.DialogWindow
    {
        public ConfirmDownloadMaterial()
        {
            InitializeComponent();
        }
    }
}

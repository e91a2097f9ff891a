namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The upload dialog; its view model is UploadViewModel.
    /// </summary>
    public partial class Upload : EvroVo.Controls.DialogWindow
    {
        public Upload()
        {
            InitializeComponent();
        }
    }
}

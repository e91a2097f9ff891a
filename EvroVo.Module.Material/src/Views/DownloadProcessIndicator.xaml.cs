namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The download progress dialog; its view model is DownloadProcessIndicatorViewModel, which
    /// scrolls DetailsInfoSc as the steps come in.
    /// </summary>
    public partial class DownloadProcessIndicator : EvroVo.Controls.DialogWindow
    {
        public DownloadProcessIndicator()
        {
            InitializeComponent();
        }
    }
}

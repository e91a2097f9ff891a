namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The tracking URL parameters dialog; its view model is BatchSetTrackUrlViewModel.
    /// </summary>
    public partial class BatchSetTrackUrl : EvroVo.Controls.DialogWindow
    {
        public BatchSetTrackUrl()
        {
            InitializeComponent();
        }
    }
}

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The batch add/update of groups from a table; its view model is AdGroupBatchEditViewModel.
    /// </summary>
    public partial class AdGroupBatchEdit : EvroVo.Controls.DialogWindow
    {
        public AdGroupBatchEdit()
        {
            InitializeComponent();
        }
    }
}

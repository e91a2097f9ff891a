namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The groups' batch price dialog; its view model is AdGroupBatchPriceEditViewModel.
    /// </summary>
    public partial class AdGroupBatchPriceEdit : EvroVo.Controls.DialogWindow
    {
        public AdGroupBatchPriceEdit()
        {
            InitializeComponent();
        }
    }
}

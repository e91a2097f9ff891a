namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The ranking page's batch price dialog (RankingBatchPriceEditViewModel).
    /// </summary>
    public partial class RankingBatchPriceEdit : EvroVo.Controls.DialogWindow
    {
        public RankingBatchPriceEdit()
        {
            InitializeComponent();
        }
    }
}

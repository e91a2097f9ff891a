namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The keyword batch price dialog (KeywordsBatchPriceEditViewModel).
    /// </summary>
    public partial class KeywordsBatchPriceEdit : EvroVo.Controls.DialogWindow
    {
        public KeywordsBatchPriceEdit()
        {
            InitializeComponent();
        }
    }
}

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The keyword batch text edit dialog (KeywordBatchTextEditViewModel).
    /// </summary>
    public partial class KeywordBatchTextEdit : EvroVo.Controls.DialogWindow
    {
        public KeywordBatchTextEdit()
        {
            InitializeComponent();
        }
    }
}

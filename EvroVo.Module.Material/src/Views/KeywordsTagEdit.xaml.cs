namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The keyword tag dialog (KeywordsTagEditViewModel).
    /// </summary>
    public partial class KeywordsTagEdit : EvroVo.Controls.DialogWindow
    {
        public KeywordsTagEdit()
        {
            InitializeComponent();
        }
    }
}

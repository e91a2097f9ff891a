namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The dialog of the keywords whose rankings are watched (ManageKeywordsViewModel).
    /// </summary>
    public partial class ManageKeywords : EvroVo.Controls.DialogWindow
    {
        public ManageKeywords()
        {
            InitializeComponent();
        }
    }
}

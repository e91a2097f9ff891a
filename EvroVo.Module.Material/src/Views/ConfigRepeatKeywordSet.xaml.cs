namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The duplicate-keyword settings dialog; its view model is ConfigRepeatKeywordSetViewModel.
    /// </summary>
    public partial class ConfigRepeatKeywordSet : EvroVo.Controls.DialogWindow
    {
        public ConfigRepeatKeywordSet()
        {
            InitializeComponent();
        }
    }
}

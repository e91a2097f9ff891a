namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The account's IP exclusion dialog; its view model is IpExcludeSetViewModel.
    /// </summary>
    public partial class IpExcludeSet : EvroVo.Controls.DialogWindow
    {
        public IpExcludeSet()
        {
            InitializeComponent();
        }
    }
}

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// Picks the account to switch to while a download goes on in the background; its view
    /// model is SelectAccountViewModel.
    /// </summary>
    public partial class SelectAccount : EvroVo.Controls.DialogWindow
    {
        public SelectAccount()
        {
            InitializeComponent();
        }
    }
}

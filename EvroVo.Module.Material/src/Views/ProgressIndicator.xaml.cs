namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The progress bar UIHelper.ShowProgress shows.
    /// </summary>
    public partial class ProgressIndicator : EvroVo.Controls.DialogWindow
    {
        public ProgressIndicator()
        {
            InitializeComponent();
        }
    }
}

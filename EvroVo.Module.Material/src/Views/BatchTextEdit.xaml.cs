namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The batch text edit dialog of plan and group names; its view model is BatchTextEditViewModel.
    /// </summary>
    public partial class BatchTextEdit : EvroVo.Controls.DialogWindow
    {
        public BatchTextEdit()
        {
            InitializeComponent();
        }
    }
}

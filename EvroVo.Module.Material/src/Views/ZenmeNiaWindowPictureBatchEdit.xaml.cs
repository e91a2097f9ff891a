namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// Pictures for the products of many window styles; its view model is ZenmeNiaWindowPictureBatchEditViewModel.
    /// </summary>
    public partial class ZenmeNiaWindowPictureBatchEdit : EvroVo.Controls.DialogWindow
    {
        public ZenmeNiaWindowPictureBatchEdit()
        {
            InitializeComponent();
        }
    }
}

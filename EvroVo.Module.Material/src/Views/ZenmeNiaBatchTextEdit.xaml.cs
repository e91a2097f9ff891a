namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The batch text edit dialog of the advanced styles; its view model is a ZenmeNiaBatchTextEditViewModel of the style type's target enum.
    /// </summary>
    public partial class ZenmeNiaBatchTextEdit : EvroVo.Controls.DialogWindow
    {
        public ZenmeNiaBatchTextEdit()
        {
            InitializeComponent();
        }
    }
}

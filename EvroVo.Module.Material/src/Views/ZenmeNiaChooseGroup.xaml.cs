namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The group choice of the advanced styles (paste, batch add); its view model is ZenmeNiaChooseGroupViewModel.
    /// </summary>
    public partial class ZenmeNiaChooseGroup : EvroVo.Controls.DialogWindow
    {
        public ZenmeNiaChooseGroup()
        {
            InitializeComponent();
        }
    }
}

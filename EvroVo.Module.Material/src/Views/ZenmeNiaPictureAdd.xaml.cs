namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// Crops and uploads the pictures of an advanced style (window, large image, brand product); its view model is a PicAddViewModel.
    /// </summary>
    public partial class ZenmeNiaPictureAdd : EvroVo.Controls.DialogWindow
    {
        public ZenmeNiaPictureAdd()
        {
            InitializeComponent();
        }
    }
}

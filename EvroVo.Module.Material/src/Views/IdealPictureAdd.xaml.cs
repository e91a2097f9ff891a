/*
 * Code-behind of the idea picture add dialog; it only loads the XAML.
 */
using EvroVo.Controls;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// 创意配图添加窗口(IdealPictureAddViewModel)
    /// </summary>
    public partial class IdealPictureAdd : DialogWindow
    {
        public IdealPictureAdd()
        {
            InitializeComponent();
        }
    }
}

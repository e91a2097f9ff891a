/*
 * Code-behind of the idea picture batch edit dialog; it only loads the XAML.
 */
using EvroVo.Controls;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// 创意配图批量修改窗口(IdealPictureBatchEditViewModel)
    /// </summary>
    public partial class IdealPictureBatchEdit : DialogWindow
    {
        public IdealPictureBatchEdit()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind of the idea batch text edit dialog; it only loads the XAML.
 */
using EvroVo.Controls;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// 创意批量文字修改窗口(IdeaBatchTextEditViewModel)
    /// </summary>
    public partial class IdeaBatchTextEdit : DialogWindow
    {
        public IdeaBatchTextEdit()
        {
            InitializeComponent();
        }
    }
}

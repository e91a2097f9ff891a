/*
 * Code-behind for a dialog window; its only logic loads the layout declared in the paired XAML.
 */
using System.Windows;
using System.Windows.Controls;
using EvroVo.Controls;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// AdGroupChooseBusiness.xaml 的交互逻辑
    /// </summary>
    public partial class AdGroupChooseBusiness : DialogWindow
    {
        public AdGroupChooseBusiness()
        {
            // Creates the XAML-declared controls, which stay unset until this call runs.
            InitializeComponent();
        }
    }
}

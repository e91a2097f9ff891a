using EvroVo.Common.Commands;
using EvroVo.Controls.Filters;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// ZenmeNiaVideoManage.xaml 的交互逻辑
    /// </summary>
    public partial class ZenmeNiaVideoManage : UserControl
    {
        /// <summary>
        /// The filter indicator, popup toggle, data grid and status selector are declared in the
        /// XAML and created by the call below.
        /// </summary>
        public ZenmeNiaVideoManage()
        {
            // InitializeComponent must run first, or the named elements stay null.
            InitializeComponent();
        }

        /// <summary>
        /// The view model is given the column filter indicator once it exists.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            (FilterIndicator.Tag as ICommand)?.Execute(FilterIndicator);
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (ZenmeniaDataGrid.Tag as ICommand)?.Execute(ZenmeniaDataGrid.SelectedItems.Cast<object>().ToList());
        }
    }
}

using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The advanced styles page of one style type (链接), shown in the advanced styles tab's
    /// region; its view model is given by the registration.
    /// </summary>
    public partial class ZenmeNiaLinkManage : UserControl
    {
        public ZenmeNiaLinkManage()
        {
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

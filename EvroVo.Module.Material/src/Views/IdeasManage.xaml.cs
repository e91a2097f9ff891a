/*
 * Code-behind of the ideas tab. The constructor builds the XAML tree, and once the control is
 * loaded its FilterIndicator is passed to the view model's FilterNotofyCmd. Nothing happens when
 * the DataContext is not an IdeasManageViewModel.
 */
using EvroVo.Module.Material.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// 创意标签页(IdeasManageViewModel)
    /// </summary>
    public partial class IdeasManage : UserControl
    {
        public IdeasManage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 把列筛选指示器交给视图模型，筛选变化时它重新查询
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            (DataContext as IdeasManageViewModel)?.FilterNotofyCmd.Execute(FilterIndicator);
        }
    }
}

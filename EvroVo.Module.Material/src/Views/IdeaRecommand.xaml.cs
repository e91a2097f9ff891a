/*
 * Code-behind of the shared idea recommendation dialog. It passes the grid's selection to a view
 * model implementing IIdeaRecommandVm.
 */
using EvroVo.Controls;
using EvroVo.Module.Material.ViewModels;
using System.Linq;
using System.Windows.Controls;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// 创意推荐窗口(标题、描述、标题和描述三种推荐共用)
    /// </summary>
    public partial class IdeaRecommand : DialogWindow
    {
        public IdeaRecommand()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataGrid.SelectedItems 不能绑定：选中的推荐交给视图模型
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext is IIdeaRecommandVm vm)
            {
                // A new list is assigned on every change, so deselected rows drop out as well.
                vm.SelectedItems = RecommandGrid.SelectedItems.Cast<object>().ToList();
            }
        }
    }
}

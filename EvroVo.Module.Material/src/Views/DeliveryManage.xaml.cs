using System;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using EvroVo.Controls.Virtualize;
using EvroVo.Domain.Models;
using EvroVo.Module.Material.ViewModels;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The delivery-management page ("推广管理"): the account's plan/group tree, the breadcrumb,
    /// the report span and device, the quick filters and the material tabs.
    /// </summary>
    public partial class DeliveryManage : UserControl
    {
        private readonly DeliveryManageViewModel viewModel;

        public DeliveryManage(DeliveryManageViewModel viewModel)
        {
            InitializeComponent();
            DataContext = this.viewModel = viewModel;
            Loaded += (s, e) => viewModel.OnLoadedCmd.Execute();
            // The span is stored by the binding before the selection event, which publishes it.
            DateChooseCb.SelectionChanged += (s, e) => viewModel.ReportSpanSelectionChangeCmd.Execute();
            viewModel.ExhibitionTreeNavSourceAdapter.DataSourceChanged += OnTreeSourceChanged;
            ShowTree();
        }

        private void OnTreeSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(ShowTree));
        }

        /// <summary>
        /// The tree shows the adapter's plans with their groups. The adapter names a group when it
        /// loads the group's row, and a group's row is loaded only under an opened plan, so every
        /// row is loaded once (by pieces) with the plans opened.
        /// </summary>
        private async void ShowTree()
        {
            var adapter = viewModel.ExhibitionTreeNavSourceAdapter;
            var plans = (await adapter.LoadDataByPiece(0, adapter.Count, CancellationToken.None))?.OfType<Node>().ToList();
            if (plans == null)
            {
                return;
            }
            plans.ForEach(plan => plan.IsExpanded = true);
            for (var offset = 0; offset < adapter.Count; offset += 500)
            {
                await adapter.LoadDataByPiece(offset, 500, CancellationToken.None);
            }
            plans.ForEach(plan => plan.IsExpanded = false);
            ExhibitionTree.DataContext = plans;
        }
    }
}

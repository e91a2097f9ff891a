using ControlLibrary;
using EvroVo.Common.Commands;
using EvroVo.Common.Tool;
using EvroVo.Common.Views;
using EvroVo.Controls.Filters;
using EvroVo.Domain.Data.Material;
using EvroVo.Module.Material.Views.Validatons;
using EvroVo.Module.Material.Views.ViewModels.DeliveryManage.AdZenmeNia;
using System.Windows;
using System.Windows.Controls;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// ZenmeNiaVideoManage.xaml 的交互逻辑
    /// </summary>
    public partial class ZenmeNiaVideoManage : UserControl
    {
        /// <summary>
        /// Code-behind holds no logic; the filter indicator, popup toggle, data grid and status
        /// selector are declared in the XAML and created by the call below.
        /// </summary>
        public ZenmeNiaVideoManage()
        {
            // InitializeComponent must run first, or the named elements stay null.
            InitializeComponent();
        }
    }
}

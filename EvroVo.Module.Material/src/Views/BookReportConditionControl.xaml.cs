using System.Windows.Controls;

namespace EvroVo.Module.Material.Views
{
    /// <summary>
    /// The booking conditions of the reports page (EffectManage): report type, level and time unit.
    /// </summary>
    public partial class BookReportConditionControl : UserControl
    {
        public BookReportConditionControl()
        {
            InitializeComponent();
        }
    }
}

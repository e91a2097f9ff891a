/*
 * Dialog with no logic beyond loading its XAML; AccountModule assigns its view model when opening
 * it.
 */
using EvroVo.Controls;

namespace EvroVo.Module.Account.Views
{
    /// <summary>
    /// QueryUserConsum.xaml 的交互逻辑
    /// </summary>
    public partial class QueryUserConsum : DialogWindow
    {
        public QueryUserConsum()
        {
            InitializeComponent();
        }
    }
}

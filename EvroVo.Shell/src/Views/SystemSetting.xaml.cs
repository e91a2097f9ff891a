using EvroVo.Controls;

namespace EvroVo.Shell.Views
{
    /// <summary>
    /// The system settings dialog; its view model is set by the shell's SystemSetting handler.
    /// </summary>
    public partial class SystemSetting : DialogWindow
    {
        public SystemSetting()
        {
            InitializeComponent();
        }
    }
}

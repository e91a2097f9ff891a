/*
 * Rebinds the WPF Delete command so that Ctrl+D becomes its only keyboard gesture.
 */
using System.Windows.Input;

namespace EvroVo.Controls
{
    public class ControlModule
    {
        public static void Init()
        {
            ApplicationCommands.Delete.InputGestures.Clear();
            ApplicationCommands.Delete.InputGestures.Add(new KeyGesture(Key.D, ModifierKeys.Control));
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EvroVo.Controls.SearchFilter
{
    /// <summary>
    /// Switches a named TabControl of the open windows to one of its tabs.
    /// </summary>
    public static class TabNavigateHelper
    {
        /// <summary>
        /// Selects tab <paramref name="index"/> of the first shown TabControl named
        /// <paramref name="tabControlName"/>; nothing happens when none is found or the index is out of range.
        /// </summary>
        public static void RequestNavigate(string tabControlName, int index)
        {
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (Window window in Application.Current.Windows)
                {
                    var tabControl = FindTabControl(window, tabControlName);
                    if (tabControl != null)
                    {
                        if (index >= 0 && index < tabControl.Items.Count)
                        {
                            tabControl.SelectedIndex = index;
                        }
                        return;
                    }
                }
            });
        }

        private static TabControl FindTabControl(DependencyObject parent, string name)
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is TabControl tabControl && tabControl.Name == name)
                {
                    return tabControl;
                }
                var found = FindTabControl(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}

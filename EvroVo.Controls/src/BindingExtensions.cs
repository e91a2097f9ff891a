using System.Windows;
using System.Windows.Data;

namespace EvroVo.Controls
{
    public static class BindingExtensions
    {
        /// <summary>
        /// Binds a property of any dependency object (a grid column, say), as FrameworkElement.SetBinding does.
        /// </summary>
        public static BindingExpressionBase SetBinding(this DependencyObject target, DependencyProperty property, BindingBase binding)
        {
            return BindingOperations.SetBinding(target, property, binding);
        }
    }
}

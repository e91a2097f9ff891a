/*
 * An attached boolean flag, defaulting to false, that an element can set to turn off transitions.
 * The Get and Set accessors let XAML use it.
 */
using System.Windows;

namespace EvroVo.Controls
{

    public static class TransitionAssist
    {
        /// <summary>
        /// Inherits lets a value set on a container apply to all its descendants unless one of them
        /// sets its own value.
        /// </summary>
        public static readonly DependencyProperty DisableTransitionsProperty =
            DependencyProperty.RegisterAttached("DisableTransitions", typeof(bool), typeof(TransitionAssist), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static void SetDisableTransitions(DependencyObject element, bool value)
        {
            element.SetValue(DisableTransitionsProperty, value);
        }

        public static bool GetDisableTransitions(DependencyObject element)
        {
            return (bool)element.GetValue(DisableTransitionsProperty);
        }
    }

}

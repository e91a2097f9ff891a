/*
 * Defines a Button that carries an IsOpen flag (default false) and arbitrary DropDownContent as
 * dependency properties, so a style can bind a popup to them. Nothing in the class sets IsOpen
 * itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvroVo.Controls
{

    public class DropDownButton : Button
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen",
                typeof(bool), typeof(DropDownButton), new PropertyMetadata(false));
        public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register("DropDownContent",
            typeof(object), typeof(DropDownButton), new PropertyMetadata(null));

        static DropDownButton()
        {
            // Points the default style key at this type, so WPF looks up the theme style keyed by
            // DropDownButton rather than the one for Button.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButton), new FrameworkPropertyMetadata(typeof(DropDownButton)));
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public object DropDownContent
        {
            get { return GetValue(DropDownContentProperty); }
            set { SetValue(DropDownContentProperty, value); }
        }
    }
}

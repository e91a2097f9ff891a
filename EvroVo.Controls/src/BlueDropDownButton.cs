/*
 * A WPF button carrying an open/closed flag and arbitrary drop-down content as dependency
 * properties, so a style or template can bind to them.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvroVo.Controls
{
    public class BlueDropDownButton : Button
    {
        public static readonly DependencyProperty IsOpenProperty;

        public static readonly DependencyProperty BlueDropDownContentProperty;
        static BlueDropDownButton()
        {
            // IsOpen defaults to false and has no change callback, so setting it only stores the
            // value.
            IsOpenProperty = DependencyProperty.Register("IsOpen",
            typeof(bool),
            typeof(BlueDropDownButton),
            new PropertyMetadata(false));

            BlueDropDownContentProperty = DependencyProperty.Register("BlueDropDownContent",
                typeof(object),
                typeof(BlueDropDownButton),
                new PropertyMetadata(null));

            // Without this override the control would keep using Button's default style rather
            // than one keyed to this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BlueDropDownButton),
            new FrameworkPropertyMetadata(typeof(BlueDropDownButton)));
        }
        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }
        public object BlueDropDownContent
        {
            get
            {
                return GetValue(BlueDropDownContentProperty);
            }
            set
            {
                SetValue(BlueDropDownContentProperty, value);
            }
        }
    }
}

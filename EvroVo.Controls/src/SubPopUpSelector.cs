/*
 * Declares a lookless control that carries a display name, a child item sequence and a nullable
 * checked state as dependency properties. All layout and interaction are left to its default
 * style. No logic runs in the class itself; bindings in the template and from outside read and
 * write these three values.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace EvroVo.Controls
{
    public class SubPopUpSelector : Control
    {
        /// <summary>
        /// 标识 Display 依赖项属性。
        /// </summary>
        public static readonly DependencyProperty DisplayProperty =
            DependencyProperty.Register(nameof(Display), typeof(string), typeof(SubPopUpSelector), new PropertyMetadata(string.Empty));

        /// <summary>
        /// 标识 SunItems 依赖项属性。
        /// </summary>
        public static readonly DependencyProperty SunItemsProperty =
            DependencyProperty.Register(nameof(SunItems), typeof(IEnumerable), typeof(SubPopUpSelector), new PropertyMetadata(null));

        /// <summary>
        /// 标识 IsChecked 依赖项属性。
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register(nameof(IsChecked), typeof(bool?), typeof(SubPopUpSelector), new PropertyMetadata(false));

        static SubPopUpSelector()
        {
            // Points the style lookup at this type, so the control takes the default style keyed
            // by SubPopUpSelector rather than the one for Control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SubPopUpSelector), new FrameworkPropertyMetadata(typeof(SubPopUpSelector)));
        }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string Display
        {
            get { return (string)GetValue(DisplayProperty); }
            set { SetValue(DisplayProperty, value); }
        }

        /// <summary>
        /// 子元素集合
        /// </summary>
        public IEnumerable SunItems
        {
            // Any IEnumerable is accepted, and the value stays null until one is assigned.
            get { return (IEnumerable)GetValue(SunItemsProperty); }
            set { SetValue(SunItemsProperty, value); }
        }

        /// <summary>
        /// 选中状态
        /// </summary>
        public bool? IsChecked
        {
            // Because the type is bool?, IsChecked can hold null as a third state besides true and
            // false; it starts as false.
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
    }
}

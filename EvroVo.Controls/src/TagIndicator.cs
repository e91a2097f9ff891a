/*
 * Shows a count of semicolon-separated tags and shows the full tag string as a tooltip,
 * recomputing both whenever Tags changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace EvroVo.Controls
{
    public class TagIndicator : Control
    {
        /// <summary>
        /// Count is read-only to callers; only TagsChangedCallback sets it, through this key.
        /// </summary>
        public static readonly DependencyPropertyKey CountPropertyKey = DependencyProperty.RegisterReadOnly("Count", typeof(int), typeof(TagIndicator), new PropertyMetadata(0));
        public static DependencyProperty CountProperty = CountPropertyKey.DependencyProperty;
        public static readonly DependencyProperty TagsProperty = DependencyProperty.Register("Tags", typeof(string), typeof(TagIndicator), new PropertyMetadata(string.Empty,TagsChangedCallback));

        static TagIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TagIndicator), new FrameworkPropertyMetadata(typeof(TagIndicator)));
        }

        public int Count
        {
            get { return (int)this.GetValue(CountProperty); }
        }

        public string Tags
        {
            get { return (string)this.GetValue(TagsProperty); }
            set { this.SetValue(TagsProperty, value); }
        }

        public static void TagsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var btn = (d as TagIndicator);
            var str = e.NewValue?.ToString();
            // Split keeps empty entries, so "a;b;c" counts 3 and the trailing separator in "a;"
            // counts 2. Null or empty text counts 0 and clears the tooltip.
            btn.SetValue(CountPropertyKey, string.IsNullOrEmpty(str) ? 0 : str.Split(';').Length);
            btn.ToolTip = string.IsNullOrEmpty(str) ? null : str;
        }
    }
}

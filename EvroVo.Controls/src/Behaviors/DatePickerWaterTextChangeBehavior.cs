/*
 * Replaces the watermark text of a DatePicker after it has loaded. On Loaded, it finds the first
 * DatePickerTextBox in the picker's visual tree and gives fixed text to the ContentControl named
 * PART_Watermark in that text box's template. If any of these is missing, nothing changes.
 */
namespace EvroVo.Controls.Behaviors
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Interactivity;
    using System.Windows.Media;

    public class DatePickerWaterTextChangeBehavior : Behavior<DatePicker>
    {
        /// <summary>
        /// Returns the first descendant of type T in child order, checking each child before its
        /// own subtree. It returns null for a null root or when nothing matches.
        /// </summary>
        public static T GetChildOfType<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj == null)
            {
                return null;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(depObj, i);

                var result = (child as T) ?? GetChildOfType<T>(child);

                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // The work waits for Loaded because the template parts it looks for do not exist
            // before the template is applied.
            this.AssociatedObject.Loaded += this.OnDatePickerLoaded;
        }

        private void OnDatePickerLoaded(object sender, RoutedEventArgs e)
        {
            DatePicker picker = sender as DatePicker;
            if (picker == null) { return; }

            var datePickerTextBox = GetChildOfType<DatePickerTextBox>(picker);
            if (datePickerTextBox == null) { return; }

            var watermark = datePickerTextBox.Template.FindName("PART_Watermark", datePickerTextBox) as ContentControl;
            if (watermark == null) { return; };
            watermark.Content = "选择日期";
        }
    }
}

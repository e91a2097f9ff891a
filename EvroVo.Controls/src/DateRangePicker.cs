/*
 * A WPF control lets the user pick a date range, either through two calendars in its template or
 * through preset buttons, and shows the result as text in DateRange. OnApplyTemplate wires the
 * named template parts to ConfirmDateRange. ConfirmDateRange sets StartDate and EndDate for a
 * preset, puts them in order, rewrites DateRange and closes the popup through IsOpen. The Loaded
 * handler fills DateRange once from the starting dates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace EvroVo.Controls
{
    public class DateRangePicker : Control
    {
        public static readonly DependencyProperty DateRangeProperty =
            DependencyProperty.Register("DateRange", typeof(string), typeof(DateRangePicker), new PropertyMetadata(null));
        /// <summary>
        /// DateTime.Now is read once, when the static field is initialised, so every instance
        /// defaults to the moment the type was first used and not to its own creation time.
        /// </summary>
        public static readonly DependencyProperty StartDateProperty =
            DependencyProperty.Register("StartDate", typeof(DateTime), typeof(DateRangePicker), new PropertyMetadata(DateTime.Now));
        public static readonly DependencyProperty EndDateProperty =
            DependencyProperty.Register("EndDate", typeof(DateTime), typeof(DateRangePicker), new PropertyMetadata(DateTime.Now));
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(DateRangePicker), new PropertyMetadata(false));
        public static readonly DependencyProperty DisplayDateEndProperty =
            DependencyProperty.Register("DisplayDateEnd", typeof(DateTime), typeof(DateRangePicker), new PropertyMetadata(DateTime.Now));
        public static readonly DependencyProperty DisplayDateStartProperty =
            DependencyProperty.Register("DisplayDateStart", typeof(DateTime), typeof(DateRangePicker), new PropertyMetadata(DateTime.MinValue));

        static DateRangePicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateRangePicker), new FrameworkPropertyMetadata(typeof(DateRangePicker)));
        }

        public DateRangePicker()
        {
            this.Loaded += DateRangePicker_Loaded;
        }

        private void DateRangePicker_Loaded(object sender, RoutedEventArgs e)
        {
            // Uses the same text format as ConfirmDateRange, so the text matches the defaults or
            // bound dates before any confirmation.
            DateRange = StartDate.ToString("yyyy-MM-dd") + "～" + EndDate.ToString("yyyy-MM-dd");
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            (Template.FindName("btnConfirm", this) as Button).Click += (s, e) => ConfirmDateRange();
            (Template.FindName("btnYesterday", this) as Button).Click += (s, e) => ConfirmDateRange("yesterday");
            (Template.FindName("btnWeek", this) as Button).Click += (s, e) => ConfirmDateRange("week");
            (Template.FindName("btnLastweek", this) as Button).Click += (s, e) => ConfirmDateRange("lastweek");
            (Template.FindName("btnThirty", this) as Button).Click += (s, e) => ConfirmDateRange("thirty");
            (Template.FindName("btnMonth", this) as Button).Click += (s, e) => ConfirmDateRange("month");
            (Template.FindName("btnLastmonth", this) as Button).Click += (s, e) => ConfirmDateRange("lastmonth");

            (Template.FindName("CalendarBegin", this) as Calendar).PreviewMouseUp += CalendarBegin_PreviewMouseUp;
            (Template.FindName("CalendarEnd", this) as Calendar).PreviewMouseUp += CalendarBegin_PreviewMouseUp;
        }

        private void CalendarBegin_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // After a date click, the Calendar leaves mouse capture on its CalendarItem. Releasing
            // it lets the next click reach other template controls, such as the confirm button, on
            // the first try.
            if (Mouse.Captured is CalendarItem)
            {
                Mouse.Capture(null);
            }
        }

        public string DateRange
        {
            get { return (string)GetValue(DateRangeProperty); }
            set { SetValue(DateRangeProperty, value); }
        }

        public DateTime StartDate
        {
            get { return (DateTime)GetValue(StartDateProperty); }
            set { SetValue(StartDateProperty, value); }
        }

        public DateTime EndDate
        {
            get { return (DateTime)GetValue(EndDateProperty); }
            set { SetValue(EndDateProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public DateTime DisplayDateStart
        {
            get { return (DateTime)GetValue(DisplayDateStartProperty); }
            set { SetValue(DisplayDateStartProperty, value); }
        }

        public DateTime DisplayDateEnd
        {
            get { return (DateTime)GetValue(DisplayDateEndProperty); }
            set { SetValue(DisplayDateEndProperty, value); }
        }

        private static void OnDateChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// With no param, the method keeps StartDate and EndDate as the calendars or bindings left
        /// them and only orders and formats them. An unknown param behaves the same way.
        /// </summary>
        private void ConfirmDateRange(string param = null)
        {
            if (!string.IsNullOrEmpty(param))
            {
                switch (param)
                {
                    case "today":
                        EndDate = StartDate = DateTime.Now;
                        break;
                    case "yesterday":
                        EndDate = StartDate = DateTime.Now.AddDays(-1);
                        break;
                    case "week":
                        // This covers the seven days before today. A time-of-day component stays
                        // on both dates, but only the yyyy-MM-dd part reaches DateRange.
                        StartDate = DateTime.Now.AddDays(-7);
                        EndDate = DateTime.Now.AddDays(-1);
                        break;
                    case "thirty":
                        StartDate = DateTime.Now.AddDays(-30);
                        EndDate = DateTime.Now.AddDays(-1);
                        break;
                    case "lastweek":
                        var begin = DateTime.Now;
                        // DayOfWeek counts from Sunday as 0, so n steps back to this week's Sunday
                        // and last steps forward to this Saturday. On a Wednesday (3), n is -3 and
                        // last is 3, so the range runs from 10 days ago (last Sunday) to 4 days
                        // ago (last Saturday).
                        var n = Convert.ToDouble(0 - begin.DayOfWeek);
                        var last = Convert.ToDouble(DayOfWeek.Saturday - begin.DayOfWeek);
                        StartDate = begin.AddDays(n - 7);
                        EndDate = begin.AddDays(last - 7);
                        break;
                    case "month":
                        // Formatting with a literal day of 01 and parsing it back gives midnight
                        // on the first of the current month. On the 1st itself, EndDate
                        // (yesterday) is earlier, so the swap below reorders them.
                        StartDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-01"));
                        EndDate = DateTime.Now.AddDays(-1);
                        break;
                    case "lastmonth":
                        StartDate = DateTime.Parse(DateTime.Now.AddMonths(-1).ToString("yyyy-MM-01"));
                        // The day before the first of this month is the last day of the previous
                        // month, whatever its length.
                        EndDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-01")).AddDays(-1);
                        break;
                }
            }
            // This ensures StartDate is never after EndDate when the range is shown, for example
            // when the end calendar was set to an earlier day than the start.
            if (StartDate > EndDate)
            {
                var tmp = StartDate;
                StartDate = EndDate;
                EndDate = tmp;
            }
            DateRange = StartDate.ToString("yyyy-MM-dd") + "～" + EndDate.ToString("yyyy-MM-dd");
            IsOpen = false;
        }

        /// <summary>
        /// Returns null or empty input as is, and any string DateTime.TryParse rejects unchanged. A
        /// parsable value is reduced to its yyyy-MM-dd date, so any time part is dropped.
        /// </summary>
        public static string DateFormat(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            DateTime n;
            if (DateTime.TryParse(str, out n))
            {
                return n.ToString("yyyy-MM-dd");
            }
            return str;
        }
    }
}

/*
 * Lets the user pick a start date on calendar c1 and an end date on c2, and publishes the pair
 * through SelectDateSpan. Each calendar's selection handler clears the other calendar's date when
 * it falls on the wrong side, and blacks out the days in the other calendar that would reverse the
 * order. DataLimit decides which days the calendars show and which spans enable the confirm
 * button. Confirm stores the span and cancel stores null, and both then close the nearest
 * enclosing Popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace EvroVo.Controls
{
    /// <summary>
    /// CustomDateSpanSelect.xaml 的交互逻辑
    /// </summary>
    public partial class CustomDateSpanSelect : UserControl
    {
        public static readonly DependencyProperty SelectDateSpanProperty = DependencyProperty.Register("SelectDateSpan", typeof(Tuple<DateTime, DateTime>), typeof(CustomDateSpanSelect), new PropertyMetadata(null));
        /// <summary>
        /// The default is Last90Days, and the callback runs only when a different value is set, so
        /// a control left at the default keeps the constructor's dates and the limits set in
        /// Loaded.
        /// </summary>
        public static readonly DependencyProperty DataLimitProperty = DependencyProperty.Register("DataLimit", typeof(DataSpanLimit), typeof(CustomDateSpanSelect), new PropertyMetadata(DataSpanLimit.Last90Days, new PropertyChangedCallback(OnDataLimitChangedCallback)));

        public CustomDateSpanSelect()
        {
            InitializeComponent();
            // Both calendars start on yesterday, and these dates are set before the start and end
            // handlers are attached below.
            var date = DateTime.Today.AddDays(-1);
            this.c1.SelectedDate = date;
            this.c2.SelectedDate = date;
            this.c1.PreviewMouseUp += new MouseButtonEventHandler(CalendarPreviewMouseUp);
            this.c2.PreviewMouseUp += new MouseButtonEventHandler(CalendarPreviewMouseUp);
            this.c1.SelectedDatesChanged += new EventHandler<SelectionChangedEventArgs>(StartSelectedDatesChanged);
            this.c2.SelectedDatesChanged += new EventHandler<SelectionChangedEventArgs>(EndSelectedDatesChanged);
            this.Loaded += new RoutedEventHandler(CustomDateSpanSelect_Loaded);
        }

        /// <summary>
        /// When c2 changes, c1 first loses its date if that date is later than the new end. Then
        /// every day in c1 from the day after the end up to c2's DisplayDateEnd (or now) is blacked
        /// out. For example, an end of 10 March blocks the start calendar from 11 March onward.
        /// </summary>
        void EndSelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (c2.SelectedDate == null)
            {
                return;
            }
            if (c1.SelectedDate > c2.SelectedDate)
            {
                c1.SelectedDate = null;
            }
            c1.BlackoutDates.Clear();
            CalendarDateRange range = new CalendarDateRange(c2.SelectedDate.Value.AddDays(1), c2.DisplayDateEnd ?? DateTime.Now);
            c1.BlackoutDates.Add(range);
        }

        /// <summary>
        /// Mirrors the end handler: in c2 it blacks out everything from c1's DisplayDateStart (or
        /// DateTime.MinValue) up to the day before the new start, so the end cannot come before the
        /// start.
        /// </summary>
        void StartSelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (c1.SelectedDate == null)
            {
                return;
            }
            if (c2.SelectedDate < c1.SelectedDate)
            {
                c2.SelectedDate = null;
            }
            c2.BlackoutDates.Clear();
            CalendarDateRange range = new CalendarDateRange(c1.DisplayDateStart ?? DateTime.MinValue, c1.SelectedDate.Value.AddDays(-1));
            c2.BlackoutDates.Add(range);
        }

        void CustomDateSpanSelect_Loaded(object sender, RoutedEventArgs e)
        {
            // Any and Last90Days stop both calendars at today; From2012ToYesterday gets its limits
            // from the change callback instead.
            if (DataLimit == DataSpanLimit.Any || DataLimit == DataSpanLimit.Last90Days)
            {
                c1.DisplayDateEnd = DateTime.Today;
                c2.DisplayDateEnd = DateTime.Today;
            }
            Mouse.Capture(null);
        }

        public Tuple<DateTime, DateTime> SelectDateSpan
        {
            get { return (Tuple<DateTime, DateTime>)GetValue(SelectDateSpanProperty); }
            set { SetValue(SelectDateSpanProperty, value); }
        }

        public DataSpanLimit DataLimit
        {
            get { return (DataSpanLimit)GetValue(DataLimitProperty); }
            set { SetValue(DataLimitProperty, value); }
        }

        /// <summary>
        /// The ranges are set before the display and selected dates, so the later values fall
        /// inside them. From2012ToYesterday limits both calendars to 1 January 2012 through
        /// yesterday and selects yesterday. Any other value removes the limits and selects today.
        /// Setting SelectedDate also runs the start and end handlers, which rebuild the blackouts.
        /// </summary>
        public static void OnDataLimitChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dateSpanSelect = d as CustomDateSpanSelect;
            var yesDay = DateTime.Today.AddDays(-1);
            if ((DataSpanLimit)e.NewValue == DataSpanLimit.From2012ToYesterday)
            {
                dateSpanSelect.c1.DisplayDateStart = new DateTime(2012, 1, 1);
                dateSpanSelect.c1.DisplayDateEnd = yesDay;

                dateSpanSelect.c2.DisplayDateStart = new DateTime(2012, 1, 1);
                dateSpanSelect.c2.DisplayDateEnd = yesDay;

                dateSpanSelect.c1.DisplayDate = yesDay;
                dateSpanSelect.c2.DisplayDate = yesDay;

                dateSpanSelect.c1.SelectedDate = yesDay;
                dateSpanSelect.c2.SelectedDate = yesDay;
            }
            else
            {
                dateSpanSelect.c1.DisplayDateStart = null;
                dateSpanSelect.c1.DisplayDateEnd = null;

                dateSpanSelect.c2.DisplayDateStart = null;
                dateSpanSelect.c2.DisplayDateEnd = null;

                dateSpanSelect.c1.DisplayDate = DateTime.Today;
                dateSpanSelect.c2.DisplayDate = DateTime.Today;

                dateSpanSelect.c1.SelectedDate = DateTime.Today;
                dateSpanSelect.c2.SelectedDate = DateTime.Today;
            }
        }

        /// <summary>
        /// Both dates are read with .Value, so the method depends on both calendars having a
        /// selection, which SelectedDatesChanged checks before enabling the button. The loop walks
        /// the logical Parent chain to a Popup; with no Popup ancestor, nothing is closed.
        /// </summary>
        private void ConfirmBtnClick(object sender, RoutedEventArgs e)
        {
            this.SelectDateSpan = new Tuple<DateTime, DateTime>(c1.SelectedDate.Value, c2.SelectedDate.Value);

            FrameworkElement parent = this;
            while (!(parent is Popup) && parent != null)
                parent = parent.Parent as FrameworkElement;

            if (parent != null)
            {
                (parent as Popup).IsOpen = false;
            }

        }

        private void CancelBtnClick(object sender, RoutedEventArgs e)
        {
            this.SelectDateSpan = null;

            FrameworkElement parent = this;
            while (!(parent is Popup) && parent != null)
                parent = parent.Parent as FrameworkElement;

            if (parent != null)
            {
                (parent as Popup).IsOpen = false;
            }
        }

        /// <summary>
        /// Enables ConfirmBtn only when both dates are set and the span fits DataLimit. Under
        /// Last90Days the end must be no later than today and the start fewer than 90 days back, so
        /// a start 89 days ago passes and one 90 days ago fails. Under From2012ToYesterday the end
        /// must be before today and the start no earlier than 2012.
        /// </summary>
        private void SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            var flag = false;
            if (c1.SelectedDate != null && c2.SelectedDate != null)
            {
                var tmpStart = c1.SelectedDate.Value;
                var tmpEnd = c2.SelectedDate.Value;

                if (DataLimit == DataSpanLimit.Last90Days)
                {
                    flag = tmpEnd <= DateTime.Today && tmpStart <= tmpEnd && (DateTime.Today - tmpStart).Days < 90;
                }
                else if (this.DataLimit == DataSpanLimit.From2012ToYesterday)
                {
                    flag = tmpEnd < DateTime.Today && tmpStart <= tmpEnd && tmpStart >= new DateTime(2012, 1, 1);
                }
                else
                {
                    flag = true;
                }
            }
            this.ConfirmBtn.IsEnabled = flag;
        }

        /// <summary>
        /// A calendar item keeps the mouse captured after a click; releasing it lets the next click
        /// reach other controls directly.
        /// </summary>
        private void CalendarPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.Captured is CalendarItem)
            {
                Mouse.Capture(null);
            }
        }
    }
}

/*
 * A date-range filter for a grid column, with inclusive From and To dates, that both matches items
 * in memory and produces an SQL condition string. IsMatch reads each item's date through a cached
 * getter built from Key, which DateGridFilterExtend sets from the column, and compares only the
 * date parts. When the filter turns on, OnIsActiveChaned swaps a reversed range and writes
 * SqlFilter. When it turns off, it restores the yesterday-to-today range and clears SqlFilter.
 */
using System;
using System.Windows;
using System.Globalization;

namespace EvroVo.Controls.Filters
{
    public class DateTimeFilterView : FilterViewBase, ISqlFilter
    {
        private Func<object, DateTime?> getter;

        public DateTimeFilterView()
        {
        }

        static DateTimeFilterView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(DateTimeFilterView),
                new FrameworkPropertyMetadata(typeof(DateTimeFilterView)));
        }

        public override void IsMatch(FilterPresenter sender, FilterEventArgs e)
        {
            // Only narrows items still accepted by earlier filters; an item that is already
            // rejected is left as it is.
            if (e.Accepted)
            {
                var dateTimeValue = Getter(e.Item);
                // Items with no date never pass the range.
                if (dateTimeValue.HasValue == false)
                {
                    e.Accepted = false;
                    return;
                }

                var filterDate = dateTimeValue.Value.Date;
                var from = this.From.HasValue ? From.Value.Date : (DateTime?)null;
                var to = this.To.HasValue ? To.Value.Date : (DateTime?)null;
                // Both sides are DateTime? values, so if From or To is null the lifted comparison
                // is false and every dated item is rejected.
                if (filterDate >= from && filterDate <= to)
                {
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = false;
                }
            }
        }

        protected override void OnIsActiveChaned(bool isActive)
        {
            if (!isActive)
            {
                this.From = DateTime.Today.AddDays(-1);
                this.To = DateTime.Today;

                SqlFilter = null;
            }
            else
            {
                // A reversed range is swapped before the SQL is built, so the lower bound always
                // comes from From.
                if (this.From > this.To)
                {
                    var tmp = this.From;
                    this.From = this.To;
                    this.To = tmp;
                }
                // To is formatted with 23:59:59 so rows with a time of day on the last date still
                // fall inside, which matches the date-only comparison in IsMatch.
                SqlFilter = $" {TargertFiled}>='{From?.ToString("yyyy-MM-dd")}' And {TargertFiled}<='{To?.ToString("yyyy-MM-dd 23:59:59")}' ";
            }
        }

        #region Prop

        /// <summary>
        /// These defaults are evaluated once, when the type's static fields are initialized, so
        /// they hold the day before and the day of first load, not of each new instance.
        /// </summary>
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register(
          "From", typeof(DateTime?), typeof(DateTimeFilterView), new PropertyMetadata(DateTime.Today.AddDays(-1)));

        public static readonly DependencyProperty ToProperty = DependencyProperty.Register(
            "To", typeof(DateTime?), typeof(DateTimeFilterView), new PropertyMetadata(DateTime.Today));

        public static readonly DependencyProperty DisplayDateStartProperty = DependencyProperty.Register(
            "DisplayDateStart", typeof(DateTime?), typeof(DateTimeFilterView), new PropertyMetadata(DateTime.Now.AddYears(-1)));


        /// <summary>
        /// 目标Filed
        /// </summary>
        public string TargertFiled { get; set; }

        /// <summary>
        /// SqlFilter 【size>500】
        /// </summary>
        public string SqlFilter { get; set; }

        /// <summary>
        /// 可空
        /// </summary>
        public bool IsNullAble { get; set; }

        protected Func<object, DateTime?> Getter
        {
            get
            {
                // Built on first use and then reused, so Key must be set and the presenter
                // available before the first IsMatch call.
                if (getter == null)
                {
                    propertyInfo = innerFilterPresenter.GetItemPropertyInfo(this.Key);
                    Func<object, object> getterItem = propertyInfo.Descriptor.GetValue;

                    // IsNullAble is read on every call. When it is false the value is cast to
                    // DateTime, so a null property value throws instead of giving null.
                    getter = t => IsNullAble ? ((DateTime?)getterItem(t)) : ((DateTime)getterItem(t));
                }
                return getter;
            }
        }

        public override string FilterDescription
        {
            get
            {
                var b = new System.Text.StringBuilder();
                b.Append(Convert.ToString(this.Header));
                b.Append(" 范围：");
                // A null From or To leaves that side of the dash empty.
                b.AppendFormat("{0}-{1}", From?.ToString("yyyy/MM/dd", DateTimeFormatInfo.InvariantInfo), To?.ToString("yyyy/MM/dd", DateTimeFormatInfo.InvariantInfo));
                return b.ToString();
            }
        }

        public DateTime? From
        {
            get { return (DateTime?)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public DateTime? To
        {
            get { return (DateTime?)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        public DateTime? DisplayDateStart
        {
            get { return (DateTime?)GetValue(DisplayDateStartProperty); }
            set { SetValue(DisplayDateStartProperty, value); }
        }
        #endregion

    }



}

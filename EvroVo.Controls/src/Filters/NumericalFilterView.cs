/*
 * Filters rows to a closed decimal range. Confirming switches the filter on only when both From
 * and To are set. Each switch then runs OnIsActiveChaned, which puts the bounds in order and
 * rebuilds SqlFilter before the presenter re-filters, so the SQL condition and IsMatch both see
 * From no greater than To. Switching off clears both bounds.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;

namespace EvroVo.Controls.Filters
{
    /// <summary>
    /// Keeps the rows whose number lies from From to To (both included).
    /// </summary>
    public class NumericalFilterView : FilterViewBase, ISqlFilter
    {
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register(
            "From", typeof(decimal?), typeof(NumericalFilterView), new PropertyMetadata(null));

        public static readonly DependencyProperty ToProperty = DependencyProperty.Register(
            "To", typeof(decimal?), typeof(NumericalFilterView), new PropertyMetadata(null));

        private Func<object, object> getter;

        static NumericalFilterView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericalFilterView), new FrameworkPropertyMetadata(typeof(NumericalFilterView)));
        }

        /// <summary>
        /// The column the SQL condition tests.
        /// </summary>
        public string TargertFiled { get; set; }

        public string SqlFilter { get; set; }

        public decimal? From
        {
            get { return (decimal?)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public decimal? To
        {
            get { return (decimal?)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        /// <summary>
        /// Formatted with the invariant culture, e.g. "Price 范围：2-10"; an unset bound prints as
        /// empty.
        /// </summary>
        public override string FilterDescription =>
            string.Format(CultureInfo.InvariantCulture, "{0} 范围：{1}-{2}", Convert.ToString(Header), From, To);

        protected Func<object, object> Getter
        {
            get
            {
                if (getter == null)
                {
                    // Looked up once by Key through innerFilterPresenter and cached; the getter
                    // returns the raw property value.
                    propertyInfo = innerFilterPresenter.GetItemPropertyInfo(Key);
                    getter = ((PropertyDescriptor)propertyInfo.Descriptor).GetValue;
                }
                return getter;
            }
        }

        /// <summary>
        /// "TargertFiled between From and To" while active (the bounds put in order), none otherwise.
        /// </summary>
        public virtual void UpdateSqlFilter(bool isActive)
        {
            // With From 10 and To 2 the bounds are swapped to 2 and 10, giving " Field>=2 and
            // Field<=10 "; a null bound makes the comparison false and skips the swap.
            if (From > To)
            {
                var tmp = From;
                From = To;
                To = tmp;
            }
            SqlFilter = isActive ? SqlCondition.Range(TargertFiled, From, To) : null;
        }

        /// <summary>
        /// Active once both bounds are given.
        /// </summary>
        protected override void Filter()
        {
            IsActive = From.HasValue && To.HasValue;
        }

        protected override void OnIsActiveChaned(bool isActive)
        {
            base.OnIsActiveChaned(isActive);
            UpdateSqlFilter(isActive);
            if (!isActive)
            {
                // The bounds are cleared after UpdateSqlFilter has already dropped the condition,
                // so the next confirm starts from empty bounds.
                From = null;
                To = null;
            }
        }

        public override void IsMatch(FilterPresenter sender, FilterEventArgs e)
        {
            if (e.Accepted)
            {
                var value = Getter(e.Item);
                if (value == null)
                {
                    e.Accepted = false;
                    return;
                }
                // Strings are read with the invariant culture, so "3.5" gives 3.5; a value that
                // cannot be converted to decimal throws. A null bound makes either comparison
                // false and rejects the row.
                var number = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                e.Accepted = number >= From && number <= To;
            }
        }
    }
}

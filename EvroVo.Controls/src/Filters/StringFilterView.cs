/*
 * Filters rows whose text contains FilterText. Confirming switches the filter on only for
 * non-empty text. OnIsActiveChaned then rebuilds SqlFilter before the presenter re-filters: a data
 * provider gets the LIKE condition, and an in-memory view goes through IsMatch. Switching off
 * empties FilterText.
 */
using System;
using System.Windows;

namespace EvroVo.Controls.Filters
{
    /// <summary>
    /// Keeps the rows whose text contains FilterText (case ignored in memory).
    /// </summary>
    public class StringFilterView : FilterViewBase, ISqlFilter
    {
        public static readonly DependencyProperty FilterTextProperty = DependencyProperty.Register(
            "FilterText", typeof(string), typeof(StringFilterView), new PropertyMetadata(null));

        private Func<object, string> getter;

        static StringFilterView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StringFilterView), new FrameworkPropertyMetadata(typeof(StringFilterView)));
        }

        /// <summary>
        /// The column the SQL condition tests.
        /// </summary>
        public string TargertFiled { get; set; }

        public string SqlFilter { get; set; }

        public string FilterText
        {
            get { return (string)GetValue(FilterTextProperty); }
            set { SetValue(FilterTextProperty, value); }
        }

        public override string FilterDescription => Convert.ToString(Header) + " 包含：" + FilterText;

        /// <summary>
        /// Reads the text of an item: the property named by Key.
        /// </summary>
        protected virtual Func<object, string> Getter
        {
            get
            {
                if (getter == null)
                {
                    propertyInfo = innerFilterPresenter.GetItemPropertyInfo(Key);
                    var descriptor = propertyInfo.Descriptor;
                    // Built once from the property named by Key and cached. A null property value
                    // gives null text, which IsMatch rejects.
                    getter = t => descriptor.GetValue(t)?.ToString();
                }
                return getter;
            }
        }

        /// <summary>
        /// "TargertFiled like '%FilterText%'" while active, none otherwise.
        /// </summary>
        public virtual void UpdateSqlFilter(bool isActive)
        {
            // With FilterText "50%" this gives " Field like '%50\%%' escape '\' ", so the % is
            // matched literally. How case is compared there is left to the database.
            SqlFilter = isActive ? SqlCondition.Contains(TargertFiled, FilterText) : null;
        }

        protected override void Filter()
        {
            // Empty or null text switches the filter off.
            IsActive = !string.IsNullOrEmpty(FilterText);
        }

        protected override void OnIsActiveChaned(bool isActive)
        {
            base.OnIsActiveChaned(isActive);
            UpdateSqlFilter(isActive);
            if (!isActive)
            {
                FilterText = null;
            }
        }

        public override void IsMatch(FilterPresenter sender, FilterEventArgs e)
        {
            if (e.Accepted)
            {
                var text = Getter(e.Item);
                // An ordinal search that ignores case, so "Abc" matches the text "xABCx". A null
                // FilterText falls back to the empty string, which every non-null text contains.
                e.Accepted = text != null && text.IndexOf(FilterText ?? "", StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }
    }
}

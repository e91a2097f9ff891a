/*
 * Filters rows to those whose target value is 0, driven by a single IsChecked dependency property.
 * Filter() produces the SQL condition "{TargertFiled}=0" and activates the filter. IsMatch applies
 * the same test in memory. Deactivation unchecks the box.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;

namespace EvroVo.Controls.Filters
{
    public class NotWildcardFilterView : FilterViewBase, ISqlFilter
    {
        private Func<object, object> getter;
        public static readonly System.Windows.DependencyProperty IsCheckedProperty =
            System.Windows.DependencyProperty.Register("IsChecked", typeof(bool), typeof(NotWildcardFilterView), new PropertyMetadata(false));

        static NotWildcardFilterView()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NotWildcardFilterView), new FrameworkPropertyMetadata(typeof(NotWildcardFilterView)));
        }

        public string TargertFiled
        {
            get;
            set;
        }

        public string SqlFilter
        {
            get;
            set;
        }

        public override string FilterDescription
        {
            get
            {
                // The header always appears; the label is appended only when checked, so an
                // unchecked filter describes as the header followed by " 包含：" alone.
                var sb = new StringBuilder();
                sb.Append(Convert.ToString(Header));
                sb.Append(" 包含：");
                if (IsChecked)
                    sb.Append("不可通配创意");
                return sb.ToString();
            }
        }

        protected Func<object, object> Getter
        {
            get
            {
                // Resolves the descriptor for Key on first use and caches its GetValue delegate,
                // also recording the lookup in the inherited propertyInfo field.
                if (getter == null)
                {
                    propertyInfo = innerFilterPresenter.GetItemPropertyInfo(Key);
                    getter = ((PropertyDescriptor)propertyInfo.Descriptor).GetValue;
                }
                return getter;
            }
        }

        public bool IsChecked
        {
            get
            {
                return (bool)GetValue(IsCheckedProperty);
            }
            set
            {
                SetValue(IsCheckedProperty, value);
            }
        }

        protected override void Filter()
        {
            // E.g. TargertFiled "g.IsWildcard" produces "g.IsWildcard=0".
            if (IsChecked)
            {
                SqlFilter = string.Format("{0}=0", TargertFiled);
                IsActive = true;
                return;
            }

            // Only IsActive changes on this path; SqlFilter keeps whatever value it last held.
            IsActive = false;
        }

        public override void IsMatch(FilterPresenter sender, FilterEventArgs e)
        {
            if (e.Accepted)
            {
                e.Accepted = false;
                var value = Getter(e.Item);
                // A null value rejects the row, because Accepted was already set to false above.
                if (value == null)
                    return;

                // The property value is cast directly to int, so it must be a boxed int.
                int val = (int)value;
                e.Accepted = IsChecked && val == 0;
            }
        }

        protected override void OnIsActiveChaned(bool isActive)
        {
            base.OnIsActiveChaned(isActive);
            if (!isActive)
            {
                IsChecked = false;
            }
        }
    }
}

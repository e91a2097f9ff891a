/*
 * Filters rows by a set of checked values. Each template check box passes itself to CheckItemCmd,
 * which records its Tag as checked or unchecked in itemSelectedMap, and confirming switches the
 * filter on when any Tag is checked. Each switch runs OnIsActiveChaned, which rebuilds SqlFilter
 * before the presenter re-filters. The presenter then either hands the SQL conditions to its data
 * provider or calls IsMatch for each row of its in-memory view. Switching off empties the map and
 * rebuilds the check boxes.
 */
using EvroVo.Controls.Presentation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvroVo.Controls.Filters
{
    /// <summary>
    /// Keeps the rows whose value is one of the checked items of ItemsSource. The template shows the
    /// items in InnerItemsControl as check boxes whose Tag is the item and whose Command is
    /// CheckItemCmd with the check box as parameter.
    /// </summary>
    [TemplatePart(Name = "InnerItemsControl", Type = typeof(ItemsControl))]
    public class EnumFilterView : FilterViewBase, ISqlFilter
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(EnumFilterView), new PropertyMetadata(null));

        protected ItemsControl innerItemsControl;

        /// <summary>
        /// Item → checked.
        /// </summary>
        protected Dictionary<object, bool> itemSelectedMap = new Dictionary<object, bool>();

        private ICommand checkItemCmd;
        private Func<object, object> getter;

        /// <summary>
        /// The column the SQL condition tests.
        /// </summary>
        public string TargertFiled { get; set; }

        public string SqlFilter { get; set; }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public ICommand CheckItemCmd => checkItemCmd ?? (checkItemCmd = new RelayCommand(OnItemChecked));

        /// <summary>
        /// Header followed by the checked Tags joined by commas; Tags kept in the map as false are
        /// left out.
        /// </summary>
        public override string FilterDescription =>
            Convert.ToString(Header) + " 包含：" + string.Join(",", itemSelectedMap.Where(b => b.Value).Select(b => Convert.ToString(b.Key)));

        protected Func<object, object> Getter
        {
            get
            {
                // The property named by Key is looked up once through innerFilterPresenter, which
                // throws when the items lack it, and is then cached, so a later change of Key is
                // not picked up.
                if (getter == null)
                {
                    propertyInfo = innerFilterPresenter.GetItemPropertyInfo(Key);
                    getter = ((PropertyDescriptor)propertyInfo.Descriptor).GetValue;
                }
                return getter;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            innerItemsControl = Template.FindName("InnerItemsControl", this) as ItemsControl;
        }

        protected virtual void OnItemChecked(object ckb)
        {
            var checkBox = ckb as CheckBox;
            if (checkBox != null && checkBox.Tag != null)
            {
                // Unchecking keeps the Tag with false instead of removing it; the SQL condition
                // and IsMatch both treat it as unchecked.
                itemSelectedMap[checkBox.Tag] = checkBox.IsChecked == true;
            }
        }

        /// <summary>
        /// "TargertFiled in (checked items)" while active, none otherwise.
        /// </summary>
        public virtual void UpdateSqlFilter(bool isActive)
        {
            // With Tags 1 and "A" checked this gives " Field in (1,'A') "; with none checked In
            // returns null and no condition is sent.
            SqlFilter = isActive ? SqlCondition.In(TargertFiled, itemSelectedMap.Where(b => b.Value).Select(b => b.Key)) : null;
        }

        protected override void Filter()
        {
            IsActive = itemSelectedMap.Values.Any(b => b);
        }

        /// <summary>
        /// Switching off unchecks every item.
        /// </summary>
        protected override void OnIsActiveChaned(bool isActive)
        {
            base.OnIsActiveChaned(isActive);
            UpdateSqlFilter(isActive);
            if (!isActive)
            {
                itemSelectedMap.Clear();
                if (innerItemsControl != null)
                {
                    // Setting the same ItemsSource again is no change, so it is cleared first to
                    // make the items control regenerate its check boxes, unchecked to match the
                    // emptied map.
                    innerItemsControl.ItemsSource = null;
                    innerItemsControl.ItemsSource = ItemsSource;
                }
            }
        }

        public override void IsMatch(FilterPresenter sender, FilterEventArgs e)
        {
            if (e.Accepted)
            {
                var value = Getter(e.Item);
                bool isChecked;
                // The row's value must equal a checked Tag by Equals and GetHashCode, e.g. a boxed
                // enum value against the same enum Tag; a null value is rejected.
                e.Accepted = value != null && itemSelectedMap.TryGetValue(value, out isChecked) && isChecked;
            }
        }
    }
}

/*
 * Connects a filter view, an indicator and a filter presenter for one data grid column. The
 * presenter comes from either ParentCollection or ParentDataSourceProvider. Each change handler
 * fetches it with FilterPresenter.TryGet and hands it, together with the templated popup, to the
 * FilterView. Changes to FilterView or Indicator rebind the view's active-changed command to the
 * indicator. The popup is only looked up in OnApplyTemplate, so the view receives a non-null
 * ParentPopup only when a parent source is set after the template has been applied.
 */
using EvroVo.Common.Utils;
using EvroVo.Controls.Virtualize;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace EvroVo.Controls.Filters
{
    /// <summary>
    /// Names the popup part that OnApplyTemplate looks up; a template without it leaves _innerPopup
    /// null.
    /// </summary>
    [TemplatePart(Name = "PART_FilterView", Type = typeof(Popup))]
    public class ColumnFilter : Control
    {
        /// Use this property if you want filter follow collection change.
        public static readonly DependencyProperty ParentCollectionProperty = DependencyProperty.Register(
            "ParentCollection", typeof(IEnumerable), typeof(ColumnFilter), new PropertyMetadata(null, OnParentCollectionChanged));

        /// Use this property in big data environment.
        public static readonly DependencyProperty ParentDataSourceProviderProperty = DependencyProperty.Register(
            "ParentDataSourceProvider", typeof(IDataSourceProvider), typeof(ColumnFilter), new PropertyMetadata(null, OnParentDataSourceProviderChanged));

        /// <summary>
        /// Changing either FilterView or Indicator runs ResetIndicator, so the binding is made
        /// whichever of the two is set last.
        /// </summary>
        public static readonly DependencyProperty FilterViewProperty = DependencyProperty.Register(
            "FilterView", typeof(FilterViewBase), typeof(ColumnFilter), new PropertyMetadata(null, ResetIndicator));

        public static readonly DependencyProperty IndicatorProperty = DependencyProperty.Register(
            "Indicator", typeof(object), typeof(ColumnFilter), new PropertyMetadata(null, ResetIndicator));

        /// <summary>
        /// Attached property that stores an arbitrary object on any DependencyObject, null by
        /// default and with no change callback.
        /// </summary>
        public static readonly DependencyProperty FilterProperty = DependencyProperty.RegisterAttached(
            "Filter", typeof(object), typeof(ColumnFilter), new PropertyMetadata(null));

        /// <summary>
        /// Presenter from the most recent parent source change. Every change replaces it, and it
        /// may be null, as the null checks below allow.
        /// </summary>
        FilterPresenter _innerFilterPresenter;
        Popup _innerPopup;

        /// <summary>
        /// Points the default style key at this type, so the control uses the style registered for
        /// ColumnFilter rather than the base Control style.
        /// </summary>
        static ColumnFilter() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColumnFilter), new FrameworkPropertyMetadata(typeof(ColumnFilter)));
        }

        public IEnumerable ParentCollection {
            get { return (IEnumerable)GetValue(ParentCollectionProperty); }
            set { SetValue(ParentCollectionProperty, value); }
        }

        public IDataSourceProvider ParentDataSourceProvider {
            get { return (IDataSourceProvider)GetValue(ParentDataSourceProviderProperty); }
            set { SetValue(ParentDataSourceProviderProperty, value); }
        }

        public FilterViewBase FilterView {
            get { return (FilterViewBase)GetValue(FilterViewProperty); }
            set { SetValue(FilterViewProperty, value); }
        }

        public object Indicator {
            get { return GetValue(IndicatorProperty); }
            set { SetValue(IndicatorProperty, value); }
        }

        public static object GetFilter(DependencyObject obj) {
            return obj.GetValue(FilterProperty);
        }

        public static void SetFilter(DependencyObject obj, object value) {
            obj.SetValue(FilterProperty, value);
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            _innerPopup = Template.FindName("PART_FilterView", this) as Popup;
            if (_innerPopup != null) {
                _innerPopup.Opened += InnerPopupOpened;
                // Marks mouse-down events raised in the popup as handled, so handlers further
                // along the route do not react to clicks inside the filter.
                _innerPopup.MouseDown += (s, e) => { e.Handled = true; };
            }
        }

        /// <summary>
        /// When the popup opens, passes the handle that Win32Helper.GetHwnd returns for it to
        /// Win32Helper.SetFocus.
        /// </summary>
        void InnerPopupOpened(object sender, EventArgs e) {
            Popup p = sender as Popup;
            if (p != null) {
                Win32Helper.SetFocus(Win32Helper.GetHwnd(p));
            }
        }

        /// <summary>
        /// Binds the view's FilterActiveChangedCommand to the indicator's OnFilterCmd. Nothing is
        /// bound unless Indicator is a FilterIndicator and FilterView is set.
        /// </summary>
        static void ResetIndicator(DependencyObject s, DependencyPropertyChangedEventArgs e) {
            var columnFilter = s as ColumnFilter;
            if (columnFilter != null && columnFilter.Indicator != null) {
                var indicator = columnFilter.Indicator as FilterIndicator;
                if (columnFilter.FilterView != null && indicator != null) {
                    Binding binding = new Binding("OnFilterCmd");
                    binding.Source = indicator;
                    BindingOperations.SetBinding(columnFilter.FilterView, FilterViewBase.FilterActiveChangedCommandProperty, binding);
                }
            }
        }

        static void OnParentCollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var columnFilter = d as ColumnFilter;
            // A set ParentDataSourceProvider takes precedence, and collection changes are then
            // ignored entirely.
            if (columnFilter.ParentDataSourceProvider == null) {
                columnFilter._innerFilterPresenter = FilterPresenter.TryGet(e.NewValue as IEnumerable);
                if (columnFilter.FilterView != null && columnFilter._innerFilterPresenter != null) {
                    columnFilter.FilterView.ParentPopup = columnFilter._innerPopup;
                    columnFilter.FilterView.innerFilterPresenter = columnFilter._innerFilterPresenter;
                }
                // Passes the indicator's Filters to the new presenter's CopyAndApplyFilter, or
                // null when Indicator is not a FilterIndicator. The call is skipped when no
                // presenter was found.
                columnFilter._innerFilterPresenter?.CopyAndApplyFilter((columnFilter.Indicator as FilterIndicator)?.Filters);
            }
        }

        static void OnParentDataSourceProviderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var columnFilter = d as ColumnFilter;
            // Unlike the collection handler, this runs regardless of ParentCollection and replaces
            // any presenter obtained from it.
            columnFilter._innerFilterPresenter = FilterPresenter.TryGet(e.NewValue as IDataSourceProvider);
            if (columnFilter.FilterView != null && columnFilter._innerFilterPresenter != null) {
                columnFilter.FilterView.ParentPopup = columnFilter._innerPopup;
                columnFilter.FilterView.innerFilterPresenter = columnFilter._innerFilterPresenter;
            }

            if (columnFilter._innerFilterPresenter != null) {
                columnFilter._innerFilterPresenter.DataProvider = columnFilter.ParentDataSourceProvider;
            }
        }
    }
}

/*
 * Converts a DataGridColumn to Visible when a filter view is attached to it through
 * DateGridFilterExtend and its ShowFilter flag is true. Any other value, including null or a
 * non-column, gives Collapsed. Conversion is one way only, since ConvertBack throws.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Globalization;

namespace EvroVo.Controls.Filters
{
    public class ColumnFilterVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            Visibility result = Visibility.Collapsed;
            if (value is DataGridColumn) {
                if (value is DataGridColumn column) {
                    var filter = column.GetValue(DateGridFilterExtend.FilterViewProperty);
                    var showFilter = DateGridFilterExtend.GetShowFilter(column);
                    if (filter != null && showFilter) {
                        result = Visibility.Visible;
                    }
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}

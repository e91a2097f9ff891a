/*
 * Attached properties that link a DataGrid column to a filter view and tell the view which item
 * property to read. When FilterView is set on a column, the view's Key comes from the column's
 * binding path, or from FilterBindingPath when the column has no binding. Setting
 * FilterBindingPath after FilterView also copies the path into the view's Key. In both cases the
 * column header becomes the view's Header, which the views use when building FilterDescription.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace EvroVo.Controls.Filters
{
    /// <summary>
    /// ShowFilter:暂时未启用
    /// FilterView：相应的FilterView
    /// FilterBindingPath：如果DataGridBoundColumn的ItemBinding为空，可以设置FilterBindingPath的值
    /// </summary>
    public class DateGridFilterExtend : DependencyObject
    {

        public static readonly DependencyProperty ShowFilterProperty =
            DependencyProperty.RegisterAttached("ShowFilter", typeof(bool), typeof(DateGridFilterExtend), new PropertyMetadata(true));

        public static bool GetShowFilter(DependencyObject obj)
        {
            return (bool)obj.GetValue(ShowFilterProperty);
        }

        public static void SetShowFilter(DependencyObject obj, bool value)
        {
            obj.SetValue(ShowFilterProperty, value);
        }


        public static readonly DependencyProperty FilterViewProperty =
            DependencyProperty.RegisterAttached("FilterView", typeof(object), typeof(DateGridFilterExtend),
                new PropertyMetadata(null, (s, e) =>
                {
                    // Only acts when the target is a DataGridColumn and the new value derives from
                    // FilterViewBase; any other value is stored with no side effects.
                    var c = s as DataGridColumn;
                    var fv = e.NewValue as FilterViewBase;
                    if (c != null && fv != null)
                    {
                        // A bound column's own binding path takes priority over FilterBindingPath,
                        // so a column bound to a path of Amount gives the view the Key "Amount"
                        // even if FilterBindingPath is also set.
                        var bc = s as DataGridBoundColumn;
                        if (bc != null && bc.Binding != null)
                        {
                            fv.Key = (bc.Binding as Binding).Path.Path;
                            fv.Header = c.Header;
                        }
                        else if (s.GetValue(DateGridFilterExtend.FilterBindingPathProperty) != null && fv!=null)
                        {
                            fv.Key = s.GetValue(DateGridFilterExtend.FilterBindingPathProperty).ToString();
                            fv.Header = c.Header;
                        }
                    }
                }));

        public static object GetFilterView(DependencyObject obj)
        {
            return obj.GetValue(FilterViewProperty);
        }

        public static void SetFilterView(DependencyObject obj, object value)
        {
            obj.SetValue(FilterViewProperty, value);
        }


        public static readonly DependencyProperty FilterBindingPathProperty =
            DependencyProperty.RegisterAttached("FilterBindingPath", typeof(string), typeof(DateGridFilterExtend),
                new PropertyMetadata(null, (s, e) =>
                {
                    var c = s as DataGridColumn;
                    // Reads the view that is already attached, so this handles the order where
                    // FilterBindingPath is assigned after FilterView; unlike the FilterView
                    // callback it sets the Key even on a bound column.
                    var fv = s.GetValue(DateGridFilterExtend.FilterViewProperty) as FilterViewBase;
                    if (c != null && fv != null && c.GetValue(DateGridFilterExtend.FilterBindingPathProperty) != null)
                    {
                        fv.Key = c.GetValue(DateGridFilterExtend.FilterBindingPathProperty).ToString();
                        fv.Header = c.Header;
                    }
                }));

        public static string GetFilterBindingPath(DependencyObject obj)
        {
            return (string)obj.GetValue(FilterBindingPathProperty);
        }

        public static void SetFilterBindingPath(DependencyObject obj, string value)
        {
            obj.SetValue(FilterBindingPathProperty, value);
        }

    }
}

/*
 * Binds one dependency property of a DataGrid column, picked by matching its header text, to a
 * path on the grid's DataContext. The binding is made once on attach and made again each time the
 * grid's DataContext changes, so it keeps following the current data.
 */
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace EvroVo.Controls.Behaviors
{
    using EvroVo.Controls.Filters;
    using System.Windows;

    public class DataGridColumnBindingBehavior : Behavior<DataGrid>
    {
        public string ColumnHeaderName { get; set; }

        public string ColumnProperty { get; set; }

        public BindingBase Binding { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();

            DoBinding();
            this.AssociatedObject.DataContextChanged += (s, e) => DoBinding();
        }

        /// <summary>
        /// Finds the first column whose header text equals ColumnHeaderName and skips columns with
        /// no header. It maps the ColumnProperty string to either CanUserSort or the filter
        /// extension's ShowFilter property, then binds that property.
        /// </summary>
        protected void DoBinding()
        {
            DataGrid dataGird = AssociatedObject;

            foreach (var column in dataGird.Columns)
            {
                if (column.Header != null && column.Header.ToString() == this.ColumnHeaderName)
                {
                    DependencyProperty property = null;
                    if (ColumnProperty == "CanUserSort")
                    property = DataGridColumn.CanUserSortProperty;

                    if (ColumnProperty == "DateGridFilterExtend.ShowFilter")
                    property = DateGridFilterExtend.ShowFilterProperty;

                    // Only the path of the supplied Binding is reused, and its source is replaced
                    // by the grid's current DataContext. A DataContext change must therefore
                    // rebuild the binding.
                    Binding binding = new Binding(((this.Binding as Binding).Path.Path));

                    binding.Source = dataGird.DataContext;

                    column.SetBinding(property, binding);
                    break;
                }
            }
        }
    }
}

/*
 * Mirrors a DataGrid's item count and selected-item count into two dependency properties that XAML
 * can bind to. On Loaded, a one-way binding to the grid's count feeds SourceItemsCount, and that
 * property's change callback copies each value into ItemsCount. Unloaded removes the binding.
 * Selection changes recompute SelectItemsCount, and so does the Loaded handler. Attach, detach,
 * counting and binding each test separately whether the grid is a VirtualizeDatagrid, so both
 * kinds of grid share the same paths.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace EvroVo.Controls.Behaviors
{
    public class DataGridItemsCountBindBehavior : Behavior<DataGrid>
    {
        /// <summary>
        /// Binding target only: its callback forwards every new value into ItemsCountProperty,
        /// which is the property consumers read.
        /// </summary>
        public static readonly DependencyProperty SourceItemsCountProperty =
            DependencyProperty.Register("SourceItemsCount", typeof(int), typeof(DataGridItemsCountBindBehavior),
                new PropertyMetadata(0, OnSourceItemsCountPropertyChangedCallback));

        public static readonly DependencyProperty ItemsCountProperty =
            DependencyProperty.Register("ItemsCount", typeof(int), typeof(DataGridItemsCountBindBehavior),
                new PropertyMetadata(0));


        /// <summary>
        /// Written only by OnDataGridSelectionChanged, so it stays at its default 0 until the grid
        /// has loaded.
        /// </summary>
        public static readonly DependencyProperty SelectItemsCountProperty =
          DependencyProperty.Register("SelectItemsCount", typeof(int), typeof(DataGridItemsCountBindBehavior),
              new PropertyMetadata(0));

        public static void OnSourceItemsCountPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            (d as DataGridItemsCountBindBehavior).SetValue(ItemsCountProperty, e.NewValue);
        }

        public int ItemsCount
        {
            get => (int)GetValue(ItemsCountProperty);
            // Assigning through this setter throws, so the value changes only through SetValue
            // inside this class.
            set => throw new Exception("An attempt ot modify Read-Only property");
        }


        public int SelectItemsCount
        {
            get => (int)GetValue(SelectItemsCountProperty);
            set => throw new Exception("An attempt ot modify Read-Only property");
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // A VirtualizeDatagrid is subscribed through its own SelectionChanged, whose handler
            // takes EventArgs. OnDetaching repeats the same type test so that the matching handler
            // is removed.
            if (AssociatedObject is VirtualizeDatagrid virtualObject)
            {
                virtualObject.SelectionChanged += OnVirtualizeDatagridSelectionChanged;
            }
            else
            {
                AssociatedObject.SelectionChanged += OnDataGridSelectionChanged;
            }
            AssociatedObject.Loaded += CreateBinding;
            AssociatedObject.Unloaded += ClearBinding;

        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject is VirtualizeDatagrid virtualObject)
            {
                virtualObject.SelectionChanged -= OnVirtualizeDatagridSelectionChanged;
            }
            else
            {
                AssociatedObject.SelectionChanged -= OnDataGridSelectionChanged;
            }
            AssociatedObject.Loaded -= CreateBinding;
            AssociatedObject.Unloaded -= ClearBinding;
        }

        private void OnVirtualizeDatagridSelectionChanged(object sender, EventArgs e)
        {
            OnDataGridSelectionChanged(null, null);

        }


        private void OnDataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes before load are ignored; CreateBinding calls this method again on
            // Loaded, so the starting count is still set.
            if (AssociatedObject.IsLoaded)
            {
                int? count;
                if (AssociatedObject is VirtualizeDatagrid virtualObject)
                {
                    count = virtualObject.SelectedIndexs?.Count();
                }
                else
                {
                    count = AssociatedObject.SelectedItems?.Count;
                }
                // A null collection gives a null count, which is stored as 0; three selected rows
                // store 3.
                SetValue(SelectItemsCountProperty, count.HasValue ? count.Value : 0);
            }
        }

        private void CreateBinding(object sender, RoutedEventArgs e)
        {
            OnDataGridSelectionChanged(null, null);
            // The path is resolved against the grid itself. With a plain DataGrid holding 5 rows,
            // SourceItemsCount becomes 5 and the callback sets ItemsCount to 5.
            Binding binding = new Binding(AssociatedObject is VirtualizeDatagrid ? nameof(VirtualizeDatagrid.ItemsCount) : "Items.Count") {Source = AssociatedObject, Mode = BindingMode.OneWay};
            BindingOperations.SetBinding(this, DataGridItemsCountBindBehavior.SourceItemsCountProperty, binding);
        }

        private void ClearBinding(object sender, RoutedEventArgs e)
        {
            // Clearing the binding returns SourceItemsCount to its default 0, which the callback
            // passes on to ItemsCount; the next Loaded binds again.
            BindingOperations.ClearBinding(this, SourceItemsCountProperty);
        }

    }
}

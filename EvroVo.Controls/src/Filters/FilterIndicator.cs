using EvroVo.Controls.Presentation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvroVo.Controls.Filters
{
    /// <summary>
    /// Lists the active filters of a view. A filter reports each switch on or off through
    /// OnFilterCmd (its FilterActiveChangedCommand); the indicator then lists or drops it and raises
    /// FilterStateChangedHandler with the filter as sender.
    /// </summary>
    public class FilterIndicator : Control
    {
        private ICommand onFilterCmd;
        private ICommand clearFilterCmd;

        static FilterIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FilterIndicator), new FrameworkPropertyMetadata(typeof(FilterIndicator)));
        }

        public event EventHandler<FilterChangedEventArgs> FilterStateChangedHandler;

        /// <summary>
        /// The active filters, in the order they were switched on.
        /// </summary>
        public ObservableCollection<object> Filters { get; } = new ObservableCollection<object>();

        public ICommand OnFilterCmd => onFilterCmd ?? (onFilterCmd = new RelayCommand(OnFilterStateChanged));

        /// <summary>
        /// Switches off the filter given as parameter, or every filter when there is none.
        /// </summary>
        public ICommand ClearFilterCmd => clearFilterCmd ?? (clearFilterCmd = new RelayCommand(filter =>
        {
            if (filter == null)
            {
                ClearAllFilter();
            }
            else
            {
                ((dynamic)filter).IsActive = false;
            }
        }));

        public void ClearAllFilter()
        {
            foreach (dynamic filter in Filters.ToList())
            {
                filter.IsActive = false;
            }
        }

        private void OnFilterStateChanged(object filter)
        {
            if (filter == null)
            {
                return;
            }
            bool isActive = ((dynamic)filter).IsActive;
            if (isActive)
            {
                var index = Filters.IndexOf(filter);
                if (index < 0)
                {
                    Filters.Add(filter);
                }
                else
                {
                    // Put back in place, so the list shows the filter's new description.
                    Filters[index] = filter;
                }
            }
            else
            {
                Filters.Remove(filter);
            }
            FilterStateChangedHandler?.Invoke(filter, new FilterChangedEventArgs(Tag));
        }
    }
}

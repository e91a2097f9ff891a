using System;

namespace EvroVo.Controls.Filters
{
    /// <summary>
    /// One item passed through the active filters; each filter may reject it by clearing Accepted.
    /// </summary>
    public class FilterEventArgs : EventArgs
    {
        public FilterEventArgs(object item)
        {
            Item = item;
            Accepted = true;
        }

        public object Item { get; }

        public bool Accepted { get; set; }
    }

    /// <summary>
    /// A filter of an indicator was switched on or off; Tag is the indicator's Tag.
    /// </summary>
    public class FilterChangedEventArgs : EventArgs
    {
        public FilterChangedEventArgs(object tag)
        {
            Tag = tag;
        }

        public object Tag { get; }
    }

    /// <summary>
    /// A filter that can also be applied by the database: its condition on the rows, in SQL.
    /// </summary>
    public interface ISqlFilter
    {
        string SqlFilter { get; }
    }

    /// <summary>
    /// A property of the filtered items, read through its descriptor.
    /// </summary>
    public class FilterPropertyInfo
    {
        public FilterPropertyInfo(System.ComponentModel.PropertyDescriptor descriptor)
        {
            Descriptor = descriptor;
        }

        public System.ComponentModel.PropertyDescriptor Descriptor { get; }
    }
}

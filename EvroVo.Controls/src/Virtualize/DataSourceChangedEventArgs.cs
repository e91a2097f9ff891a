using System;
using System.Collections.Generic;

namespace EvroVo.Controls.Virtualize
{
    /// <summary>
    /// Tells a view that its data source changed, and how to carry its state over: keep the scroll
    /// position, keep the selection (shifted by Offset rows inserted at the top, without the rows at
    /// InvalidSelections, which are gone).
    /// </summary>
    public class DataSourceChangedEventArgs : EventArgs
    {
        public bool IsKeepScrollPosition { get; set; }

        public bool IsKeepSelections { get; set; }

        public int Offset { get; set; }

        public List<int> InvalidSelections { get; set; }
    }
}

using System;
using System.Collections.Generic;

namespace EvroVo.Controls.Presentation
{
    /// <summary>
    /// A navigation link: its display name and the source it navigates to.
    /// </summary>
    public class Link : Displayable
    {
        private object source;

        public object Source
        {
            get { return source; }
            set
            {
                if (source != value)
                {
                    source = value;
                    OnPropertyChanged(nameof(Source));
                }
            }
        }

        /// <summary>
        /// Whether the link may be navigated to; null means always.
        /// </summary>
        public Func<bool> CanNavigatePredicate { get; set; }

        public object Tag { get; set; }
    }

    /// <summary>
    /// A link that pops up further links.
    /// </summary>
    public class LinkEx : Link
    {
        private List<Link> subLinks;

        public List<Link> SubLinks
        {
            get { return subLinks; }
            set
            {
                subLinks = value;
                OnPropertyChanged(nameof(SubLinks));
            }
        }
    }
}

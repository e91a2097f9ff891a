/*
 * Models a root menu entry: a named group whose observable link list, selected link, order and tag
 * feed the menu, gathered in an observable group collection.
 */
using System.Collections.ObjectModel;

namespace EvroVo.Controls.Presentation
{
    /// <summary>
    /// A root menu entry: its links and the one selected.
    /// </summary>
    public class LinkGroup : Displayable
    {
        private Link selectedLink;

        /// <summary>
        /// Get-only and created once, so bindings keep the same list; callers change its contents,
        /// never the list itself.
        /// </summary>
        public ObservableCollection<Link> Links { get; } = new ObservableCollection<Link>();

        public Link SelectedLink
        {
            get { return selectedLink; }
            set
            {
                if (selectedLink != value)
                {
                    selectedLink = value;
                    OnPropertyChanged(nameof(SelectedLink));
                }
            }
        }

        public int Order { get; set; }

        public object Tag { get; set; }
    }

    public class LinkGroupCollection : ObservableCollection<LinkGroup>
    {
    }
}

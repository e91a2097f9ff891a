/*
 * Shows a provider's rows in a DataGrid without reading them all. Setting DataProvider subscribes
 * to its change event and builds a PagedRows list as ItemsSource, which fetches a page from the
 * provider the first time an index in it is read. Each provider change reaches Reload on the UI
 * thread, which may map the old selected positions through ShiftSelection and capture the scroll
 * offset before rebuilding the list, then restores both. OnSelectionChanged turns the selected row
 * objects back into sorted positions for SelectedIndexs.
 */
using EvroVo.Controls.Virtualize;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace EvroVo.Controls
{
    /// <summary>
    /// A grid over an IDataSourceProvider: it holds ItemsCount rows and loads them from the
    /// provider a page at a time as they are shown. The selection is also kept as row positions
    /// (SelectedIndexs), which index the provider's IDs.
    /// </summary>
    public class VirtualizeDatagrid : DataGrid
    {
        /// <summary>
        /// Rows per page: index 250 reads page 2 at position 50, which asks the provider for offset
        /// 200, count 100.
        /// </summary>
        private const int PageSize = 100;

        public static readonly DependencyProperty DataProviderProperty = DependencyProperty.Register(
            "DataProvider", typeof(IDataSourceProvider), typeof(VirtualizeDatagrid), new PropertyMetadata(null, OnDataProviderChanged));

        public static readonly DependencyProperty ItemsCountProperty = DependencyProperty.Register(
            "ItemsCount", typeof(int), typeof(VirtualizeDatagrid), new PropertyMetadata(0));

        public static readonly DependencyProperty SelectedIndexsProperty = DependencyProperty.Register(
            "SelectedIndexs", typeof(IEnumerable<int>), typeof(VirtualizeDatagrid),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private PagedRows rows;

        public VirtualizeDatagrid()
        {
            // Sorting in the grid would read every row of the provider.
            CanUserSortColumns = false;
            EnableRowVirtualization = true;
        }

        /// <summary>
        /// Raised after SelectedIndexs follows a change of the selection.
        /// </summary>
        public new event EventHandler SelectionChanged;

        public IDataSourceProvider DataProvider
        {
            get { return (IDataSourceProvider)GetValue(DataProviderProperty); }
            set { SetValue(DataProviderProperty, value); }
        }

        public int ItemsCount
        {
            get { return (int)GetValue(ItemsCountProperty); }
            private set { SetValue(ItemsCountProperty, value); }
        }

        public IEnumerable<int> SelectedIndexs
        {
            get { return (IEnumerable<int>)GetValue(SelectedIndexsProperty); }
            set { SetValue(SelectedIndexsProperty, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (rows != null)
            {
                // IndexOf finds a row only in pages already loaded and returns -1 otherwise; those
                // are dropped and the rest sorted, so selecting rows at 7 and 3 gives [3, 7].
                SelectedIndexs = SelectedItems.Cast<object>().Select(rows.IndexOf).Where(i => i >= 0).OrderBy(i => i).ToList();
            }
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private static void OnDataProviderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (VirtualizeDatagrid)d;
            if (e.OldValue is IDataSourceProvider oldProvider)
            {
                oldProvider.DataSourceChanged -= grid.OnDataSourceChanged;
            }
            if (e.NewValue is IDataSourceProvider newProvider)
            {
                newProvider.DataSourceChanged += grid.OnDataSourceChanged;
            }
            // A null change carries nothing over: SelectedIndexs becomes empty and no scroll
            // offset is restored.
            grid.Reload(null);
        }

        private void OnDataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            // The provider may raise the event off the UI thread; the grid is then touched only
            // through the dispatcher, queued asynchronously.
            if (Dispatcher.CheckAccess())
            {
                Reload(e);
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(() => Reload(e)));
            }
        }

        /// <summary>
        /// Shows the provider's rows anew; the selection and scroll position are carried over when
        /// the change asks for it.
        /// </summary>
        private void Reload(DataSourceChangedEventArgs e)
        {
            // Read before ItemsSource changes, because resetting the items can raise
            // OnSelectionChanged and rewrite SelectedIndexs.
            var keptSelection = e != null && e.IsKeepSelections ? ShiftSelection(SelectedIndexs, e) : null;
            // The offset is kept only when the template has a ScrollViewer named DG_ScrollViewer;
            // otherwise the scroll restore is skipped.
            var scrollViewer = e != null && e.IsKeepScrollPosition ? GetTemplateChild("DG_ScrollViewer") as ScrollViewer : null;
            var offset = scrollViewer?.VerticalOffset ?? 0;

            var provider = DataProvider;
            // A fresh list drops every cached page, so rows are read again from the provider, and
            // its Count is taken once here.
            rows = provider == null ? null : new PagedRows(provider, PageSize);
            ItemsSource = rows;
            ItemsCount = rows?.Count ?? 0;

            if (rows != null && keptSelection != null && keptSelection.Count > 0)
            {
                // Positions at or past the new count are skipped; reading rows[index] loads that
                // page if needed, and the resulting selection change rewrites SelectedIndexs from
                // the rows.
                foreach (var index in keptSelection.Where(i => i < rows.Count))
                {
                    SelectedItems.Add(rows[index]);
                }
            }
            else
            {
                SelectedIndexs = new List<int>();
            }
            if (scrollViewer != null)
            {
                // Queued at Loaded priority so the old offset is applied after the new rows are
                // laid out.
                Dispatcher.BeginInvoke(new Action(() => scrollViewer.ScrollToVerticalOffset(offset)), DispatcherPriority.Loaded);
            }
        }

        /// <summary>
        /// The selected positions after the change: the removed ones dropped, the others moved up
        /// past the removed rows above them and down by the rows inserted at the top.
        /// </summary>
        private static List<int> ShiftSelection(IEnumerable<int> selected, DataSourceChangedEventArgs e)
        {
            // Example: selected [2, 5, 8], InvalidSelections [5], Offset 1: 5 is dropped, 2
            // becomes 2-0+1 = 3 and 8 becomes 8-1+1 = 8, giving [3, 8]. A null selection returns
            // null, so Reload clears it.
            if (selected == null)
            {
                return null;
            }
            var removed = e.InvalidSelections ?? new List<int>();
            return selected
                .Where(i => !removed.Contains(i))
                .Select(i => i - removed.Count(r => r < i) + e.Offset)
                .ToList();
        }

        /// <summary>
        /// The provider's rows as a read-only list, each page loaded on its first use.
        /// </summary>
        private sealed class PagedRows : IList
        {
            private readonly IDataSourceProvider provider;
            private readonly int pageSize;
            /// <summary>
            /// Page index to its loaded rows; nothing here removes a page, so the cache grows with
            /// every page read until the next reload replaces the list.
            /// </summary>
            private readonly Dictionary<int, IList> pages = new Dictionary<int, IList>();

            public PagedRows(IDataSourceProvider provider, int pageSize)
            {
                this.provider = provider;
                this.pageSize = pageSize;
                // Count is fixed here; the provider's later size is seen only after a new list is
                // built.
                Count = provider.Count;
            }

            public int Count { get; }

            public object this[int index]
            {
                get
                {
                    if (index < 0 || index >= Count)
                    {
                        throw new ArgumentOutOfRangeException(nameof(index));
                    }
                    var page = GetPage(index / pageSize);
                    var position = index % pageSize;
                    // A page shorter than pageSize, such as the last one or an empty load, yields
                    // null for its missing positions.
                    return position < page.Count ? page[position] : null;
                }
                set { throw new NotSupportedException(); }
            }

            public int IndexOf(object value)
            {
                // Searches loaded pages only, in dictionary order, by the list's IndexOf equality;
                // a row on an unread page gives -1.
                foreach (var page in pages)
                {
                    var position = page.Value.IndexOf(value);
                    if (position >= 0)
                    {
                        return page.Key * pageSize + position;
                    }
                }
                return -1;
            }

            public bool Contains(object value) => IndexOf(value) >= 0;

            public IEnumerator GetEnumerator()
            {
                // Enumerating reads every index and so loads every page of the provider.
                for (int i = 0; i < Count; i++)
                {
                    yield return this[i];
                }
            }

            public void CopyTo(Array array, int index)
            {
                for (int i = 0; i < Count; i++)
                {
                    array.SetValue(this[i], index + i);
                }
            }

            public bool IsReadOnly => true;

            public bool IsFixedSize => true;

            public object SyncRoot => this;

            public bool IsSynchronized => false;

            public int Add(object value) => throw new NotSupportedException();

            public void Clear() => throw new NotSupportedException();

            public void Insert(int index, object value) => throw new NotSupportedException();

            public void Remove(object value) => throw new NotSupportedException();

            public void RemoveAt(int index) => throw new NotSupportedException();

            private IList GetPage(int pageIndex)
            {
                IList page;
                if (!pages.TryGetValue(pageIndex, out page))
                {
                    // Waits synchronously for the provider's task on the calling thread; page 3
                    // asks for offset 300, count 100, and a fault surfaces wrapped in an
                    // AggregateException.
                    var loaded = provider.LoadDataByPiece(pageIndex * pageSize, pageSize, CancellationToken.None).Result;
                    // A null result is cached as an empty page, so its indexes read null instead
                    // of loading again.
                    page = loaded?.Cast<object>().ToList() ?? new List<object>();
                    pages[pageIndex] = page;
                }
                return page;
            }
        }
    }
}

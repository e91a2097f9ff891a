using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvroVo.Controls.Virtualize
{
    /// <summary>
    /// Shows a tree as a flat list of rows loaded a page at a time: the roots in order, each
    /// followed by the rows of its children while it is expanded.
    /// </summary>
    public class VirtualTreeViewDataSourceAdapter<T> where T : class, ITreeViewItemModel
    {
        public VirtualTreeViewDataSourceAdapter(List<T> orignSource, Func<object, object, bool> isSameItem)
        {
            OrignSource = orignSource;
            IsSameItem = isSameItem;
        }

        /// <summary>
        /// Whether two rows stand for the same item, so a view can find its selection again after a change.
        /// </summary>
        public Func<object, object, bool> IsSameItem { get; }

        protected List<T> OrignSource { get; private set; }

        /// <summary>
        /// Number of rows: every root, and the children of every expanded row.
        /// </summary>
        public int Count
        {
            get
            {
                var n = 0;
                CountRows(OrignSource, ref n);
                return n;
            }
        }

        public event EventHandler<DataSourceChangedEventArgs> DataSourceChanged;

        /// <summary>
        /// Replaces the tree and tells the view to start again from the top.
        /// </summary>
        public void SetOrignSource(List<T> orignSource)
        {
            OrignSource = orignSource;
            RaiseDataSourceChanged(false);
        }

        /// <summary>
        /// The rows offset to offset + count - 1 (fewer at the end of the tree).
        /// </summary>
        public virtual Task<IEnumerable> LoadDataByPiece(int offset, int count, CancellationToken cancelToken)
        {
            return Task.Run<IEnumerable>(() =>
            {
                var rs = new List<ITreeViewItemModel>(count);
                var n = 0;
                GetData(OrignSource, ref n, offset, count, rs);
                return rs;
            }, cancelToken);
        }

        /// <summary>
        /// Walks the rows of source in display order, n counting the rows passed, and adds to rs the
        /// ones from row offset on until rs holds count rows.
        /// </summary>
        protected void GetData(IEnumerable source, ref int n, int offset, int count, List<ITreeViewItemModel> rs)
        {
            if (source == null)
            {
                return;
            }
            foreach (ITreeViewItemModel item in source)
            {
                if (rs.Count >= count)
                {
                    return;
                }
                if (n >= offset)
                {
                    rs.Add(item);
                }
                n++;
                if (item.IsExpanded)
                {
                    GetData(item.Children, ref n, offset, count, rs);
                }
            }
        }

        /// <summary>
        /// Tells the view the rows changed; keepState keeps its scroll position and selection.
        /// </summary>
        protected void RaiseDataSourceChanged(bool keepState)
        {
            DataSourceChanged?.Invoke(this, new DataSourceChangedEventArgs()
            {
                IsKeepScrollPosition = keepState,
                IsKeepSelections = keepState,
            });
        }

        private static void CountRows(IEnumerable source, ref int n)
        {
            if (source == null)
            {
                return;
            }
            foreach (ITreeViewItemModel item in source)
            {
                n++;
                if (item.IsExpanded)
                {
                    CountRows(item.Children, ref n);
                }
            }
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvroVo.Controls.Virtualize;
using EvroVo.Domain.Events;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// A material list read from the local database a piece at a time: the IDs of the rows that
    /// match the current scope (account, plan, group) and column filters, in display order, and
    /// the rows of a range of them loaded on demand. Subclasses give the queries of one material.
    /// </summary>
    public abstract class DataSourceProviderBase : IDataSourceProvider
    {
        /// <summary>
        /// Held by subclasses while they read or swap state a page load depends on.
        /// </summary>
        protected readonly SemaphoreSlim _mutex = new SemaphoreSlim(1, 1);

        private long? adUserID;
        private long? adPlanId;
        private long? adGroupId;
        private IEnumerable<string> tables;
        private Tuple<string, ListSortDirection> order;

        public IEnumerable<long> IDs { get; private set; } = new List<long>();

        public int Count => IDs.Count();

        public event EventHandler<DataSourceChangedEventArgs> DataSourceChanged;

        /// <summary>
        /// Raised before the IDs are queried again, and after, so views can show they are busy.
        /// </summary>
        public event EventHandler FetchingData;

        public event EventHandler FetchDataComplete;

        /// <summary>
        /// Order used when the caller gives none (descending, newest first).
        /// </summary>
        protected abstract string DefaultSort { get; }

        protected abstract IEnumerable<long> QueryMaterialIdsImp(long? adUserID, long? adPlanId, long? adGroupId, IEnumerable<string> tables, Tuple<string, ListSortDirection> order, IEnumerable<string> filters);

        protected abstract IEnumerable LoadDataByPieceImp(int offset, int count);

        /// <summary>
        /// Applies rows inserted at the top and rows removed to IDs without querying again.
        /// </summary>
        public abstract void Update(IEnumerable<MaterialIdModel> insertIds = null, List<long> removeIDs = null);

        /// <summary>
        /// Copies a freshly loaded row onto the row a view already shows.
        /// </summary>
        public abstract void Copy(object src, object dest);

        /// <summary>
        /// Sets the scope of the list and queries its IDs; the column filters apply to this scope.
        /// </summary>
        public void QueryMaterialIds(long? adUserID, long? adPlanId, long? adGroupId, IEnumerable<string> tables = null, Tuple<string, ListSortDirection> order = null, IEnumerable<string> filters = null)
        {
            this.adUserID = adUserID;
            this.adPlanId = adPlanId;
            this.adGroupId = adGroupId;
            this.tables = tables;
            this.order = order;
            Filter(filters);
        }

        /// <summary>
        /// Queries the IDs of the current scope again under these SQL conditions.
        /// </summary>
        public void Filter(IEnumerable<string> sqlFilters)
        {
            FetchingData?.Invoke(this, EventArgs.Empty);
            try
            {
                var ids = QueryMaterialIdsImp(adUserID, adPlanId, adGroupId, tables ?? Enumerable.Empty<string>(),
                    order ?? new Tuple<string, ListSortDirection>(DefaultSort, ListSortDirection.Descending),
                    sqlFilters ?? Enumerable.Empty<string>());
                IDs = ids as List<long> ?? ids?.ToList() ?? new List<long>();
            }
            finally
            {
                FetchDataComplete?.Invoke(this, EventArgs.Empty);
            }
            RaiseDataSourceChanged(new DataSourceChangedEventArgs());
        }

        public Task<IEnumerable> LoadDataByPiece(int offset, int count, CancellationToken cancelToken)
        {
            return Task.Run(() => LoadDataByPieceImp(offset, count), cancelToken);
        }

        public void RaiseDataSourceChanged(DataSourceChangedEventArgs e)
        {
            DataSourceChanged?.Invoke(this, e);
        }
    }
}

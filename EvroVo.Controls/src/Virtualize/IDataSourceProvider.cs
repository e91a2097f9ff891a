using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvroVo.Controls.Virtualize
{
    /// <summary>
    /// A large list shown a piece at a time: the IDs of its rows in display order, the rows of a
    /// range loaded on demand, and the SQL conditions of the column filters applied to it.
    /// </summary>
    public interface IDataSourceProvider
    {
        int Count { get; }

        IEnumerable<long> IDs { get; }

        Task<IEnumerable> LoadDataByPiece(int offset, int count, CancellationToken cancelToken);

        /// <summary>
        /// Queries the rows again with these conditions (each one an SQL condition, all must hold).
        /// </summary>
        void Filter(IEnumerable<string> sqlFilters);

        event EventHandler<DataSourceChangedEventArgs> DataSourceChanged;
    }
}

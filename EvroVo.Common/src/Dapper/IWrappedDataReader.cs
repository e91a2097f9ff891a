using System.Data;

namespace Dapper
{
    /// <summary>
    /// Represents a <see cref="IDataReader"/> that are in themselves a wrapper around another single <see cref="IDataReader"/>
    /// </summary>
    public interface IWrappedDataReader : IDataReader
    {
        /// <summary>
        /// The inner <see cref="IDataReader"/>, that the current layer wraps around
        /// </summary>
        IDataReader Reader { get; }
        /// <summary>
        /// The inner <see cref="IDbCommand"/>, that the current layer knows about
        /// </summary>
        IDbCommand Command { get; }
    }
}

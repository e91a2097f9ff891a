using Dataflow = System.Threading.Tasks.Dataflow;
using System.Threading.Tasks;


namespace EvroVo.Common.Utils
{
    /// <summary>
    /// Processes a delete/update query on another thread.
    /// </summary>
    public interface IBatchOperateProcessor<TSource>
    {
        /// <summary>
        /// The task result tells whether the data was accepted for processing.
        /// </summary>
        Task<bool> SendData(TSource data);
        /// <summary>
        /// After this call no more data should be sent; Completion then finishes.
        /// </summary>
        void CompleteSendData();
        Task Completion { get; }
    }
}

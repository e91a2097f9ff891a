using System.Threading;

namespace EvroVo.Common.Utils
{
    /// <summary>
    /// The shared queue for background work of the view models, on the .NET thread pool.
    /// </summary>
    public class ThreadPoolUtil
    {
        public static ThreadPoolUtil Share { get; } = new ThreadPoolUtil();

        private ThreadPoolUtil()
        {
        }

        public bool QueueUserWorkItem(WaitCallback callBack)
        {
            return ThreadPool.QueueUserWorkItem(callBack);
        }
    }
}

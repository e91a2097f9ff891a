using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Lannemex.Weldetro
{
    /// <summary>
    /// WebClient whose requests end with a WebException once the timeout has passed.
    /// </summary>
    class TimeoutWebClient : WebClient
    {
        private readonly TimeSpan _timeout;
        private readonly CancellationTokenSource _disposed = new CancellationTokenSource();

        public TimeoutWebClient(TimeSpan timeout)
        {
            _timeout = timeout;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            request.Timeout = (int)_timeout.TotalMilliseconds;
            // Timeout bounds synchronous calls only: an asynchronous request still running when the
            // time is up is aborted.
            Task.Delay(_timeout, _disposed.Token).ContinueWith(t => request.Abort(), TaskContinuationOptions.OnlyOnRanToCompletion);
            return request;
        }

        protected override void Dispose(bool disposing)
        {
            _disposed.Cancel();
            base.Dispose(disposing);
        }
    }
}

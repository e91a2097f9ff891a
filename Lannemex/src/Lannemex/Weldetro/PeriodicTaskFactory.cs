using System;
using System.Threading;
using System.Threading.Tasks;

namespace Lannemex.Weldetro
{
    /// <summary>
    /// Runs an action again and again, each run one period after the previous one ended, until the
    /// shared token is cancelled.
    /// </summary>
    static class PeriodicTaskFactory
    {
        private static readonly CancellationTokenSource _cancellation = new CancellationTokenSource();

        public static CancellationToken CurrentCancalToken => _cancellation.Token;

        public static Task Start(Func<Task> action, int periodMilliseconds)
        {
            var token = CurrentCancalToken;
            return Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    await Task.Delay(periodMilliseconds, token);
                    await action();
                }
            }, token);
        }
    }
}

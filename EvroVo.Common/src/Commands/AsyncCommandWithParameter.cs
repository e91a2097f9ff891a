using System;
using System.Threading;
using System.Threading.Tasks;

namespace EvroVo.Common.Commands
{
    /// <summary>
    /// An AsyncCommand whose work takes the command parameter as a T.
    /// </summary>
    public class AsyncCommandWithParameter<T> : AsyncCommand
    {
        public AsyncCommandWithParameter(Func<CancellationToken, T, Task> command)
            : base((token, parameter) => command(token, parameter == null ? default(T) : (T)parameter))
        {
        }
    }
}

using EvroVo.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace EvroVo.Common.Utils
{
    /// <summary>
    /// The aspects that can be chained on AspectF.Define before Do or Return.
    /// </summary>
    public static class AspectExtensions
    {
        /// <summary>
        /// An error handler that ignores the error.
        /// </summary>
        [DebuggerStepThrough]
        public static void DoNothing()
        {
        }

        /// <summary>
        /// Logs the message before the work runs.
        /// </summary>
        [DebuggerStepThrough]
        public static AspectF Log(this AspectF aspect, ILogger logger, string message)
        {
            return aspect.Combine(work =>
            {
                logger?.Log(message);
                work();
            });
        }

        /// <summary>
        /// Logs startMessage, runs the work, then logs endMessage formatted with the milliseconds it took.
        /// </summary>
        public static AspectF HowLong(this AspectF aspect, ILogger logger, string startMessage, string endMessage)
        {
            return aspect.Combine(work =>
            {
                logger?.Log(startMessage);
                var watch = Stopwatch.StartNew();
                work();
                logger?.Log(string.Format(endMessage, watch.ElapsedMilliseconds));
            });
        }

        /// <summary>
        /// An error of the work goes to the handler instead of the caller.
        /// </summary>
        [DebuggerStepThrough]
        public static AspectF ErrorHandle(this AspectF aspect, Action<Exception> errorHandler)
        {
            return aspect.Combine(work =>
            {
                try
                {
                    work();
                }
                catch (Exception x)
                {
                    errorHandler(x);
                }
            });
        }

        /// <summary>
        /// Retry without a failure handler: when every try failed, the last error is thrown.
        /// </summary>
        public static AspectF Retry(this AspectF aspect, int retryDuration, int retryCount, Action<Exception> errorHandler, ILogger logger)
        {
            return Retry(aspect, retryDuration, retryCount, errorHandler, null, logger);
        }

        /// <summary>
        /// Runs the work; after an error (logged and given to errorHandler) waits retryDuration
        /// milliseconds and tries again, up to retryCount more times. When every try failed,
        /// retryFailed gets all the errors.
        /// </summary>
        public static AspectF Retry(this AspectF aspect, int retryDuration, int retryCount, Action<Exception> errorHandler, Action<IEnumerable<Exception>> retryFailed, ILogger logger)
        {
            return aspect.Combine(work =>
            {
                var errors = new List<Exception>();
                for (var attempt = 0; attempt <= retryCount; attempt++)
                {
                    try
                    {
                        work();
                        return;
                    }
                    catch (Exception x)
                    {
                        errors.Add(x);
                        logger?.LogException(x);
                        errorHandler?.Invoke(x);
                    }
                    if (attempt < retryCount)
                    {
                        Thread.Sleep(retryDuration);
                    }
                }
                if (retryFailed != null)
                {
                    retryFailed(errors);
                }
                else
                {
                    ExceptionDispatchInfo.Capture(errors.Last()).Throw();
                }
            });
        }
    }
}

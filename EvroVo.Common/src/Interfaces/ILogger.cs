/*
 * Logging contract extending Prism's logger facade with plain, categorised, exception and error
 * messages.
 */
using System;
using Prism.Logging;

namespace EvroVo.Common.Interfaces
{
    public interface ILogger : ILoggerFacade
    {
        void Log(string message);
        void Log(Category[] categories, string message);
        void LogException(Exception x);
        void Error(string message);
    }
}

// Stand-in for Prism.Logging (Prism.Core 6: ILoggerFacade, Category, Priority), not served: only the members EvroVo calls.
using System.Diagnostics;

namespace Prism.Logging
{
    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }

    public enum Category
    {
        Debug,
        Exception,
        Info,
        Warn
    }

    public enum Priority
    {
        None,
        High,
        Medium,
        Low
    }

    /// <summary>
    /// The bootstrapper's logger unless it is given another: writes each message to the trace listeners.
    /// </summary>
    public class TraceLogger : ILoggerFacade
    {
        public void Log(string message, Category category, Priority priority)
        {
            Trace.WriteLine(string.Format("{0}({1}): {2}", category, priority, message));
        }
    }
}

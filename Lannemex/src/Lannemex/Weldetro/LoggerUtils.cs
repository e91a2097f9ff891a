/*
 * Shared logger that starts as EmptyLog and can be replaced through the setter.
 */
using log4net;

namespace Lannemex.Weldetro
{
    static class LoggerUtils
    {
        public static ILog Log { get; set; } = new EmptyLog();
    }
}

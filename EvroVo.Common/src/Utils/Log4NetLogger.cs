/*
 * Writes the application's messages through a log4net logger named "EvroVo" from its assembly's
 * repository. The constructor adds a size-rolling file appender only while that repository has no
 * configuration. Each Log overload maps Prism's categories onto log4net levels.
 */
using EvroVo.Common.Interfaces;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using Prism.Logging;
using System;
using System.IO;

namespace EvroVo.Common.Utils
{
    /// <summary>
    /// The application's logger (CommonHelper.Logger), over log4net. Unless the application's
    /// configuration sets log4net up, messages go to log\EvroVo.log under the application folder.
    /// </summary>
    public class Log4NetLogger : ILogger
    {
        private readonly ILog log;

        public Log4NetLogger()
        {
            var repository = LogManager.GetRepository(typeof(Log4NetLogger).Assembly);
            // A repository that is already configured is left as it is, and no file appender is
            // added.
            if (!repository.Configured)
            {
                var layout = new PatternLayout("%date [%thread] %-5level %message%newline");
                layout.ActivateOptions();
                // Rolls at 5 MB and keeps five older files; MinimalLock opens the file only for
                // each write, so more than one process can append to it.
                var appender = new RollingFileAppender
                {
                    File = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log", "EvroVo.log"),
                    AppendToFile = true,
                    RollingStyle = RollingFileAppender.RollingMode.Size,
                    MaxSizeRollBackups = 5,
                    MaximumFileSize = "5MB",
                    LockingModel = new FileAppender.MinimalLock(),
                    Layout = layout
                };
                appender.ActivateOptions();
                BasicConfigurator.Configure(repository, appender);
            }
            log = LogManager.GetLogger(typeof(Log4NetLogger).Assembly, "EvroVo");
        }

        public void Log(string message)
        {
            log.Info(message);
        }

        public void Log(Category[] categories, string message)
        {
            // Each category writes the message once more, so two categories give two entries and
            // an empty array writes nothing.
            foreach (var category in categories)
            {
                Log(message, category, Priority.None);
            }
        }

        public void Log(string message, Category category, Priority priority)
        {
            // Priority is not used; Debug, Exception and Warn map to their log4net levels, and any
            // other category maps to Info.
            switch (category)
            {
                case Category.Debug:
                    log.Debug(message);
                    break;
                case Category.Exception:
                    log.Error(message);
                    break;
                case Category.Warn:
                    log.Warn(message);
                    break;
                default:
                    log.Info(message);
                    break;
            }
        }

        public void LogException(Exception x)
        {
            // The exception's message becomes the entry's text, with the exception attached for
            // its stack trace; null gives an entry with no text.
            log.Error(x == null ? null : x.Message, x);
        }

        public void Error(string message)
        {
            log.Error(message);
        }
    }
}

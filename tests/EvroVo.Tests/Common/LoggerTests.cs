using System;
using System.IO;
using EvroVo.Common.Utils;
using Xunit;

namespace EvroVo.Tests.Common
{
    public class LoggerTests
    {
        /// <summary>
        /// The logger writes into the folder that the system settings' 打开日志目录 opens.
        /// </summary>
        [Fact]
        public void TheLogIsWrittenInTheFolderTheSettingsOpen()
        {
            var message = "log folder " + Guid.NewGuid();

            CommonHelper.Logger.Log(message);

            // SystemSettingViewModel.OnOpenLog opens the "log" subfolder of the program folder.
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log", "EvroVo.log");
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Assert.Contains(message, reader.ReadToEnd());
            }
        }
    }
}

using System;
using System.IO;
using System.Reflection;

namespace EvroVo.Tests.Shell
{
    /// <summary>
    /// Readies a DataDomain for the program's own code: the program is an .exe (the domain finds
    /// the parts' .dll files), and the domain's settings are the tests' (App.config), as the
    /// program reads its own.
    /// </summary>
    internal static class ShellDomain
    {
        public static void Prepare()
        {
            var folder = Path.GetDirectoryName(typeof(ShellDomain).Assembly.Location);
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
                new AssemblyName(e.Name).Name == "EvroVo.Shell" ? Assembly.LoadFrom(Path.Combine(folder, "EvroVo.Shell.exe")) : null;
            var settings = typeof(ShellDomain).Assembly.Location + ".config";
            var configurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            if (configurationFile == null)
            {
                AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", settings);
            }
            else
            {
                // Mono names a file in the domain's folder and reads no other.
                File.Copy(settings, configurationFile, true);
            }
        }
    }
}

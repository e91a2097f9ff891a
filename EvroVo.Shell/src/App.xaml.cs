/*
 * Starts the desktop shell as a single instance and verifies every assembly loaded after startup
 * begins. When launched with the two arguments "notify" and an install, upgrade or uninstall
 * keyword, it records one PV entry and exits without any UI. Otherwise it shows a splash screen
 * and runs the bootstrapper. Unhandled dispatcher errors are recorded, logged and offered to the
 * user as continue or quit, and pending PV data is uploaded on exit.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Security.Principal;
using Prism.Events;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Service.Services;
using System.IO;
using EvroVo.Shell.Helper;
using EvroVo.Common.Utils;
using EvroVo.Controls;
using System.Threading;

namespace EvroVo.Shell
{
    public partial class App : Application
    {
        /// <summary>
        /// The mutex is created with initial ownership, so a second launch gets createdNew false
        /// and exits after the notice.
        /// </summary>
        Mutex mutex;
        protected override void OnStartup(StartupEventArgs e)
        {
            // The handler is attached first so assemblies loaded during the rest of startup are
            // checked; assemblies already loaded do not raise this event.
            AppDomain.CurrentDomain.AssemblyLoad += CurrentDomainAssemblyLoad;
            bool createdNew;
            this.mutex = new Mutex(true, "EvroVo.Shell", out createdNew);
            if (!createdNew)
            {
                DialogMessageBox.Show(
                string.Format("{0}正在运行，不能重复启动。", "推广客户端"),
                "提示信息", MessageBoxButton.OK, 300);
                Environment.Exit(0);
            }
            // Any launch with exactly two arguments exits here, even when the first argument is
            // not "notify".
            if (e.Args.Length == 2)
            {
                if (e.Args[0] == "notify")
                {
                    PVModel pv = null;
                    if (e.Args[1] == "install")
                    {
                        pv = new PVModel(PVType.Install, 1);
                    }
                    if (e.Args[1] == "upgrade")
                    {
                        pv = new PVModel(PVType.Upgrade, 1);
                    }
                    if (e.Args[1] == "uninstall")
                    {
                        // An uninstall removes the system config before the uninstall PV entry is
                        // built.
                        Global.DeleteSystemConfig();
                        pv = new PVModel(PVType.Uninstall, 1);
                    }
                    DianjingService _dianjingService = new DianjingService();
                    _dianjingService.BatchSavePV(new List<PVModel>() { pv }, 5000);
                }
                Environment.Exit(0);
                return;
            }
            // Passing true makes the splash close automatically once the application has loaded.
            SplashScreen splashScreen = new SplashScreen("splashloadscreen.png");
            splashScreen.Show(true);
            base.OnStartup(e);
            Bootstrapper bootstrapper = new Bootstrapper();
            bootstrapper.Run();
        }
        /// <summary>
        /// Signature-verified assemblies return at once. Every other assembly is logged, but only
        /// one whose folder lies under the base directory stops the process. For example,
        /// "C:\App\plugins" becomes "C:\App\plugins\", which starts with "C:\App\" and exits; a
        /// path under C:\Windows is only logged.
        /// </summary>
        void CurrentDomainAssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            if (SecurityHelper.VerfySign(args.LoadedAssembly.Location))
            {
                return;
            }
            var dir = Path.GetDirectoryName(args.LoadedAssembly.Location);
            if (!dir.EndsWith(@"\"))
            {
                dir += @"\";
            }
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            var isCustom = dir.StartsWith(baseDir);
            CommonHelper.Logger?.Log("未知的第三方组件：" + args.LoadedAssembly.Location);
            if (isCustom)
            {
                MessageBox.Show("检测到未知的第三方组件，应用程序将退出" + args.LoadedAssembly.Location, "推广客户端");
                Environment.Exit(0);
            }
        }
        void ApplicationDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps the app running unless the user chooses to close
            // it.
            e.Handled = true;
            Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.Exception, 1, e.Exception));
            if(CommonHelper.Logger!=null)
            {
                CommonHelper.Logger.LogException(e.Exception);
            }
            // When an inner exception exists, its message is added on a new line.
            var errText = string.Format("应用程序发生错误.\n" + "请检查您的数据是否正确,重复刚才的动作. " + "如果再次出现此错误,似乎是在应用程序中发生了较严重故障, 您最好关闭它.\n\n" + "错误:{0}\n\n" + "您想要继续使用?\n" + "(如果您按下(Yes)，将继续您的工作,如果您按下(No)，应用程序将关闭)",
            e.Exception.Message + (e.Exception.InnerException != null ? "\n" + e.Exception.InnerException.Message : null));

            // Only No followed by Yes on the warning uploads PV data and exits with code 1; Yes or
            // Cancel continue.
            if (MessageBox.Show(errText, "应用程序错误", MessageBoxButton.YesNoCancel, MessageBoxImage.Error) == MessageBoxResult.No)
            {
                if (MessageBox.Show("警告: 该应用程序将关闭。任何更改将不会被保存！\n" + "您真的要关闭吗？", "关闭应用程序!", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    PVManager.Current.Upload();
                    Environment.Exit(1);
                }
            }
        }
        protected override void OnExit(ExitEventArgs e)
        {
            // PV data is uploaded on a normal shutdown too, not only when the error dialog closes
            // the app.
            PVManager.Current.Upload();
            base.OnExit(e);
        }
    }
}

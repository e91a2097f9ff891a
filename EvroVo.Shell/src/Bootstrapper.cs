using EvroVo.Common.Utils;
using EvroVo.Controls;
using EvroVo.Controls.Interfaces;
using EvroVo.Domain;
using EvroVo.Domain.Data;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Weldetro;
using EvroVo.Module.Account;
using EvroVo.Module.Material;
using EvroVo.Service.Services;
using EvroVo.Shell.ViewModels;
using EvroVo.Shell.Views;
using Prism.Events;
using Prism.Unity;
using System.Windows;
using Unity;

namespace EvroVo.Shell
{
    /// <summary>
    /// Starts the client: Global.Container is the container, the services and the parts are set
    /// up, the databases created or upgraded, the shell window built with its navigation bar as
    /// the menu manager, the modules loaded, and the start page shown.
    /// </summary>
    public class Bootstrapper : UnityBootstrapper
    {
        /// <summary>
        /// ServiceFactory and DBContext resolve from Global.Container, so it is the one container.
        /// </summary>
        protected override IUnityContainer CreateContainer()
        {
            return Global.Container;
        }

        protected override void ConfigureModuleCatalog()
        {
            ModuleCatalog.AddModule(typeof(AccountModule));
            // MaterialModule comes after AccountModule, whose menu key 1 it redirects to.
            ModuleCatalog.AddModule(typeof(MaterialModule));
        }

        protected override void ConfigureContainer()
        {
            base.ConfigureContainer();
            ServiceRegister.Register();
        }

        /// <summary>
        /// The parts start once the service locator is set, which Global, PVManager and
        /// BackGroundWorkManager read, then the common database is created or upgraded.
        /// </summary>
        protected override DependencyObject CreateShell()
        {
            // Without the maker's native machine-id library the statistics agent can't be built: logged, and the start goes on.
            AspectF.Define.ErrorHandle(error => CommonHelper.Logger.LogException(error)).Do(WeldeTro.Initialize);
            DomainModule.Init();
            ControlModule.Init();
            // Its ten-minute version check is a DispatcherTimer, which ticks on the thread that creates it: this one.
            _ = UpgradeAssistant.Instance;
            DbMetaData.CheckDatabase(-1);
            DbMetaData.DBUpgrade();
            return Container.Resolve<MainWindow>();
        }

        protected override void InitializeShell()
        {
            var shell = (MainWindow)Shell;
            Container.RegisterInstance<IMenuManager>(shell.NavBar);
            Application.Current.MainWindow = shell;
            RegisterModalHandlers();
        }

        protected override void InitializeModules()
        {
            base.InitializeModules();
            ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.StartPage);
        }

        /// <summary>
        /// The app menu's dialogs: each shows its view modally over the main window and returns
        /// its view model.
        /// </summary>
        private void RegisterModalHandlers()
        {
            ModalInteractManager.Instance.Register(ModalInteractType.SystemSetting, (para) =>
            {
                SystemSetting wnd = new SystemSetting();
                wnd.DataContext = new SystemSettingViewModel(Container.Resolve<IEventAggregator>());
                wnd.Owner = Application.Current.MainWindow;
                wnd.ShowDialog();
                return wnd.DataContext;
            });
            ModalInteractManager.Instance.Register(ModalInteractType.CheckNewVersion, (para) =>
            {
                Upgrade wnd = new Upgrade();
                wnd.DataContext = new UpgradeViewModel();
                wnd.Owner = Application.Current.MainWindow;
                wnd.ShowDialog();
                return wnd.DataContext;
            });
        }
    }
}

/*
 * Prism module for the account area. Initialize registers the AccountOverview view for navigation
 * and adds a root menu with an "AccountOverview" submenu. It also registers four modal handlers
 * with ModalInteractManager. Three of them build a dialog, attach a view model, show it modally
 * over the main window and return the dialog's DataContext once it closes. The StartPage handler
 * instead takes over the application's main window until a login attempt finishes.
 */
using Unity;
using EvroVo.Common;
using EvroVo.Controls;
using EvroVo.Controls.Interfaces;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Module.Account.ViewModels;
using EvroVo.Module.Account.Views;
using Prism.Events;
using Prism.Modularity;
using Prism.Regions;
using Prism.Unity;
using System.Windows;
using AccountOverview = EvroVo.Module.Account.Views.AccountOverview;

namespace EvroVo.Module.Account
{
    public class AccountModule : IModule
    {
        private IRegionManager _regionManager;
        private IUnityContainer _container;
        private IMenuManager _menuManager;
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// The container supplies these dependencies; the constructor only stores them for use in
        /// Initialize.
        /// </summary>
        public AccountModule(RegionManager regionManager, IUnityContainer container, IMenuManager menuManager, IEventAggregator ea)
        {
            _regionManager = regionManager;
            _container = container;
            _menuManager = menuManager;
            _eventAggregator = ea;
        }

        public void Initialize()
        {
            _container.RegisterTypeForNavigation<AccountOverview>();
          
            // The submenu below passes the same id, 1, as this root menu, and its key matches the
            // name AccountOverview was registered under for navigation.
            _menuManager.AddRootMenu(1, "账户中心", @"UserIcon");
            
            _menuManager.AddSubMenu(1, "账户概览", "AccountOverview");
                 
           

            // Login dialog handler. A long parameter becomes NeedCheckExistID; any other
            // parameter, including null, is ignored. Because the view model is returned after
            // ShowDialog, the caller reads the outcome from it.
            ModalInteractManager.Instance.Register(ModalInteractType.Login, (para) =>
            {
                Login login = new Login();
                LoginViewModel vm = new LoginViewModel(_eventAggregator);
                login.DataContext = vm;
                login.Owner = Application.Current.MainWindow;
                if (para != null && para is long)
                {
                    vm.NeedCheckExistID = (long)para;
                }
                login.ShowDialog();
                return login.DataContext;
            });
            ModalInteractManager.Instance.Register(ModalInteractType.QueryUserConsum, (para) =>
            {
                QueryUserConsum wnd = new QueryUserConsum();
                wnd.DataContext = new QueryUserConsumViewModel();
                wnd.Owner = Application.Current.MainWindow;
                wnd.ShowDialog();
                return wnd.DataContext;
            });
            ModalInteractManager.Instance.Register(ModalInteractType.AccountConsume, (para) =>
            {
                AccountConsume wnd = new AccountConsume();
                // The caller may pass an AccountConsumeViewModel that is already set up; any other
                // parameter falls back to a fresh one.
                wnd.DataContext = para as AccountConsumeViewModel ?? new AccountConsumeViewModel();
                wnd.Owner = Application.Current.MainWindow;
                wnd.ShowDialog();
                return wnd.DataContext;
            });
            // Hides the main window and makes the start page the application's MainWindow while it
            // is shown modally. On LoginSuccess it restores the previous window, publishes
            // AccountSourceChangedEvent so listeners reload account data, and shows the window
            // again. Any other state shuts the application down. The login state is returned in
            // both cases.
            ModalInteractManager.Instance.Register(ModalInteractType.StartPage, (para) =>
            {
                StartPage startPage = new StartPage();
                startPage.DataContext = new StartPageViewModel(_eventAggregator);
                Application.Current.MainWindow.Hide();
                var mainWindow = Application.Current.MainWindow ;
                Application.Current.MainWindow = startPage;
                startPage.ShowDialog();
                var vm = startPage.DataContext as StartPageViewModel;
                if (vm.UserLoginState == LoginState.LoginSuccess)
                { 
                    Application.Current.MainWindow = mainWindow;
                    _eventAggregator.GetEvent<AccountSourceChangedEvent>().Publish();
                    Application.Current.MainWindow.Show();
                }
                else
                {
                    Application.Current.Shutdown();
                }
                    return vm.UserLoginState;
            });
        }
    }
}

using Unity;
using EvroVo.Controls;
using EvroVo.Controls.Interfaces;
using EvroVo.Domain.Models;
using EvroVo.Module.Material.ViewModels;
using EvroVo.Module.Material.Views;
using Prism.Events;
using Prism.Modularity;
using Prism.Regions;
using Prism.Unity;
using System.Windows;

namespace EvroVo.Module.Material
{
    /// <summary>
    /// Registers the material pages and the promotion menu (root key 2), puts the account bar into
    /// the shell's header region, and registers the handlers of the material dialogs.
    /// </summary>
    public partial class MaterialModule : IModule
    {
        /// <summary>
        /// The shell's region above the pages, holding the account bar.
        /// </summary>
        public const string HeaderRegion = "HeaderRegion";

        private IRegionManager _regionManager;
        private IUnityContainer _container;
        private IMenuManager _menuManager;
        private IEventAggregator _eventAggregator;

        public MaterialModule(IRegionManager regionManager, IUnityContainer container, IMenuManager menuManager, IEventAggregator ea)
        {
            _regionManager = regionManager;
            _container = container;
            _menuManager = menuManager;
            _eventAggregator = ea;
        }

        public void Initialize()
        {
            _menuManager.AddRootMenu(2, "推广管理", @"MaterialIcon");
            // Sub-menu 0 of root 2 is the delivery-management page (SetCurrentMenu(2,0)).
            RegisterDeliveryManage();

            // Each handler shows its window modally over the main window and returns the view
            // model the caller passed, which the caller reads once the window closes.
            ModalInteractManager.Instance.Register(ModalInteractType.AccountDailyBudgetSet, (para) =>
            {
                return ShowDialog(new AccountDailyBudgetSet(), para);
            });
        }

        /// <summary>
        /// Registers the delivery-management page and its menu entry; written in
        /// MaterialModule.DeliveryManage.cs, which joins the build with the page.
        /// </summary>
        partial void RegisterDeliveryManage();

        private static object ShowDialog(Window wnd, object viewModel)
        {
            wnd.DataContext = viewModel;
            wnd.Owner = Application.Current.MainWindow;
            wnd.ShowDialog();
            return wnd.DataContext;
        }
    }
}

using EvroVo.Domain.Models;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Unity;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// The advanced styles tab of the delivery management page: the style type and device chosen
    /// here, with the plan or group chosen in the tree, navigate the tab's region to the page of
    /// that style type.
    /// </summary>
    public class ZenmeNiaManageViewModel : BindableBase
    {
        /// <summary>
        /// The region inside the tab that shows the page of the chosen style type.
        /// </summary>
        public const string ZenmeNiaRegion = "ZenmeNiaRegion";

        private readonly IRegionManager regionManager;
        private readonly IUnityContainer container;
        private long? planId;
        private long? groupId;
        private bool isLoaded;

        public ZenmeNiaManageViewModel(IRegionManager regionManager, IUnityContainer container)
        {
            this.regionManager = regionManager;
            this.container = container;
            LoadedCmd = new DelegateCommand(() =>
            {
                isLoaded = true;
                Navigate();
            });
        }

        /// <summary>
        /// The style types that have a page (ZenmeNia{Type}Manage).
        /// </summary>
        public List<ZenmeNiaType> ZenmeNiaTypes { get; } = new List<ZenmeNiaType>
        {
            ZenmeNiaType.Window, ZenmeNiaType.Video, ZenmeNiaType.List, ZenmeNiaType.Link, ZenmeNiaType.SubLink,
            ZenmeNiaType.Laimg, ZenmeNiaType.LaimgSublinks, ZenmeNiaType.Question
        };

        public List<ZenmeNiaDeviceType> DeviceItems { get; } = new List<ZenmeNiaDeviceType> { ZenmeNiaDeviceType.PC, ZenmeNiaDeviceType.Mobile };

        private ZenmeNiaType currentZenmeNiaType = ZenmeNiaType.Window;
        public ZenmeNiaType CurrentZenmeNiaType
        {
            get { return currentZenmeNiaType; }
            set
            {
                if (SetProperty(ref currentZenmeNiaType, value))
                    Navigate();
            }
        }

        private ZenmeNiaDeviceType currentDevice = ZenmeNiaDeviceType.PC;
        public ZenmeNiaDeviceType CurrentDevice
        {
            get { return currentDevice; }
            set
            {
                if (SetProperty(ref currentDevice, value))
                    Navigate();
            }
        }

        /// <summary>
        /// Run when the tab's view is loaded: its region exists from then on.
        /// </summary>
        public ICommand LoadedCmd { get; private set; }

        /// <summary>
        /// The plan (and group) whose styles the pages show; none for the whole account.
        /// </summary>
        public void UpdateDataSource(long? planId, long? groupId = null)
        {
            this.planId = planId;
            this.groupId = groupId;
            Navigate();
        }

        public void ClearAllFilters()
        {
            foreach (var viewModel in PageViewModels())
                viewModel.ClearAllFilters();
        }

        public void MarkNeedReloadData()
        {
            foreach (var viewModel in PageViewModels())
                viewModel.MarkNeedReloadData();
        }

        /// <summary>
        /// The page view models, registered under their style type's name.
        /// </summary>
        private IEnumerable<TZenmeNiaManageBaseViewModel> PageViewModels()
        {
            return ZenmeNiaTypes.Where(t => container.IsRegistered<TZenmeNiaManageBaseViewModel>(t.ToString()))
                .Select(t => container.Resolve<TZenmeNiaManageBaseViewModel>(t.ToString()));
        }

        private void Navigate()
        {
            var viewName = "ZenmeNia" + CurrentZenmeNiaType + "Manage";
            // Only pages the module registered can be shown.
            if (!isLoaded || !container.IsRegistered<object>(viewName))
                return;
            var parameters = new NavigationParameters();
            parameters.Add("PlanLocalId", planId);
            parameters.Add("GroupLocalId", groupId);
            parameters.Add("Device", (ZenmeNiaDeviceType?)CurrentDevice);
            regionManager.RequestNavigate(ZenmeNiaRegion, viewName, parameters);
        }
    }
}

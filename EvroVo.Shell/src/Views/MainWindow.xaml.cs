using EvroVo.Controls;
using EvroVo.Controls.Presentation;
using EvroVo.Domain.Models;
using Prism.Regions;
using System;
using System.ComponentModel;
using System.Windows;

namespace EvroVo.Shell.Views
{
    /// <summary>
    /// The main window: the navigation bar, the header region the material module fills and the
    /// content region the menus navigate; the app menu opens the system settings and the version check.
    /// </summary>
    public partial class MainWindow : ModernWindow
    {
        public const string HeaderRegion = "HeaderRegion";

        public const string ContentRegion = "ContentRegion";

        private readonly IRegionManager _regionManager;

        public MainWindow(IRegionManager regionManager)
        {
            InitializeComponent();
            _regionManager = regionManager;
            DependencyPropertyDescriptor.FromProperty(NavigateBar.SelectedSourceProperty, typeof(NavigateBar))
                .AddValueChanged(NavBar, OnSelectedSourceChanged);
        }

        /// <summary>
        /// Navigates the content region to the chosen link's source, when its predicate allows.
        /// </summary>
        private void OnSelectedSourceChanged(object sender, EventArgs e)
        {
            var link = NavBar.SubMenuLb.SelectedItem as Link;
            var source = NavBar.SelectedSource as string;
            if (link == null || string.IsNullOrEmpty(source))
            {
                return;
            }
            if (link.CanNavigatePredicate != null && !link.CanNavigatePredicate())
            {
                return;
            }
            _regionManager.RequestNavigate(ContentRegion, source);
        }

        private void OnSystemSettingClick(object sender, RoutedEventArgs e)
        {
            ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.SystemSetting);
        }

        private void OnCheckNewVersionClick(object sender, RoutedEventArgs e)
        {
            ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.CheckNewVersion);
        }
    }
}

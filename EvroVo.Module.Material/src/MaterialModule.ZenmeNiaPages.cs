/*
 * Registers one page per style type with the Unity container. Each page's view model is a single
 * instance named after its style type, and its view is registered under its class name. The view's
 * DataContext is filled from that named view model.
 */
using EvroVo.Domain.Models;
using EvroVo.Module.Material.ViewModels;
using EvroVo.Module.Material.Views;
using System.Windows;
using Unity;
using Unity.Injection;
using Unity.Lifetime;

namespace EvroVo.Module.Material
{
    public partial class MaterialModule
    {
        /// <summary>
        /// One page per style type in the advanced styles tab's region (ZenmeNiaManageViewModel
        /// navigates to ZenmeNia{Type}Manage); each page's view model is kept once, under its
        /// style type's name, for the tab to reach.
        /// </summary>
        partial void RegisterZenmeNiaPages()
        {
            // For ZenmeNiaType.Window the view model is registered as "Window" and the view as
            // "ZenmeNiaWindowManage"; the other lines follow the same pattern.
            RegisterZenmeNiaPage<ZenmeNiaWindowManage, ZenmeNiaWindowManageViewModel>(ZenmeNiaType.Window);
            RegisterZenmeNiaPage<ZenmeNiaVideoManage, ZenmeNiaVideoManageViewModel>(ZenmeNiaType.Video);
            RegisterZenmeNiaPage<ZenmeNiaListManage, ZenmeNiaListManageViewModel>(ZenmeNiaType.List);
            RegisterZenmeNiaPage<ZenmeNiaLinkManage, ZenmeNiaLinkManageViewModel>(ZenmeNiaType.Link);
            RegisterZenmeNiaPage<ZenmeNiaSubLinkManage, ZenmeNiaSubLinkManageViewModel>(ZenmeNiaType.SubLink);
            RegisterZenmeNiaPage<ZenmeNiaLaimgManage, ZenmeNiaLaimgManageViewModel>(ZenmeNiaType.Laimg);
            RegisterZenmeNiaPage<ZenmeNiaLaimgSublinksManage, ZenmeNiaLaimgSublinksManageViewModel>(ZenmeNiaType.LaimgSublinks);
            RegisterZenmeNiaPage<ZenmeNiaQuestionManage, ZenmeNiaQuestionManageViewModel>(ZenmeNiaType.Question);
        }

        private void RegisterZenmeNiaPage<TView, TViewModel>(ZenmeNiaType zenmeNiaType) where TViewModel : TZenmeNiaManageBaseViewModel
        {
            // ContainerControlledLifetimeManager keeps one view model per name, so the view and
            // anything else that resolves that name share it.
            _container.RegisterType<TZenmeNiaManageBaseViewModel, TViewModel>(zenmeNiaType.ToString(), new ContainerControlledLifetimeManager());
            // The view is registered against object under its class name, which is how Prism
            // navigation resolves a view by name; the property injection sets DataContext after
            // the view is built.
            _container.RegisterType(typeof(object), typeof(TView), typeof(TView).Name,
                new InjectionProperty(nameof(FrameworkElement.DataContext), new ResolvedParameter<TZenmeNiaManageBaseViewModel>(zenmeNiaType.ToString())));
        }
    }
}

using EvroVo.Controls;
using EvroVo.Domain.Models;
using EvroVo.Module.Material.ViewModels;
using EvroVo.Module.Material.Views;
using System;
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
            RegisterZenmeNiaPage<ZenmeNiaWindowManage, ZenmeNiaWindowManageViewModel>(ZenmeNiaType.Window);
            RegisterZenmeNiaPage<ZenmeNiaVideoManage, ZenmeNiaVideoManageViewModel>(ZenmeNiaType.Video);
            RegisterZenmeNiaPage<ZenmeNiaListManage, ZenmeNiaListManageViewModel>(ZenmeNiaType.List);
            RegisterZenmeNiaPage<ZenmeNiaLinkManage, ZenmeNiaLinkManageViewModel>(ZenmeNiaType.Link);
            RegisterZenmeNiaPage<ZenmeNiaSubLinkManage, ZenmeNiaSubLinkManageViewModel>(ZenmeNiaType.SubLink);
            RegisterZenmeNiaPage<ZenmeNiaLaimgManage, ZenmeNiaLaimgManageViewModel>(ZenmeNiaType.Laimg);
            RegisterZenmeNiaPage<ZenmeNiaLaimgSublinksManage, ZenmeNiaLaimgSublinksManageViewModel>(ZenmeNiaType.LaimgSublinks);
            RegisterZenmeNiaPage<ZenmeNiaQuestionManage, ZenmeNiaQuestionManageViewModel>(ZenmeNiaType.Question);

            // The caller passes { ZenmeNiaType, CurrentDevice } of its page.
            ModalInteractManager.Instance.Register(ModalInteractType.ZenmeNiaBatchEdit, (para) =>
            {
                var zenmeNiaType = (ZenmeNiaType)para.GetType().GetProperty("ZenmeNiaType").GetValue(para);
                var device = (ZenmeNiaDeviceType?)para.GetType().GetProperty("CurrentDevice").GetValue(para) ?? ZenmeNiaDeviceType.PC;
                object viewModel;
                switch (zenmeNiaType)
                {
                    case ZenmeNiaType.Window:
                        viewModel = new ZenmeNiaWindowBatchEditViewModel(_eventAggregator, device);
                        break;
                    case ZenmeNiaType.Link:
                        viewModel = new ZenmeNiaLinkBatchEditViewModel(_eventAggregator, device);
                        break;
                    case ZenmeNiaType.SubLink:
                        viewModel = new ZenmeNiaSubLinkBatchEditViewModel(_eventAggregator, device);
                        break;
                    case ZenmeNiaType.LaimgSublinks:
                        viewModel = new ZenmeNiaLaimgSublinksBatchEditViewModel(_eventAggregator, device);
                        break;
                    case ZenmeNiaType.List:
                        viewModel = new ZenmeNiaListBatchEditViewModel(_eventAggregator, device);
                        break;
                    default:
                        DialogMessageBox.Show("该类型高级样式不支持依赖推广组批量添加", "提示信息");
                        return null;
                }
                return ShowDialog(new ZenmeNiaBatchEdit(), viewModel);
            });
            ModalInteractManager.Instance.Register(ModalInteractType.ZenmeNiaWindowPictureAdd, (para) =>
            {
                return ShowDialog(new ZenmeNiaPictureAdd(), para);
            });
            ModalInteractManager.Instance.Register(ModalInteractType.ZenmeNiaLaimgPictureAdd, (para) =>
            {
                return ShowDialog(new ZenmeNiaPictureAdd(), para);
            });
            ModalInteractManager.Instance.Register(ModalInteractType.ZenmeNiaBrandProductPictureAdd, (para) =>
            {
                return ShowDialog(new ZenmeNiaPictureAdd(), para);
            });
            ModalInteractManager.Instance.Register(ModalInteractType.ZenmeNiaWindowPictureBatchEdit, (para) =>
            {
                return ShowDialog(new ZenmeNiaWindowPictureBatchEdit(), para);
            });
        }

        private void RegisterZenmeNiaPage<TView, TViewModel>(ZenmeNiaType zenmeNiaType) where TViewModel : TZenmeNiaManageBaseViewModel
        {
            _container.RegisterType<TZenmeNiaManageBaseViewModel, TViewModel>(zenmeNiaType.ToString(), new ContainerControlledLifetimeManager());
            _container.RegisterType(typeof(object), typeof(TView), typeof(TView).Name,
                new InjectionProperty(nameof(FrameworkElement.DataContext), new ResolvedParameter<TZenmeNiaManageBaseViewModel>(zenmeNiaType.ToString())));
        }
    }
}

/*
 * Registers the advanced styles dialogs with ModalInteractManager, and each handler returns what
 * ShowDialog returns. Most pass the parameter through as the data context or build a default view
 * model. The batch edit reads the style type and device from the parameter's properties by
 * reflection, then picks the matching batch edit view model.
 */
using EvroVo.Controls;
using EvroVo.Domain.Models;
using EvroVo.Module.Material.ViewModels;
using EvroVo.Module.Material.Views;

namespace EvroVo.Module.Material
{
    public partial class MaterialModule
    {
        /// <summary>
        /// The advanced styles' dialogs; the pages of the tab are registered by
        /// RegisterZenmeNiaPages.
        /// </summary>
        partial void RegisterZenmeNiaDialogs();

        partial void RegisterZenmeNiaDialogs()
        {
            ModalInteractManager.Instance.Register(ModalInteractType.ZenmeNiaBatchTextEdit, (para) =>
            {
                // The parameter becomes the data context as it is, with no default view model.
                return ShowDialog(new ZenmeNiaBatchTextEdit(), para);
            });
            ModalInteractManager.Instance.Register(ModalInteractType.ZenmeNiaChooseGroup, (para) =>
            {
                // A ZenmeNiaChooseGroupViewModel is shown as given; any other parameter is cast to
                // a nullable long, so a boxed long passes its value and anything else, or null,
                // gives null.
                return ShowDialog(new ZenmeNiaChooseGroup(), para as ZenmeNiaChooseGroupViewModel ?? new ZenmeNiaChooseGroupViewModel(para as long?));
            });
            ModalInteractManager.Instance.Register(ModalInteractType.ZenmeNiaImport, (para) =>
            {
                return ShowDialog(new ZenmeNiaImport(), para as ZenmeNiaImportViewModel ?? new ZenmeNiaImportViewModel(_eventAggregator));
            });
            // The caller passes { ZenmeNiaType, CurrentDevice } of its page.
            ModalInteractManager.Instance.Register(ModalInteractType.ZenmeNiaBatchEdit, (para) =>
            {
                // The parameter has to carry a ZenmeNiaType property, and its boxed value is cast
                // straight to the enum.
                var zenmeNiaType = (ZenmeNiaType)para.GetType().GetProperty("ZenmeNiaType").GetValue(para);
                // A null CurrentDevice falls back to PC; for example, { ZenmeNiaType = Link,
                // CurrentDevice = null } builds the link batch edit for PC.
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
                    // Any other style type shows a message and returns null without opening a
                    // window.
                    default:
                        DialogMessageBox.Show("该类型高级样式不支持依赖推广组批量添加", "提示信息");
                        return null;
                }
                return ShowDialog(new ZenmeNiaBatchEdit(), viewModel);
            });
            // The three picture-add registrations share one window; only the view model passed as
            // the parameter differs.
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

        /// <summary>
        /// The pages of the advanced styles tab; written in
        /// MaterialModule.ZenmeNiaPages.cs, which joins the build with the pages' view models.
        /// </summary>
        partial void RegisterZenmeNiaPages();
    }
}

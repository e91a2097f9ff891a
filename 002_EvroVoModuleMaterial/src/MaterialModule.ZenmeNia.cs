using EvroVo.Domain.Models;
using EvroVo.Module.Material.ViewModels;
using EvroVo.Module.Material.Views;

namespace EvroVo.Module.Material
{
    public partial class MaterialModule
    {
        /// <summary>
        /// The advanced styles' dialogs whose view models build now; the pages of the tab and the
        /// dialogs that need them are registered by RegisterZenmeNiaPages.
        /// </summary>
        partial void RegisterZenmeNiaDialogs();

        partial void RegisterZenmeNiaDialogs()
        {
            ModalInteractManager.Instance.Register(ModalInteractType.ZenmeNiaBatchTextEdit, (para) =>
            {
                return ShowDialog(new ZenmeNiaBatchTextEdit(), para);
            });
            ModalInteractManager.Instance.Register(ModalInteractType.ZenmeNiaChooseGroup, (para) =>
            {
                return ShowDialog(new ZenmeNiaChooseGroup(), para as ZenmeNiaChooseGroupViewModel ?? new ZenmeNiaChooseGroupViewModel(para as long?));
            });
            ModalInteractManager.Instance.Register(ModalInteractType.ZenmeNiaImport, (para) =>
            {
                return ShowDialog(new ZenmeNiaImport(), para as ZenmeNiaImportViewModel ?? new ZenmeNiaImportViewModel(_eventAggregator));
            });
        }

        /// <summary>
        /// The pages of the advanced styles tab and their dialogs; written in
        /// MaterialModule.ZenmeNiaPages.cs, which joins the build with the pages' view models.
        /// </summary>
        partial void RegisterZenmeNiaPages();
    }
}

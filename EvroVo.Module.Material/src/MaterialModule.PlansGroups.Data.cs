/*
 * Registers the two plans-and-groups dialogs with ModalInteractManager. Each is shown through
 * ShowDialog with the view model passed in, or with a new one when the parameter is not that view
 * model.
 */
using EvroVo.Domain.Models;
using EvroVo.Module.Material.ViewModels;
using EvroVo.Module.Material.Views;

namespace EvroVo.Module.Material
{
    public partial class MaterialModule
    {
        partial void RegisterPlansGroupsDataDialogs()
        {
            ModalInteractManager.Instance.Register(ModalInteractType.AdGroupBatchEdit, (para) =>
            {
                // A new batch edit view model is given the module's event aggregator.
                return ShowDialog(new AdGroupBatchEdit(), para as AdGroupBatchEditViewModel ?? new AdGroupBatchEditViewModel(_eventAggregator));
            });
            ModalInteractManager.Instance.Register(ModalInteractType.ChooseGroup, (para) =>
            {
                // A bool says whether a group (true) or a plan (false) is to be chosen.
                var viewModel = para as ChooseGroupViewModel ?? new ChooseGroupViewModel(para is bool && (bool)para);
                return ShowDialog(new ChooseGroup(), viewModel);
            });
        }
    }
}

/*
 * Sets up batch editing for list items with a starting count of 4, and gives the shared edit model
 * the default click label, which the Tag setter copies onto each item already present.
 */
using System.Windows.Resources;

using System.Windows.Controls;
using Prism.Commands;


using Prism.Events;


using EvroVo.Domain;
using EvroVo.Domain.Models;
namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaListBatchEditViewModel
        : ZenmeNiaBatchEditBaseViewModel<ZenmeNiaListItemModel, ZenmeNiaListEditModel>
    {
        public ZenmeNiaListBatchEditViewModel(IEventAggregator ea, ZenmeNiaDeviceType deviceType)
            :base(ea, 4, deviceType)
        {
            EditModel.Tag = "点击查看";
        }

        public override ZenmeNiaType CurrentZenmeNiaType => ZenmeNiaType.List;



    }
}

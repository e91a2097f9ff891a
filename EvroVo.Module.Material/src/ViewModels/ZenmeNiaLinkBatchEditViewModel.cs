/*
 * Chooses, for the batch editing of link items, between two edit models kept side by side: one for
 * PC that starts with 2 items and one for Mobile that starts with 3. When the user moves on, the
 * one that matches IsSelectPC becomes EditModel before the base step runs.
 */
using System.Windows.Resources;

using System.Windows.Controls;
using Prism.Commands;

using Prism.Events;


using EvroVo.Domain;
using EvroVo.Domain.Models;
namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaLinkBatchEditViewModel : ZenmeNiaBatchEditBaseViewModel<ZenmeNiaLinkItemModel, ZenmeNiaLinkEditModel>
    {
        private ZenmeNiaLinkEditModel _PCEditModel;
        public ZenmeNiaLinkEditModel PCEditModel
        {
            get { return _PCEditModel; }
            set { SetProperty(ref _PCEditModel, value); } 
        }
        private ZenmeNiaLinkEditModel _MEditModel;
        public ZenmeNiaLinkEditModel MEditModel
        {
            get { return _MEditModel; }
            set { SetProperty(ref _MEditModel, value); }
        }


        public ZenmeNiaLinkBatchEditViewModel(IEventAggregator ea, ZenmeNiaDeviceType deviceType)
            :base(ea, 2, deviceType)
        {
            // Both models are built here with no batch items, so OnNext can pick either one
            // without a null check whatever the user selected.
            _PCEditModel = new ZenmeNiaLinkEditModel(null, 2, ZenmeNiaDeviceType.PC);
            _MEditModel = new ZenmeNiaLinkEditModel(null, 3, ZenmeNiaDeviceType.Mobile);
        }

        public override void OnNext(object win)
        {
            // The swap must come before base.OnNext so that the base step works on the model for
            // the chosen device; the other model keeps its own edits.
            EditModel = IsSelectPC ? PCEditModel : MEditModel;
            base.OnNext(win);
        }

        public override ZenmeNiaType CurrentZenmeNiaType => ZenmeNiaType.Link;
    }
}

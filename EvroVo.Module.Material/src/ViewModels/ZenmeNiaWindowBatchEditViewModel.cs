/*
 * Drives batch editing for window materials and holds one edit model per device, so the user can
 * fill in either form and switch between them without losing input. The constructor builds both
 * models up front: the computer one with 4 items and the phone one with 3. OnNext picks the model
 * that matches IsSelectPC.
 */
using EvroVo.Controls;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using Prism.Events;
using System.Collections.Generic;
using System.Windows;

namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaWindowBatchEditViewModel : ZenmeNiaBatchEditBaseViewModel<ZenmeNiaWindowItemModel, ZenmeNiaWindowEditModel>
    {
        public override ZenmeNiaType CurrentZenmeNiaType
        {
            get { return ZenmeNiaType.Window; }
        }

        private ZenmeNiaWindowEditModel _PCEditModel;
        /// <summary>
        /// Both model properties go through SetProperty, so replacing a model notifies bound views.
        /// </summary>
        public ZenmeNiaWindowEditModel PCEditModel
        {
            get { return _PCEditModel; }
            set
            {
                SetProperty(ref _PCEditModel, value);
            }
        }
        
        private ZenmeNiaWindowEditModel _MEditModel;
        public ZenmeNiaWindowEditModel MEditModel
        {
            get { return _MEditModel; }
            set
            {
                SetProperty(ref _MEditModel, value);
            }
        }
        
        public ZenmeNiaWindowBatchEditViewModel(IEventAggregator ea, ZenmeNiaDeviceType deviceType) : base(ea, 4, deviceType: deviceType)
        {
            // Computer model starts with 4 items and the phone model with 3; each seed ZenmeNiaModel
            // sets Device, which the edit model reads for its rules.
            _PCEditModel = new ZenmeNiaWindowEditModel(
                new List<ZenmeNiaModel<ZenmeNiaWindowItemModel>>() { new ZenmeNiaModel<ZenmeNiaWindowItemModel>() { Device = ZenmeNiaDeviceType.PC } }, 4, ZenmeNiaDeviceType.PC);
            _MEditModel = new ZenmeNiaWindowEditModel(
                new List<ZenmeNiaModel<ZenmeNiaWindowItemModel>>() { new ZenmeNiaModel<ZenmeNiaWindowItemModel>() { Device = ZenmeNiaDeviceType.Mobile } }, 3, ZenmeNiaDeviceType.Mobile);
        }

        public override void OnNext(object win)
        {
            // EditModel must be set before base.OnNext runs, so the base step works on the model
            // for the selected device. The unselected model keeps its edits for a later switch.
            EditModel = IsSelectPC ? PCEditModel : MEditModel;
            base.OnNext(win);
        }
    }
}

/*
 * Drives batch editing of Laimg sub-link creatives with one editor per device. Two edit models are
 * built up front, each seeded with a single empty model whose device is preset. OnNext hands the
 * editor matching the PC/mobile selection to the base class before advancing.
 */
using System.Collections.Generic;
using Prism.Commands;
using Prism.Events;
using EvroVo.Domain;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using EvroVo.Controls;
using EvroVo.Controls.Presentation;
using EvroVo.Common;
using EvroVo.Controls.Interfaces;

namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaLaimgSublinksBatchEditViewModel : ZenmeNiaBatchEditBaseViewModel<ZenmeNiaLaimgSublinksItemModel, ZenmeNiaLaimgSublinksEditModel>
    {

        #region Fileds
        /// <summary>
        /// Both editors are kept as fields, so each device's editor keeps its own input when the
        /// selection is switched between steps.
        /// </summary>
        ZenmeNiaLaimgSublinksEditModel _PCEditModel;//PC编辑视图
        ZenmeNiaLaimgSublinksEditModel _MEditModel;//移动编辑视图
        #endregion

        #region Prpoerty
        public override ZenmeNiaType CurrentZenmeNiaType
        {
            get { return ZenmeNiaType.LaimgSublinks; }
        }

        public ZenmeNiaLaimgSublinksEditModel PCEditModel
        {
            get { return _PCEditModel; }
            set { this.SetProperty(ref _PCEditModel, value); }
        }

        public ZenmeNiaLaimgSublinksEditModel MEditModel
        {
            get { return _MEditModel; }
            set { this.SetProperty(ref _MEditModel, value); }
        }
        #endregion

        public ZenmeNiaLaimgSublinksBatchEditViewModel(IEventAggregator ea, ZenmeNiaDeviceType deviceType)
            : base(ea, 1, deviceType)
        {
            // The edit model's Init creates four sub-link slots for PC and three for other
            // devices, so the two editors start with different slot counts.
            _PCEditModel = new ZenmeNiaLaimgSublinksEditModel(batchItems: new List<ZenmeNiaModel<ZenmeNiaLaimgSublinksItemModel>> 
            {
                new ZenmeNiaModel<ZenmeNiaLaimgSublinksItemModel>
                {
                    Device = ZenmeNiaDeviceType.PC
                }                
            }, initEditItemCount: 1, deviceType: ZenmeNiaDeviceType.PC);

            _MEditModel = new ZenmeNiaLaimgSublinksEditModel(new List<ZenmeNiaModel<ZenmeNiaLaimgSublinksItemModel>> 
            {
                new ZenmeNiaModel<ZenmeNiaLaimgSublinksItemModel>
                {
                    Device = ZenmeNiaDeviceType.Mobile
                }  
            }, initEditItemCount: 1, deviceType: ZenmeNiaDeviceType.Mobile);
        }

        public override void OnNext(object win)
        {
            // EditModel must be set before base.OnNext so that the base step works with the editor
            // for the chosen device.
            EditModel = IsSelectPC ? PCEditModel : MEditModel;

            base.OnNext(win);
        }
    }
}

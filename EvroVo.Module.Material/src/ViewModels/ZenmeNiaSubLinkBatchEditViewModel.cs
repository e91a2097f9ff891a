/*
 * Drives batch editing of sub-link creatives, with separate PC and mobile editors built in the
 * constructor. Each editor is seeded with one empty model whose Device is preset. OnNext installs
 * the editor matching the current selection as EditModel and then lets the base class advance.
 */
using System.Collections.Generic;
using Prism.Commands;
using Prism.Events;
using EvroVo.Domain;
using EvroVo.Domain.Models;
using EvroVo.Controls;
using EvroVo.Controls.Presentation;
using EvroVo.Common;
using EvroVo.Controls.Interfaces;

namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaSubLinkBatchEditViewModel : ZenmeNiaBatchEditBaseViewModel<ZenmeNiaSubLinkItemModel, ZenmeNiaSubLinkEditModel>
    {

        #region Fileds
        /// <summary>
        /// Both editors are kept as fields, so each keeps its own input when the selection is
        /// switched.
        /// </summary>
        ZenmeNiaSubLinkEditModel _PCEditModel;//PC编辑视图
        ZenmeNiaSubLinkEditModel _MEditModel;//移动编辑视图
        #endregion

        #region Prpoerty
        public override ZenmeNiaType CurrentZenmeNiaType
        {
            get { return ZenmeNiaType.SubLink; }
        }

        public ZenmeNiaSubLinkEditModel PCEditModel
        {
            get { return _PCEditModel; }
            set { this.SetProperty(ref _PCEditModel, value); }
        }

        public ZenmeNiaSubLinkEditModel MEditModel
        {
            get { return _MEditModel; }
            set { this.SetProperty(ref _MEditModel, value); }
        }
        #endregion

        /// <summary>
        /// The base receives 4. The PC editor starts with four items and the mobile editor with
        /// two.
        /// </summary>
        public ZenmeNiaSubLinkBatchEditViewModel(IEventAggregator ea, ZenmeNiaDeviceType deviceType)
            : base(ea, 4, deviceType)
        {
            _PCEditModel = new ZenmeNiaSubLinkEditModel(new List<ZenmeNiaModel<ZenmeNiaSubLinkItemModel>> 
            {
                new ZenmeNiaModel<ZenmeNiaSubLinkItemModel>
                {
                    Device = ZenmeNiaDeviceType.PC
                }                
            }, initEditItemCount: 4, deviceType: ZenmeNiaDeviceType.PC);

            _MEditModel = new ZenmeNiaSubLinkEditModel(new List<ZenmeNiaModel<ZenmeNiaSubLinkItemModel>> 
            {
                new ZenmeNiaModel<ZenmeNiaSubLinkItemModel>
                {
                    Device = ZenmeNiaDeviceType.Mobile
                }  
            }, initEditItemCount: 2, deviceType: ZenmeNiaDeviceType.PC);
        }

        public override void OnNext(object win)
        {
            // Must run before base.OnNext so that the next step sees the editor chosen for the
            // selected device.
            EditModel = IsSelectPC ? PCEditModel : MEditModel;

            base.OnNext(win);
        }
    }
}

/*
 * Edits question creatives, adding only a read-only Device pass-through to the generic editor,
 * with PC as the default device.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Prism.Commands;
using EvroVo.Domain;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using EvroVo.Controls.Presentation;
using EvroVo.Controls.Interfaces;
using EvroVo.Controls;
using Prism.Events;
using EvroVo.Common;
using Newtonsoft.Json;
using EvroVo.Module.Material.Views;
using System.Reflection;
using System.Security.Policy;



namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaQuestionEditModel : ZenmeNiaEditModel<ZenmeNiaQuestionItemModel>
    {


        /// <summary>
        /// Reflects the device held by the wrapped model.
        /// </summary>
        public ZenmeNiaDeviceType Device
        {
            get { return innerZenmeniaModel.Device; }
        }



        public ZenmeNiaQuestionEditModel(IEnumerable<object> batchItems = null, int initEditItemCount = 1
            , ZenmeNiaDeviceType deviceType = ZenmeNiaDeviceType.PC)
            : base(batchItems, initEditItemCount, deviceType)
        {
            
        }

    }
}

/*
 * Holds the editable sub-link items for one entry. New items take their Device from
 * innerZenmeniaModel, and deletion removes an item while keeping the order of the rest. Both
 * commands re-raise IsCanAddZenmeNiaItem (limit 10), and ValidateAll adds this model's Errors to
 * the base validation messages.
 */
using EvroVo.Domain;
using EvroVo.Domain.Models;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaSubLinkEditModel : ZenmeNiaEditModel<ZenmeNiaSubLinkItemModel>
    {
        public string ComposiedValidateProperty => "ComposiedValidateProperty";

        public ZenmeNiaSubLinkEditModel(IEnumerable<object> batchItems = null,
            int initEditItemCount = 4,
            ZenmeNiaDeviceType deviceType = ZenmeNiaDeviceType.PC)
            : base(batchItems, initEditItemCount, deviceType) {
            AddItemCmd = new DelegateCommand<ScrollViewer>(OnAddItem);
            DeleteItemCmd = new DelegateCommand<ZenmeNiaSubLinkItemModel>(OnDeleteItem);
        }

       public DelegateCommand<ScrollViewer> AddItemCmd { get; private set; }

        public void OnAddItem(ScrollViewer control)
        {
            // Each new item copies the device of the wrapped model, so added items match the
            // device of the entry being edited; the scroll viewer, if one was passed, then pages
            // down.
            List.Add(new ZenmeNiaSubLinkItemModel() { Device = innerZenmeniaModel.Device });
            RaisePropertyChanged(nameof(IsCanAddZenmeNiaItem));
            if(control!=null)
                control.PageDown();
        }



        public DelegateCommand<ZenmeNiaSubLinkItemModel> DeleteItemCmd { get; private set; }

        public void OnDeleteItem(ZenmeNiaSubLinkItemModel obj)
        {
            // Deleting the last item changes List in place; deleting any other item assigns a
            // rebuilt collection without it, in the same order.
            var index = List.IndexOf(obj);
            if (index == List.Count - 1)
            {
                List.RemoveAt(index);
            }
            else
            {
                ObservableCollection<ZenmeNiaSubLinkItemModel> newList = new ObservableCollection<ZenmeNiaSubLinkItemModel>();
                foreach (var item in List)
                {
                    if (item != obj)
                    {
                        newList.Add(item);
                    }
                }
                List = newList;
            }

            RaisePropertyChanged(nameof(IsCanAddZenmeNiaItem));
        }

        /// <summary>
        /// True while there are fewer than 10 items: 9 gives true and 10 gives false.
        /// </summary>
        public bool IsCanAddZenmeNiaItem => List.Count < 10;
        public override void ValidateAll()
        {
            base.ValidateAll();
            // A fresh merged list is assigned to ErrorMessages, and ErrorCount is recounted from
            // it.
            var totalErrors = new List<string>(ErrorMessages);
            totalErrors.AddRange(Errors);
            ErrorMessages = totalErrors;
            ErrorCount = ErrorMessages.Count;
        }


    }
}

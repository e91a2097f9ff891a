/*
 * Holds the editable list of link items for one link entry. Commands add a blank item and scroll,
 * or delete a given item, and each one re-raises IsCanAddZenmeNiaItem so the add limit of 10 stays
 * current in the view. ValidateAll adds this model's Errors to the messages that base validation
 * produced.
 */
using System.Collections.Generic;
using Prism.Commands;
using EvroVo.Controls.Presentation;
using EvroVo.Domain;
using EvroVo.Domain.Models;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaLinkEditModel : ZenmeNiaEditModel<ZenmeNiaLinkItemModel>
    {
        public string ComposiedValidateProperty => "ComposiedValidateProperty"; 


        public ZenmeNiaLinkEditModel(IEnumerable<object> batchItems = null, 
            int initEditItemCount = 2,
            ZenmeNiaDeviceType deviceType = ZenmeNiaDeviceType.PC)
            : base(batchItems, initEditItemCount, deviceType) {
            AddItemCmd = new DelegateCommand<ScrollViewer>(OnAddItem);
            DeleteItemCmd = new DelegateCommand<ZenmeNiaLinkItemModel>(OnDeleteItem);
        }

       public DelegateCommand<ScrollViewer> AddItemCmd { get; private set; }

        public void OnAddItem(ScrollViewer control)
        {
            // A new blank item is appended; the scroll viewer, if one was passed, then moves down
            // one page toward it.
            List.Add(new ZenmeNiaLinkItemModel());
            RaisePropertyChanged(nameof(IsCanAddZenmeNiaItem));
            if(control!=null)
                control.PageDown();
        }



        public DelegateCommand<ZenmeNiaLinkItemModel> DeleteItemCmd { get; private set; }

        /// <summary>
        /// Removing the last item changes List in place. Any other position rebuilds List as a new
        /// collection without obj, keeping the order, and assigns it back. For example, deleting
        /// the 2nd of 3 items gives a new list holding items 1 and 3.
        /// </summary>
        public void OnDeleteItem(ZenmeNiaLinkItemModel obj)
        {
            var index = List.IndexOf(obj);
            if (index == List.Count - 1)
            {
                List.RemoveAt(index);
            }
            else
            {
                ObservableCollection<ZenmeNiaLinkItemModel> newList = new ObservableCollection<ZenmeNiaLinkItemModel>();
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
        /// True while there are fewer than 10 items: 9 gives true and 10 gives false. OnAddItem
        /// itself does not check this.
        /// </summary>
        public bool IsCanAddZenmeNiaItem => List.Count < 10;
        public override void ValidateAll()
        {
            base.ValidateAll();
            // A copy is built and assigned back, so ErrorMessages gets a new list rather than
            // being changed in place, and ErrorCount is recounted from the merged result.
            var totalErrors = new List<string>(ErrorMessages);
            totalErrors.AddRange(Errors);
            ErrorMessages = totalErrors;
            ErrorCount = ErrorMessages.Count;
        }
    }
}

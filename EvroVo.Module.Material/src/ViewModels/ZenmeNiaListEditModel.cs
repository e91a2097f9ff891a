/*
 * Holds the editable items of one list entry together with a single Tag that all items share.
 * Setting Tag through the property copies it onto every item, while Init and OnCaculateCommoned
 * read it back from the first item. Add and delete commands keep IsCanAddZenmeNiaItem (limit 6)
 * current, and ValidateAll fills in a blank tag before it merges the errors.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

using Prism.Commands;
using Prism.Mvvm;


using EvroVo.Domain;
using EvroVo.Domain.Models;
using System;
namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaListEditModel : ZenmeNiaEditModel<ZenmeNiaListItemModel>
    {
        public string ComposiedValidateProperty => nameof(ComposiedValidateProperty);


        public ZenmeNiaListEditModel(IEnumerable<object> batchItems = null,
            int initEditItemCount = 4,
            ZenmeNiaDeviceType deviceType = ZenmeNiaDeviceType.PC)
            : base(batchItems, initEditItemCount, deviceType) {
            AddItemCmd = new DelegateCommand<DataGrid>(OnAddItem);
            DeleteItemCmd = new DelegateCommand<ZenmeNiaListItemModel>(OnDeleteItem);
        }

        /// <summary>
        /// Shared tag; writing the field directly skips the copy to the items and the change
        /// notification.
        /// </summary>
        private string _Tag;

        public string Tag {
            get {
                return _Tag;
            }
            set {
                // Only a real change notifies and copies the value onto every current item;
                // assigning the same value does nothing.
                if (value != _Tag) {
                    SetProperty(ref _Tag, value);
                    if (List != null && List.Count > 0) {
                        foreach (var item in List) {
                            item.Tag = _Tag;
                        }
                    }
                }
            }
        }

       public DelegateCommand<DataGrid> AddItemCmd { get; private set; }

        public void OnAddItem(DataGrid control)
        {
            // The new item takes the current shared Tag, so the items stay consistent; the grid
            // then scrolls so the new row is visible.
            var newItem = new ZenmeNiaListItemModel() { Tag = Tag };
            List.Add(newItem);
            RaisePropertyChanged(nameof(IsCanAddZenmeNiaItem));
            control.ScrollIntoView(newItem);
        }



        public DelegateCommand<ZenmeNiaListItemModel> DeleteItemCmd { get; private set; }

        public void OnDeleteItem(ZenmeNiaListItemModel obj)
        {
            // Deleting the last item changes List in place; deleting any other item assigns a new
            // collection without it, keeping the order.
            var index = List.IndexOf(obj);
            if (index == List.Count - 1)
            {
                List.RemoveAt(index);
            }
            else
            {
                ObservableCollection<ZenmeNiaListItemModel> newList = new ObservableCollection<ZenmeNiaListItemModel>();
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
        /// True while there are fewer than 6 items: 5 gives true and 6 gives false.
        /// </summary>
        public bool IsCanAddZenmeNiaItem => List.Count < 6;

        protected override void Init(int initEditItemCount)
        {
            base.Init(initEditItemCount);

            // The tag is taken from the first item only when there are at least 2 items; with 0 or
            // 1 item, _Tag keeps its earlier value.
            if (List != null && List.Count > 1)
                _Tag = List[0].Tag;
        }

        public override void ValidateAll()
        {
            // A null or blank tag becomes the default label through the setter, so the change also
            // reaches every item before base validation. A tag that is not blank is assigned to
            // itself, which does nothing.
            Tag = string.IsNullOrWhiteSpace(_Tag) ? "点击查看" :Tag;
            base.ValidateAll();
            // The merged list is assigned as a new list, and ErrorCount is recounted from it.
            var totalErrors = new List<string>(ErrorMessages);
            totalErrors.AddRange(Errors);
            ErrorMessages = totalErrors;
            ErrorCount = ErrorMessages.Count;
        }

        protected override void OnCaculateCommoned() {
            base.OnCaculateCommoned();
            // Same rule of at least 2 items as in Init; because the field is set directly, Tag is
            // raised by hand so bindings refresh without the value being copied back onto the
            // items.
            if (List != null && List.Count > 1) {

                _Tag = List[0].Tag;
                RaisePropertyChanged(nameof(Tag));
            }
        }
    }
}

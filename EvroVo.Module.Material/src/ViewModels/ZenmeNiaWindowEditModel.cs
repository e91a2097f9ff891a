/*
 * Edits the items of one window material and adds pictures to them. On the phone device the list
 * can grow to 8 items through AddZenmeNiaWindowCmd, while on the computer device items can never
 * be added; RemoveZenmeNiaWindowCmd removes an item on either device. Both picture commands go
 * through AddZenmeNiaWindowPicture, which opens a crop-and-pick modal and spreads the returned
 * pictures over the clicked item and the ones after it, adding phone items as needed. After each
 * add or remove, the command's CanExecute and the bound flags are refreshed so the add button
 * follows the count.
 */
using NewLife.Log;
using EvroVo.Controls;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using EvroVo.Domain.Services;
using Prism.Commands;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Windows.Ink;
using System.Windows;
using System.Windows.Input;

namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaWindowEditModel : ZenmeNiaEditModel<ZenmeNiaWindowItemModel>
    {
        bool hasPicRepeat;

        public string ComposiedValidateProperty
        {
            get{ return "ComposiedValidateProperty"; }
        }

        public DelegateCommand<object> AddZenmeNiaWindowCmd { get; set; }
        public DelegateCommand<ZenmeNiaWindowItemModel> RemoveZenmeNiaWindowCmd { get; set; }

        /// <summary>
        /// True only for the phone device with fewer than 8 items, or when there is no list yet.
        /// Example: a phone model seeded with 3 items allows 5 more adds.
        /// </summary>
        public bool IsCanAddAddZenmeNiaItem
        {
            get
            {
                return innerZenmeniaModel.Device == ZenmeNiaDeviceType.Mobile && (List == null || List.Count < 8);
            }
        }
        public ZenmeNiaDeviceType Device
        {
            get { return innerZenmeniaModel.Device; }
        }

        public ICommand AddPicFromLocalCmd { get; set; }
        public ICommand AddPicFromGalleryCmd { get; set; }

        public ZenmeNiaWindowEditModel(IEnumerable<object> batchItems = null, int initEditItemCount = 0, ZenmeNiaDeviceType deviceType = ZenmeNiaDeviceType.PC)
            : base(batchItems, initEditItemCount, deviceType)
        {
            // The CanExecute predicate ignores its argument and mirrors IsCanAddAddZenmeNiaItem.
            AddZenmeNiaWindowCmd = new DelegateCommand<object>(AddZenmeniaWindowItem, lb => IsCanAddAddZenmeNiaItem);
            // Keeps the bound IsCanAddAddZenmeNiaItem in step whenever the command's CanExecute
            // state changes.
            AddZenmeNiaWindowCmd.CanExecuteChanged += (s, es) => { RaisePropertyChanged("IsCanAddAddZenmeNiaItem"); };

            RemoveZenmeNiaWindowCmd = new DelegateCommand<ZenmeNiaWindowItemModel>(RemoveZenmeNiaWindowItem);
            AddPicFromGalleryCmd = new DelegateCommand<ZenmeNiaWindowItemModel>((ZenmeNiaWindowItemModel item) =>
            {
                AddZenmeNiaWindowPicture(item, false);
            });
            AddPicFromLocalCmd = new DelegateCommand<ZenmeNiaWindowItemModel>((ZenmeNiaWindowItemModel item) =>
            {
                AddZenmeNiaWindowPicture(item, true);
            });
        }

        /// <summary>
        /// o is cast to a ListBoxItem for scrolling, and null, as passed from
        /// AddZenmeNiaWindowPicture, skips the scroll.
        /// </summary>
        private void AddZenmeniaWindowItem(object o)
        {
            if (IsCanAddAddZenmeNiaItem)
            {
                List.Add(new ZenmeNiaWindowItemModel()
                {
                    Device = ZenmeNiaDeviceType.Mobile
                });
                if (o != null)
                {
                    // Climbs from the item's visual parent through two TemplatedParent steps to
                    // reach the owning ListBox. Any missing link yields null, and then no
                    // scrolling happens.
                    var lb = ((VisualTreeHelper.GetParent(o as ListBoxItem) as FrameworkElement)?.TemplatedParent as FrameworkElement)?.TemplatedParent as ListBox;
                    //滚动到加载的块
                    if (lb != null)
                    {
                        lb.ScrollIntoView((lb.Items as System.Windows.Data.CollectionView).GetItemAt(List.Count));
                    }
                }
            }
            // These refreshes run even when nothing was added, so the add button's state is
            // re-evaluated on every call.
            AddZenmeNiaWindowCmd.RaiseCanExecuteChanged();
            RaisePropertyChanged("IsCanAddAddZenmeNiaItem");
            RaisePropertyChanged("Device");
        }

        private void RemoveZenmeNiaWindowItem(ZenmeNiaWindowItemModel item)
        {
            List?.Remove(item);

            // Re-evaluating CanExecute here lets a phone list that was full at 8 enable adding
            // again.
            AddZenmeNiaWindowCmd.RaiseCanExecuteChanged();
            RaisePropertyChanged("IsCanAddAddZenmeNiaItem");
        }

        private void AddZenmeNiaWindowPicture(ZenmeNiaWindowItemModel item, bool isLoadPicFromLocal)
        {
            // The clicked item's position decides how many pictures it and the items after it may
            // take: a set picture allows just 1 replacement, otherwise maxPicCount − index.
            // Example: on the phone with index 2 and no picture, 8 − 2 = 6 pictures go to items 2
            // to 7.
            int index = List.IndexOf(item);
            int maxPicCount = Device == ZenmeNiaDeviceType.PC ? 4 : 8;
            int remainCount = item.HasSetPicture ? 1 : (maxPicCount - index);
            List<string> pics = null;
            
            if (isLoadPicFromLocal)
            {
                pics = PicAddViewModel.LoadLocalPictures(Device == ZenmeNiaDeviceType.PC ? ClipScaleOptions.ForWindow : ClipScaleOptions.ForM16x9, remainCount);
            }
            // Local loading must return at least one file before the flow continues, while the
            // gallery path opens the modal with pics still null.
            if (!isLoadPicFromLocal || (pics != null && pics.Count != 0))
            {
                if (Global.Auth())
                {
                    // The second argument asks for a single-picture pick, either because the item
                    // already has a picture or because only one slot remains.
                    var viewmodel = new ZenmeNiaWindowPictureAddViewModel(Device == ZenmeNiaDeviceType.PC ? ClipScaleOptions.ForWindow : ClipScaleOptions.ForM16x9,
                        item.HasSetPicture || remainCount == 1, remainCount, pics);
                    ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.ZenmeNiaWindowPictureAdd, viewmodel);

                    if (viewmodel.ExitMode == DialogExitMode.Confirm)
                    {
                        if (viewmodel.ClipedPictures != null && viewmodel.ClipedPictures.Count > 0)
                        {
                            // Writes stop at maxPicCount even if more pictures were clipped. Items
                            // past the end of List are appended through AddZenmeniaWindowItem, so
                            // its count check and refreshes apply.
                            for (int i = 0; i < viewmodel.ClipedPictures.Count && index + i < maxPicCount; i++)
                            {
                                if (index + i >= List.Count)
                                {
                                    AddZenmeniaWindowItem(null);
                                }
                                List[index + i].Picture = viewmodel.ClipedPictures.ElementAt(i).PicUrl;
                            }
                        }
                    }
                }
            }
        }
    }
}

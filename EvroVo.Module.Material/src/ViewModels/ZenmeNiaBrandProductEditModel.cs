/*
 * Edit model for brand-product items that adds a tabbed link editor on top of ZenmeNiaEditModel.
 * Init gives each item five product tabs and five bottom URLs when none exist. The tab commands
 * then move the selection, always on the first item of List, and set CurrentTabContent to either
 * one ProductTabLink or the whole item for the bottom-URL view. The four picture commands open a
 * crop dialog and write the first cropped picture's URL into a tab's Iurl1 or Iurl2.
 */
using System.Collections.Generic;
using System.Linq;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using Prism.Commands;
using EvroVo.Domain.Models.Ad;
using System.Collections.ObjectModel;
using EvroVo.Common;
using EvroVo.Domain.Models;

namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaBrandProductEditModel : ZenmeNiaEditModel<ZenmeNiaBrandProductItemModel>
    {
        #region Commands

        /// <summary>
        /// Pic1 commands target Iurl1 and Pic2 commands target Iurl2. Local opens a file picker
        /// first, while Gallery skips it. Each command expects the ProductTabLink as its parameter.
        /// </summary>
        public DelegateCommand<object> AddPic1FromLocalCmd { get; set; }

        public DelegateCommand<object> AddPic1FromGalleryCmd { get; set; }

        public DelegateCommand<object> AddPic2FromLocalCmd { get; set; }

        public DelegateCommand<object> AddPic2FromGalleryCmd { get; set; }

        #endregion

        #region Tab 内容切换

        /// <summary>
        /// 内部Tab切换命令
        /// </summary>
        public DelegateCommand<ProductTabLink> SwitchTabCommand { get; }

        /// <summary>
        /// 底部url切换命令
        /// </summary>
        public DelegateCommand SwitchToBottomUrlCommand { get; }

        /// <summary>
        /// Holds either the selected ProductTabLink or, after SwitchToBottomTab, the whole item
        /// model, so the view must handle both kinds.
        /// </summary>
        private object _currentTabContent;
		
		/// <summary>
        ///  切换Tab 内容
        /// </summary>
        public object CurrentTabContent
        {
            get => _currentTabContent;

            set => SetProperty(ref _currentTabContent, value);
        } 
        #endregion

        public ZenmeNiaBrandProductEditModel(IEnumerable<object> batchItems = null,
                                           int initEditItemCount = 1,
                                           ZenmeNiaDeviceType deviceType = ZenmeNiaDeviceType.PC) :
            base(batchItems, initEditItemCount, deviceType)
        {
            #region Command 实例化

            AddPic1FromLocalCmd =
                 new DelegateCommand<object>(item =>
                 {
                     AddZenmeNiaBrandProductPicture(item, 1);
                 });

            AddPic1FromGalleryCmd =
                new DelegateCommand<object>(item =>
                {
                    AddZenmeNiaBrandProductPicture(item, 1, false);
                });

            AddPic2FromLocalCmd =
                new DelegateCommand<object>(item =>
                {
                    AddZenmeNiaBrandProductPicture(item, 2);
                });

            AddPic2FromGalleryCmd =
                new DelegateCommand<object>(item =>
                {
                    AddZenmeNiaBrandProductPicture(item, 2, false);
                });

            SwitchTabCommand = new DelegateCommand<ProductTabLink>(SwitchTab);
            SwitchToBottomUrlCommand = new DelegateCommand(SwitchToBottomTab);


            #endregion
            // Selects the first tab of the first item once construction is done; with an empty
            // List it does nothing.
            InitSelectFirstTab();
        }

        private void AddZenmeNiaBrandProductPicture(object item, int linkNumber, bool isLoadPicFromLocal = true)
        {
            // The parameter is cast to the tab that receives the picture URL.
            var linkItem = item as ProductTabLink;

            List<string> selectedFiles = null;
            // Local mode asks for one file at the brand-product crop scale and stops if the picker
            // returns null or nothing. Gallery mode goes straight on with selectedFiles still
            // null.
            if (isLoadPicFromLocal)
            {
                selectedFiles = PicAddViewModel.LoadLocalPictures(ClipScaleOptions.BrandProductScale, 1);
            }
            if (isLoadPicFromLocal == false || (selectedFiles != null && selectedFiles.Count > 0))
            {
                // Nothing happens unless Global.Auth() returns true.
                if (Global.Auth())
                {
                    var picModel = new ZenmeNiaBrandProductPictureAddViewModel(ClipScaleOptions.BrandProductScale,
                                                                             1, selectedFiles);

                    ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.ZenmeNiaBrandProductPictureAdd,
                                                                  picModel);

                    // Results are read once ShowModalWindow returns. A URL is written only on a
                    // confirmed exit with at least one cropped picture, and only the first
                    // picture's PicUrl is used.
                    if (picModel.ExitMode == DialogExitMode.Confirm && picModel.ClipedPictures != null &&
                        picModel.ClipedPictures.Count > 0)
                    {
                        // linkNumber 1 fills Iurl1; any other value, which from the commands is 2,
                        // fills Iurl2.
                        if (linkNumber == 1)
                        {
                            linkItem.Iurl1 = picModel.ClipedPictures.ElementAt(0).PicUrl;
                        }
                        else
                        {
                            linkItem.Iurl2 = picModel.ClipedPictures.ElementAt(0).PicUrl;
                        }
                    }
                }
            }
        }

        protected override void Init(int initEditItemCount)
        {
            base.Init(initEditItemCount);

            // Tabs are created only when no item in List has any. If even one item already has
            // tabs, nothing is filled, including the items that lack them.
            if (List.All(b => b.ProductTabLinks == null))
            {
                foreach (var productTabBottomUrl in List)
                {
                    
                    productTabBottomUrl.ProductTabLinks = new ObservableCollection<ProductTabLink>();
                    // Each item gets five tabs indexed 0 to 4, each with two empty strings in both
                    // Link_str1 and Link_str2.
                    for (int i = 0; i < 5; i++)
                    {
                        var productTabLink = new ProductTabLink
                        {
                            TabIndex = i,
                            Link_str1 = new ObservableCollection<string>(),
                            Link_str2 = new ObservableCollection<string>()
                        };
                        for (int j = 0; j < 2; j++)
                        {
                            productTabLink.Link_str1.Add("");
                            productTabLink.Link_str2.Add("");
                        }
                        productTabBottomUrl.ProductTabLinks.Add(productTabLink);
                    }
                    // This is always true after the loop above. The first tab of every item is
                    // selected, so CurrentTabContent ends on the last item's first tab until
                    // InitSelectFirstTab resets it.
                    if (productTabBottomUrl.ProductTabLinks.Any())
                    {
                        productTabBottomUrl.ProductTabLinks[0].IsSelected = true;
                        CurrentTabContent = productTabBottomUrl.ProductTabLinks[0];
                    }
                }
            }

            // The same all-or-nothing check applies to bottom URLs, which get five empty
            // ProductBottomUrl entries per item.
            if (List.All(b => b.BottomUrl == null))
            {
                foreach (var productTabBottomUrl in List)
                {
                    productTabBottomUrl.BottomUrl = new ObservableCollection<ProductBottomUrl>();
                    for (int i = 0; i < 5; i++)
                    {
                        productTabBottomUrl.BottomUrl.Add(new ProductBottomUrl());
                    }
                }
            }
        }

        protected override void OnCaculateCommoned()
        {
            base.OnCaculateCommoned();
            // After the base recalculation, the selection is reset to the first tab of the first
            // item.
            InitSelectFirstTab();
        }

        public void InitSelectFirstTab()
        {
            if (List.Count == 0)
                return;

            var selectedModel = List[0];

            // Clears every tab and bottom-URL selection so that only tab 0 ends up selected.
            // Indexing [0] requires the item to have at least one tab.
            foreach (var productTabLink in selectedModel.ProductTabLinks)
            {
                productTabLink.IsSelected = false;
            }

            foreach (var productBottomUrl in selectedModel.BottomUrl)
            {
                productBottomUrl.IsSelected = false;
            }

            var selectedTab = selectedModel.ProductTabLinks[0];
            selectedTab.IsSelected = true;
            CurrentTabContent = selectedTab;

        }

        #region Tab Switch

        /// <summary>
        /// Acts only on List[0]: it clears all of that item's tab and bottom-URL selections, then
        /// selects the given tab and shows it.
        /// </summary>
        private void SwitchTab(ProductTabLink selectedTab)
        {
            if (this.List.Count == 0)
                return;

            var selectedItem = this.List[0];

            foreach (var tabLink in selectedItem.ProductTabLinks)
            {
                tabLink.IsSelected = false;
            }

            foreach (var productBottomUrl in selectedItem.BottomUrl)
            {
                productBottomUrl.IsSelected = false;
            }

            selectedTab.IsSelected = true;
            CurrentTabContent = selectedTab;
        }

        private void SwitchToBottomTab()
        {
            if (List.Count == 0)
                return;
            
            var selectedModel = List[0];
            foreach (var productTabLink in selectedModel.ProductTabLinks)
            {
                productTabLink.IsSelected = false;
            }

            foreach (var productBottomUrl in selectedModel.BottomUrl)
            {
                // The bottom view marks every bottom URL selected at once and shows the item
                // itself as content, unlike SwitchTab, which shows a single tab.
                productBottomUrl.IsSelected = true;
            }

            CurrentTabContent = selectedModel;
        }
        #endregion

    }
}

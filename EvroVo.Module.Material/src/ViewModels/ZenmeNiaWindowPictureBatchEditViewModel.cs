using EvroVo.Domain;
using EvroVo.Domain.Models;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// Pictures for the products of many window styles at once: the pictures are cropped (from
    /// local files or the gallery) in the window picture dialog, and go to the chosen product of
    /// each style, or one per product when all products are chosen.
    /// </summary>
    public class ZenmeNiaWindowPictureBatchEditViewModel : BindableBase
    {
        private readonly ClipScaleOptions clipScaleOptions;

        public DialogExitMode ExitMode = DialogExitMode.Cancel;

        public ZenmeNiaWindowPictureBatchEditViewModel(ClipScaleOptions clipScaleOptions)
        {
            this.clipScaleOptions = clipScaleOptions;
            // The computer layout has 4 products, the mobile one up to 8.
            EditCategorys = ZenmeNiaBatchEditTargetCategory.Build("商品", '1', clipScaleOptions == ClipScaleOptions.Scale_480_320 ? 4 : 8).ToItems();
            SelectEditCategory = EditCategorys.Last();
            LoadLocalPicturesCmd = new DelegateCommand(() => AddPictures(true));
            ScanGalleryCmd = new DelegateCommand(() => AddPictures(false));
            ConfirmCmd = new DelegateCommand<object>(wnd => Close(wnd, DialogExitMode.Confirm));
            CancelCmd = new DelegateCommand<object>(wnd => Close(wnd, DialogExitMode.Cancel));
        }

        public List<CommonItem> EditCategorys { get; private set; }

        private CommonItem selectEditCategory;
        public CommonItem SelectEditCategory
        {
            get { return selectEditCategory; }
            set { SetProperty(ref selectEditCategory, value); }
        }

        private IEnumerable<AdCorpPictureModel> targertPictures;
        public IEnumerable<AdCorpPictureModel> TargertPictures
        {
            get { return targertPictures; }
            set { SetProperty(ref targertPictures, value); }
        }

        public ICommand LoadLocalPicturesCmd { get; private set; }
        public ICommand ScanGalleryCmd { get; private set; }
        public ICommand ConfirmCmd { get; private set; }
        public ICommand CancelCmd { get; private set; }

        private void AddPictures(bool isLoadPicFromLocal)
        {
            // One picture for a single product, else one per product.
            var maxCount = SelectEditCategory != null && SelectEditCategory.ID != ZenmeNiaBatchEditTargetCategory.AllCategoryCount ? 1 : EditCategorys.Count - 1;
            List<string> files = null;
            if (isLoadPicFromLocal)
            {
                files = PicAddViewModel.LoadLocalPictures(clipScaleOptions, maxCount);
                if (files == null || files.Count == 0)
                    return;
            }
            if (!Global.Auth())
                return;
            var viewModel = new ZenmeNiaWindowPictureAddViewModel(clipScaleOptions, maxCount == 1, maxCount, files);
            ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.ZenmeNiaWindowPictureAdd, viewModel);
            if (viewModel.ExitMode == DialogExitMode.Confirm)
            {
                TargertPictures = viewModel.ClipedPictures;
            }
        }

        private void Close(object wnd, DialogExitMode exitMode)
        {
            ExitMode = exitMode;
            (wnd as Window)?.Close();
        }
    }
}

using EvroVo.Domain.Models;
using System.Collections.Generic;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// Crop dialog for the product pictures of a window style: up to canClipMaxCount pictures, or,
    /// when a single slot is being replaced, each new crop replacing the previous one.
    /// </summary>
    public class ZenmeNiaWindowPictureAddViewModel : PicAddViewModel
    {
        public bool IsClipAlwaysReplace { get; set; }

        public ZenmeNiaWindowPictureAddViewModel(ClipScaleOptions canClipScaleOptions, bool isClipAlwaysReplace, int canClipMaxCount, IEnumerable<string> files = null)
            : base(canClipScaleOptions, files)
        {
            CanClipMaxCount = canClipMaxCount;
            IsClipAlwaysReplace = isClipAlwaysReplace;
            // The window's computer products are 121:75 and its mobile ones 1:1, the ratios of
            // PicClipConfig's PC and Mobile entries.
            ImageClipScale = canClipScaleOptions == ClipScaleOptions.ForWindow || canClipScaleOptions == ClipScaleOptions.Scale_480_320
                ? PictureClipScale.PC : PictureClipScale.Mobile;
        }

        protected override void ConfirmClip()
        {
            if (IsClipAlwaysReplace && CroppedImage != null && ClipedPictures != null)
            {
                ClipedPictures.Clear();
            }
            base.ConfirmClip();
        }
    }
}

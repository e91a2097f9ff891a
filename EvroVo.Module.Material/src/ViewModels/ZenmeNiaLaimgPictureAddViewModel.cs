using EvroVo.Domain.Models;
using System.Collections.Generic;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// Crop dialog for the large picture of an image style (and of its sub-links variant).
    /// </summary>
    public class ZenmeNiaLaimgPictureAddViewModel : PicAddViewModel
    {
        public ZenmeNiaLaimgPictureAddViewModel(ClipScaleOptions canClipScaleOptions, int canClipMaxCount, IEnumerable<string> files = null)
            : base(canClipScaleOptions, files)
        {
            CanClipMaxCount = canClipMaxCount;
            // The sub-links variant's scales have no PicClipConfig preset: its square computer
            // picture takes the 1:1 entry, its mobile one the computer entry.
            if (canClipScaleOptions == ClipScaleOptions.PicEmbededSquare)
            {
                ImageClipScale = PictureClipScale.Mobile;
            }
            else if (canClipScaleOptions == ClipScaleOptions.PicDefault)
            {
                ImageClipScale = PictureClipScale.PC;
            }
        }
    }
}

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
        }
    }
}

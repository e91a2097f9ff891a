using System;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 图片裁剪比例选项; PC and mobile are flags, so PCAndMobileClipScale holds both.
    /// </summary>
    [Flags]
    public enum ClipScaleOptions
    {
        PCClipScale = 1,
        MobileClipScale = 2,
        PCAndMobileClipScale = PCClipScale | MobileClipScale,
        LaimgPCScale = 4,
        LaimgMobileScale = 8,
        ForWindow = 16,
        ForM16x9 = 32,
        Scale_480_320 = 64,
        Scale_780_540_HalfAndHalf = 128,
        BrandProductScale = 256,
        PicEmbededSquare = 512,
        PicDefault = 1024
    }
}

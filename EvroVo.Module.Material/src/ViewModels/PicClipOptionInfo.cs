/*
 * Defines the size and byte limits for each picture clip type and looks them up. A static
 * constructor fills one table keyed by PictureClipScale. GetClipConfig reads that table directly,
 * and GetClipoptionInfoByClipScaleOption first maps a ClipScaleOptions value to one of four table
 * keys. Both lookups throw a plain Exception for anything the table or the mapping does not cover.
 */
using EvroVo.Domain.Models;
using System;
using System.Collections.Generic;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// Limits for one clip type: the target aspect ratio, the smallest accepted crop, and the
    /// largest size and byte count that may be saved.
    /// </summary>
    public class PicClipOptionInfo
    {
        public PictureClipScale ClipScaleType { get; set; }
        public double Scale { get; set; }

        public int MinWidth { get; set; }
        public int MinHeight { get; set; }


        public int CanSaveMaxWidth { get; set; }
        public int CanSaveMaxHeigth { get; set; }
        public int CanSaveMaxSize { get; set; }  //裁剪后的可保存的最大字节数
        public int CanSaveGifMaxSize { get; set; }//裁剪后可保存的gif的最大字节数

        /// <summary>
        /// Lower and upper bounds around Scale; for PC, 121/75 ≈ 1.613 lies between 1.6 and 1.63.
        /// Entries that do not set it leave it null.
        /// </summary>
        public Tuple<double, double> ScaleDeviation { get; set; }
        
    }

    public static class PicClipConfig
    {
        static Dictionary<PictureClipScale, PicClipOptionInfo> cnfMap;
        static PicClipConfig()
        {
            // The PC and OldOutlinkAdPicture entries allow saving up to three times the minimum
            // size, 363 x 225, and the Mobile and UserAvatar entries allow 600 x 600; the two
            // Laimg entries cap saving at their minimum size. Only PC sets a GIF byte limit (600
            // KB); the others leave CanSaveGifMaxSize at 0. The general byte limit is 100 KB, or
            // 300 KB for the Laimg entries.
            cnfMap = new Dictionary<PictureClipScale, PicClipOptionInfo>()
            {
                {PictureClipScale.PC,new PicClipOptionInfo {ClipScaleType=PictureClipScale.PC, Scale=121d/75d,ScaleDeviation=new Tuple<double, double>(1.6,1.63),MinWidth=121,MinHeight=75,CanSaveMaxWidth=121*3,CanSaveMaxHeigth=75*3,
                                                                                    CanSaveMaxSize =1024*100, CanSaveGifMaxSize =1024*600}},     //广告大图,
                {PictureClipScale.OldOutlinkAdPicture,new PicClipOptionInfo {ClipScaleType=PictureClipScale.OldOutlinkAdPicture, Scale=121d/75d,ScaleDeviation=new Tuple<double, double>(1.6,1.63),MinWidth=121,MinHeight=75,CanSaveMaxWidth=121*3,CanSaveMaxHeigth=75*3,
                                                                                    CanSaveMaxSize =1024*100} },   //广告大图,
                {PictureClipScale.Mobile,new PicClipOptionInfo { ClipScaleType=PictureClipScale.Mobile , Scale=1,ScaleDeviation=new Tuple<double, double>(1,1),MinWidth=200,MinHeight=200,CanSaveMaxWidth=200*3,CanSaveMaxHeigth=200*3,
                                                                                    CanSaveMaxSize =1024*100}},     //头像
                {PictureClipScale.UserAvatar,new PicClipOptionInfo { ClipScaleType=PictureClipScale.UserAvatar , Scale=1,ScaleDeviation=new Tuple<double, double>(1,1),MinWidth=200,MinHeight=200,CanSaveMaxWidth=200*3,CanSaveMaxHeigth=200*3,
                                                                                    CanSaveMaxSize =1024*100}},     //头像
                {PictureClipScale.LaimgPC,new PicClipOptionInfo {ClipScaleType=PictureClipScale.LaimgPC, Scale=518d/292d,MinWidth=518,MinHeight=292,CanSaveMaxWidth=518,CanSaveMaxHeigth=292,
                                                                                    CanSaveMaxSize =1024*300}},
                {PictureClipScale.LaimgMobile,new PicClipOptionInfo {ClipScaleType=PictureClipScale.LaimgMobile, Scale=660d/220d,MinWidth=660,MinHeight=220,CanSaveMaxWidth=660,CanSaveMaxHeigth=220,
                                                                                    CanSaveMaxSize =1024*300}},
            };

        }

        public static PicClipOptionInfo GetClipConfig(PictureClipScale clipType)
        {
            if (!cnfMap.ContainsKey(clipType)) { throw new Exception("未知的裁剪类型"); }
            return cnfMap[clipType];
        }

        public static PicClipOptionInfo GetClipoptionInfoByClipScaleOption(ClipScaleOptions clipScaleOptions)
        {
            // The PC bit is tested as a flag and checked first, so any combination containing it
            // returns the PC entry; the other three match only as exact values, so any other
            // combination throws. OldOutlinkAdPicture and UserAvatar are reachable only through
            // GetClipConfig.
            if ((clipScaleOptions & ClipScaleOptions.PCClipScale) == ClipScaleOptions.PCClipScale)
            {
                return GetClipConfig(PictureClipScale.PC);
            }
            if (clipScaleOptions == ClipScaleOptions.MobileClipScale)
            {
                return GetClipConfig(PictureClipScale.Mobile);
            }
            if (clipScaleOptions == ClipScaleOptions.LaimgPCScale)
            {
                return GetClipConfig(PictureClipScale.LaimgPC);
            }
            if (clipScaleOptions == ClipScaleOptions.LaimgMobileScale)
            {
                return GetClipConfig(PictureClipScale.LaimgMobile);
            }
            throw new Exception("未知的裁剪类型");
        }
    }
}

/*
 * Builds cropped picture entries from the current crop into ClipedPictures, then uploads them when
 * the dialog is confirmed. ConfirmClip makes each entry, reusing the source picture's data or ID
 * where it can. Confirm runs the upload on a thread-pool thread and closes the window only when no
 * error was captured. The constructor fixes the clip scale to BrandProduct and sets the crop cap,
 * and the overrides below keep that scale for every picture type.
 */
using EvroVo.Common.Utils;
using EvroVo.Controls;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// Crop dialog fixed to the ZenmeNiaWindow scale; when the maximum count is one, each new crop
    /// replaces the previous one instead of being refused.
    /// </summary>
    public class ZenmeNiaBrandProductPictureAddViewModel : PicAddViewModel
    {
        public override string ClipAreaTemplate
        {
            get { return "ZenmeNiaWindowClipedPictures"; }
        }

        /// <summary>
        /// The constructor sets this to true only when canClipMaxCount is 1.
        /// </summary>
        public bool IsClipAlwaysReplace { get; set; }
        /// <summary>
        /// 执行图片裁剪
        /// </summary>
        protected override void ConfirmClip()
        {
            // Without a current crop there is nothing to add.
            if (CroppedImage == null)
            {
                return;
            }
            // The cap applies only when replace mode is off. For example, with a cap of 3 and
            // three crops already held, the message is shown and nothing is added.
            if (!IsClipAlwaysReplace && ClipedPictures != null && ClipedPictures.Count >= CanClipMaxCount)
            {
                DialogMessageBox.Show(string.Format("一次最多裁剪{0}张计算机图片。", CanClipMaxCount), "提示信息");
                return;
            }

            // PicID -1 and a waiting-for-audit status mark a new entry, while the origin fields
            // come from the source picture.
            var clipResult = new AdCorpPictureModel
            {
                InnerSource = ClipingPictureSource.InnerSource,
                OriginPicUrl = ClipingPictureSource.OriginPicUrl,
                OriginPicMd5 = ClipingPictureSource.OriginPicMd5,
                PicID = -1,
                AuditStatus = PicAuditStatus.ModifyWaitToAudit,
                Md5Key = ClipingPictureSource.Md5Key
            };
            clipResult.CroppedImageSource = CroppedImage;

            /*部分应用场景要求直接保存*/
            //原图尺寸OK，未拉伸，服务器上有，直接保存PicUrl无需保存图片实体
            var isSipleOk = IsOringinSizeOk();
            // The shortcut below needs three things: the source passes IsOringinSizeOk, its Size
            // is within CanSaveMaxSize for this scale, and the crop is exactly MinWidth by
            // MinHeight.
            var clipConfig = PicClipConfig.GetClipConfig(ImageClipScale);
            if (isSipleOk && ClipingPictureSource.Size <= clipConfig.CanSaveMaxSize && CroppedImage.PixelWidth == clipConfig.MinWidth && CroppedImage.PixelHeight == clipConfig.MinHeight)
            {
                if (Uri.IsWellFormedUriString(ClipingPictureSource.PicUrl, UriKind.Absolute))
                {
                    // With an absolute URL the entry takes the source's fields, and the audit
                    // status is set again afterwards so the copy cannot change it.
                    clipResult.CopyFrom(ClipingPictureSource);
                    clipResult.AuditStatus = PicAuditStatus.ModifyWaitToAudit;
                }
                // Replaces the crop with the full source bitmap, from 0,0 to the source's pixel
                // size.
                clipResult.CroppedImageSource = new CroppedBitmap(CroppedImage.Source, new Int32Rect(0, 0, CroppedImage.Source.PixelWidth, CroppedImage.Source.PixelHeight));
            }
            else if (ClipingPictureSource.PicID > 0)
            {
                // Otherwise a source already on the server (PicID above 0) is linked through Fid.
                clipResult.Fid = ClipingPictureSource.PicID;
            }
            // The type is set after any CopyFrom, so a copied type never stays.
            clipResult.Type = PicType.ZenmeNia;
            if (IsClipAlwaysReplace)
            {
                ClipedPictures.Clear();
            }
            ClipedPictures.Add(clipResult);
        }

        /// <summary>
        /// 对话框确认命令回调
        /// </summary>
        /// <param name="wnd"></param>
        protected override async Task Confirm(object wnd)
        {
            //登录认证
            if (!Global.Auth())
            {
                // Returns silently on failed authentication, leaving the dialog open.
                return;
            }
            //异步上传
            var errinfoTuple = await Task.Run(() =>
             {
                 // The error handler fills this in, so null after Do means the upload succeeded.
                 string errormsg = null;
                 //先处理业务错误情况，入库失败
                 AspectF.Define.ErrorHandle(error =>
                 {
                     IsBusy = false;
                     CommonHelper.Logger.LogException(error);
                     // Publishing is sent to the UI dispatcher because this code runs off the UI
                     // thread.
                     Application.Current.Dispatcher.Invoke(() => { Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.Exception, 1, error)); });
                     errormsg = error.Message;
                 }).Do(() =>
                 {
                     IsBusy = true;
                     BusyIndicateMsg = "正在处理图片裁剪...";
                     UploadPictures(ClipedPictures, PicSearchOptionSource.ZenmeNia);
                 });
                 // Clears the busy state on both success and failure.
                 IsBusy = false;
                 return new Tuple<bool, string>(errormsg == null, errormsg);
             });
            //异常情况
            if (!errinfoTuple.Item1)
            {
                // The dialog stays open after an error.
                DialogMessageBox.Show(errinfoTuple.Item2, "提示信息");
                return;
            }
            //正常
            ExitMode = DialogExitMode.Confirm;
            // Only a Window parameter is closed; for anything else, only ExitMode is set.
            if (wnd is Window)
            {
                (wnd as Window).Close();
            }
        }

        public ZenmeNiaBrandProductPictureAddViewModel(ClipScaleOptions canClipScaleOptions, int canClipMaxCount, IEnumerable<String> files = null)
            : base(canClipScaleOptions, files)
        {
            ImageClipScale = PictureClipScale.BrandProduct;
            CanClipMaxCount = canClipMaxCount;
            IsClipAlwaysReplace = canClipMaxCount == 1;
        }

        /// <summary>
        /// 根据PicType计算图片剪裁比例类型
        /// </summary>
        /// <param name="pictype"></param>
        /// <returns></returns>
        public override PictureClipScale PicTypeToPictureClipScaleType(PicType pictype)
        {
            // Always BrandProduct, matching the constructor.
            return PictureClipScale.BrandProduct;
        }

        /// <summary>
        /// Left empty, so no scale check is run on the source picture.
        /// </summary>
        protected override void CheckImageClipScaleEnable(AdPictureInfoModel clipingPictureSource)
        {
        }
    }
}

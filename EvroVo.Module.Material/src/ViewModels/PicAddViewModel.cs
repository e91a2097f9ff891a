/*
 * Runs the add-picture dialog. It collects source images from local files, passed in or picked,
 * and from pages of the gallery. Picking a source can switch the clip scale. ConfirmClip turns the
 * crop control's CroppedImage into an AdCorpPictureModel in ClipedPictures. Confirm sends every
 * entry without a picture id through UploadPictures on a background task. That method encodes each
 * crop as JPEG, uploads it, adds the whole set to the gallery, matches the returned ids by md5 key
 * and stores each picture locally. ExitMode tells the opener whether that finished.
 */
using EvroVo.Common.Utils;
using EvroVo.Controls;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Models;
using EvroVo.Domain.Services;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// 添加图片弹窗的基类：本地图片与图库图片作为裁剪源，按裁剪比例裁剪出的图片(ClipedPictures)
    /// 确定时上传到图片服务器并加入图库。
    /// </summary>
    public class PicAddViewModel : BindableBase
    {
        /// <summary>
        /// The file dialog shows only jpg, jpeg, png and gif files.
        /// </summary>
        private const string PictureFilter = "图片文件(*.jpg;*.jpeg;*.png;*.gif)|*.jpg;*.jpeg;*.png;*.gif";

        /// <summary>
        /// Bit flags for the scales this dialog may use. The constructor reads them to pick the
        /// first scale, and CheckImageClipScaleEnable reads them to allow the fallback to Mobile.
        /// </summary>
        private readonly ClipScaleOptions canClipScaleOptions;
        private bool isBusy;
        private string busyIndicateMsg;
        private int selectedTabIndex;
        private AdPictureInfoModel clipingPictureSource;
        private CroppedBitmap croppedImage;
        private PictureClipScale imageClipScale;
        /// <summary>
        /// The last page loaded with success. LoadGalleryCmd reloads it when its parameter is null.
        /// </summary>
        private int galleryPageNumber = 1;
        private long galleryCount;

        public PicAddViewModel(ClipScaleOptions canClipScaleOptions, IEnumerable<string> files = null)
        {
            this.canClipScaleOptions = canClipScaleOptions;
            // Options PicClipConfig has no preset for (the advanced styles' scales) leave the scale
            // to the subclass.
            if ((canClipScaleOptions & ClipScaleOptions.PCAndMobileClipScale) != 0 || canClipScaleOptions == ClipScaleOptions.LaimgPCScale || canClipScaleOptions == ClipScaleOptions.LaimgMobileScale)
            {
                ImageClipScale = PicClipConfig.GetClipoptionInfoByClipScaleOption(canClipScaleOptions).ClipScaleType;
            }
            // Files passed to the constructor are read at once. Each file is opened as a bitmap
            // frame to get its pixel size.
            AddLocalPictures(files);
            // CanClipMaxCount is read each time the command runs, so a subclass that changes it
            // after construction still limits the file picker.
            LoadLocalPicturesCmd = new DelegateCommand(() => AddLocalPictures(LoadLocalPictures(canClipScaleOptions, CanClipMaxCount, true)));
            // A non-null parameter is converted with Convert.ToInt32, so a page number given as a
            // string or as a number both work.
            LoadGalleryCmd = new DelegateCommand<object>(async page => await LoadGallery(page == null ? galleryPageNumber : Convert.ToInt32(page)));
            SelectSourceCmd = new DelegateCommand<AdPictureInfoModel>(source =>
            {
                ClipingPictureSource = source;
                if (source != null)
                {
                    // The scale check runs only for a real source. Clearing the selection leaves
                    // the scale as it was.
                    CheckImageClipScaleEnable(source);
                }
            });
            ConfirmClipCmd = new DelegateCommand(ConfirmClip);
            RemoveClipedCmd = new DelegateCommand<AdCorpPictureModel>(p => ClipedPictures.Remove(p));
            ConfirmCmd = new DelegateCommand<object>(async wnd => await Confirm(wnd));
            CancelCmd = new DelegateCommand<object>(wnd =>
            {
                // ExitMode is set to Cancel again, so closing through this command never reports
                // Confirm.
                ExitMode = DialogExitMode.Cancel;
                (wnd as Window)?.Close();
            });
        }

        /// <summary>
        /// 裁剪结果区的模板名
        /// </summary>
        public virtual string ClipAreaTemplate => "IdeaClipedPictures";

        public DialogExitMode ExitMode { get; set; } = DialogExitMode.Cancel;

        public bool IsBusy { get => isBusy; set => SetProperty(ref isBusy, value); }

        public string BusyIndicateMsg { get => busyIndicateMsg; set => SetProperty(ref busyIndicateMsg, value); }

        /// <summary>
        /// 0 本地图片，1 推荐图片，2 图库
        /// </summary>
        public int SelectedTabIndex { get => selectedTabIndex; set => SetProperty(ref selectedTabIndex, value); }

        /// <summary>
        /// The same limit caps how many files can be picked at once and how many crops
        /// ClipedPictures can hold.
        /// </summary>
        public int CanClipMaxCount { get; set; } = 10;

        public ObservableCollection<AdPictureInfoModel> LocalPictures { get; } = new ObservableCollection<AdPictureInfoModel>();

        public ObservableCollection<AdPictureInfoModel> GalleryPictures { get; } = new ObservableCollection<AdPictureInfoModel>();

        public long GalleryCount { get => galleryCount; set => SetProperty(ref galleryCount, value); }

        public ObservableCollection<AdCorpPictureModel> ClipedPictures { get; } = new ObservableCollection<AdCorpPictureModel>();

        /// <summary>
        /// 正在裁剪的源图
        /// </summary>
        public AdPictureInfoModel ClipingPictureSource { get => clipingPictureSource; set => SetProperty(ref clipingPictureSource, value); }

        /// <summary>
        /// 裁剪控件给出的裁剪结果
        /// </summary>
        public CroppedBitmap CroppedImage { get => croppedImage; set => SetProperty(ref croppedImage, value); }

        public PictureClipScale ImageClipScale
        {
            get => imageClipScale;
            set
            {
                SetProperty(ref imageClipScale, value);
                // ImageClipConfig is computed from the scale, so its change is raised too;
                // otherwise the crop control would keep the old limits.
                RaisePropertyChanged(nameof(ImageClipConfig));
            }
        }

        /// <summary>
        /// 当前裁剪比例的裁剪限制(比例、最小宽高)，裁剪控件按它裁剪
        /// </summary>
        public PicClipOptionInfo ImageClipConfig => PicClipConfig.GetClipConfig(ImageClipScale);

        public DelegateCommand LoadLocalPicturesCmd { get; }

        public DelegateCommand<object> LoadGalleryCmd { get; }

        public DelegateCommand<AdPictureInfoModel> SelectSourceCmd { get; }

        public DelegateCommand ConfirmClipCmd { get; }

        public DelegateCommand<AdCorpPictureModel> RemoveClipedCmd { get; }

        public DelegateCommand<object> ConfirmCmd { get; }

        public DelegateCommand<object> CancelCmd { get; }

        /// <summary>
        /// 选择本地图片文件，至多 maxCount 个(多选时)；取消时为空表。
        /// </summary>
        public static List<string> LoadLocalPictures(ClipScaleOptions clipScaleOptions, int maxCount, bool isMultiselect = false)
        {
            // Multi-select is turned on only when it is asked for and more than one file is
            // allowed.
            var dialog = new OpenFileDialog { Filter = PictureFilter, Multiselect = isMultiselect && maxCount > 1, CheckFileExists = true };
            if (dialog.ShowDialog() != true)
            {
                return new List<string>();
            }
            var files = dialog.FileNames.ToList();
            // Extra files are cut after a warning. Example: with 12 files chosen and a limit of
            // 10, the first 10 are returned.
            if (files.Count > maxCount)
            {
                DialogMessageBox.Show(string.Format("一次最多选择{0}张图片", maxCount), "提示信息");
                files = files.Take(maxCount).ToList();
            }
            return files;
        }

        /// <summary>
        /// 图片类型对应的裁剪比例
        /// </summary>
        public virtual PictureClipScale PicTypeToPictureClipScaleType(PicType pictype)
        {
            // Every type other than Mobile maps to the PC scale.
            return pictype == PicType.Mobile ? PictureClipScale.Mobile : PictureClipScale.PC;
        }

        /// <summary>
        /// 源图太小时不能按当前比例裁剪：计算机比例不够时改用移动比例(若允许)。
        /// </summary>
        protected virtual void CheckImageClipScaleEnable(AdPictureInfoModel clipingPictureSource)
        {
            var config = PicClipConfig.GetClipConfig(ImageClipScale);
            // The only switch is from PC to Mobile, and only when the source is below the PC
            // minimum and Mobile is allowed. Nothing switches back to PC.
            if ((clipingPictureSource.Width < config.MinWidth || clipingPictureSource.Height < config.MinHeight)
                && ImageClipScale == PictureClipScale.PC && (canClipScaleOptions & ClipScaleOptions.MobileClipScale) == ClipScaleOptions.MobileClipScale)
            {
                ImageClipScale = PictureClipScale.Mobile;
            }
        }

        /// <summary>
        /// 源图尺寸在可直接保存的范围内且比例符合
        /// </summary>
        public bool IsOringinSizeOk()
        {
            if (ClipingPictureSource == null)
            {
                return false;
            }
            var config = PicClipConfig.GetClipConfig(ImageClipScale);
            // The ratio must match to within 0.02. Example with a Scale of 1.6: 960×600 gives 1.6
            // and passes, while 1000×600 gives about 1.667 and fails.
            return ClipingPictureSource.Width >= config.MinWidth && ClipingPictureSource.Height >= config.MinHeight
                && ClipingPictureSource.Width <= config.CanSaveMaxWidth && ClipingPictureSource.Height <= config.CanSaveMaxHeigth
                && Math.Abs((double)ClipingPictureSource.Width / ClipingPictureSource.Height - config.Scale) < 0.02;
        }

        /// <summary>
        /// 把当前裁剪结果加入 ClipedPictures
        /// </summary>
        protected virtual void ConfirmClip()
        {
            if (CroppedImage == null || ClipingPictureSource == null)
            {
                return;
            }
            if (ClipedPictures.Count >= CanClipMaxCount)
            {
                DialogMessageBox.Show(string.Format("一次最多裁剪{0}张图片。", CanClipMaxCount), "提示信息");
                return;
            }
            // PicID -1 marks the crop as not yet uploaded, so UploadPictures picks it up. Fid
            // points back to the gallery picture it was cut from, when that picture has an id.
            ClipedPictures.Add(new AdCorpPictureModel
            {
                InnerSource = ClipingPictureSource.InnerSource,
                OriginPicUrl = ClipingPictureSource.OriginPicUrl,
                OriginPicMd5 = ClipingPictureSource.OriginPicMd5,
                Fid = ClipingPictureSource.PicID > 0 ? ClipingPictureSource.PicID : (long?)null,
                PicID = -1,
                Status = PicState.NewCreate,
                AuditStatus = PicAuditStatus.ModifyWaitToAudit,
                Type = ImageClipScale == PictureClipScale.Mobile ? PicType.Mobile : PicType.PC,
                Tags = ClipingPictureSource.Tags,
                CroppedImageSource = CroppedImage,
                Width = CroppedImage.PixelWidth,
                Height = CroppedImage.PixelHeight
            });
        }

        /// <summary>
        /// 上传全部裁剪结果后关闭
        /// </summary>
        protected virtual async Task Confirm(object wnd)
        {
            if (ClipedPictures.Count == 0)
            {
                DialogMessageBox.Show("请先裁剪图片", "提示信息");
                return;
            }
            // When Global.Auth() returns false, the method returns with no message and the window
            // stays open.
            if (!Global.Auth())
            {
                return;
            }
            string error = null;
            IsBusy = true;
            BusyIndicateMsg = "正在上传图片...";
            try
            {
                // The upload runs off the UI thread so the busy indicator can show. The bitmap
                // encoding inside it goes back to the dispatcher.
                await Task.Run(() => UploadPictures(ClipedPictures, PicSearchOptionSource.Idea));
            }
            catch (Exception ex)
            {
                CommonHelper.Logger.LogException(ex);
                // Only the message is kept. It is shown after IsBusy is cleared, and the window
                // stays open so the user can try again.
                error = ex.Message;
            }
            finally
            {
                IsBusy = false;
            }
            if (error != null)
            {
                DialogMessageBox.Show(error, "提示信息");
                return;
            }
            ExitMode = DialogExitMode.Confirm;
            (wnd as Window)?.Close();
        }

        /// <summary>
        /// 上传尚无图片ID的图片(裁剪结果编码为 JPEG)，再加入图库取得图片ID，并存入本地图片表。
        /// 失败时抛出异常，带服务端的错误信息。
        /// </summary>
        public void UploadPictures(IEnumerable<AdCorpPictureModel> pictures, PicSearchOptionSource source)
        {
            var service = ServiceFactory.GetService<IDianjingService>();
            // Pictures that already have a picture id are skipped entirely. They are neither
            // uploaded nor added to the gallery again.
            var toUpload = pictures.Where(b => b.PicID <= 0).ToList();
            if (toUpload.Count == 0)
            {
                return;
            }
            foreach (var picture in toUpload)
            {
                // An entry with no cropped bitmap is not uploaded, but it is still sent to the
                // gallery with the fields it already has.
                if (picture.CroppedImageSource != null)
                {
                    byte[] bytes = null;
                    // The CroppedBitmap belongs to the UI thread, so it must be encoded through
                    // the dispatcher. The bytes are then uploaded from the background thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var encoder = new JpegBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(picture.CroppedImageSource));
                        using (var stream = new MemoryStream())
                        {
                            encoder.Save(stream);
                            bytes = stream.ToArray();
                        }
                    });
                    // Waits on the upload. Check throws on a null or failed result, which stops
                    // the remaining pictures and skips the gallery call.
                    var uploaded = Check(service.UploadPicToPicasso(bytes, false).Result as ResultData).Data as IDictionary;
                    // The server's url, md5 key and size replace the crop's own values. The md5
                    // key is what later links the picture to its gallery id.
                    picture.PicUrl = Convert.ToString(uploaded["url"]);
                    picture.Md5Key = Convert.ToString(uploaded["md5_key"]);
                    picture.Width = Convert.ToInt64(uploaded["width"]);
                    picture.Height = Convert.ToInt64(uploaded["height"]);
                }
            }
            // All pictures to upload go to the gallery in one call, tagged with the given source.
            var added = Check(service.AddToPichouse(Global.CurrentUser.UserId, source, toUpload).Result as ResultData).Data as IEnumerable;
            // Gallery ids are keyed by md5 key. Two results with the same key make ToDictionary
            // throw.
            var picIds = added.Cast<IDictionary>().ToDictionary(b => Convert.ToString(b["md5_key"]), b => Convert.ToInt64(b["picid"]));
            using (var repository = DBContext.GetRepository<IPictureRepository>())
            {
                foreach (var picture in toUpload)
                {
                    // A picture whose md5 key is not in the gallery reply raises
                    // KeyNotFoundException before it is saved. Pictures stored earlier in the loop
                    // stay stored.
                    picture.PicID = picIds[picture.Md5Key];
                    repository.InsertOrUpdate(picture.ToPictrueEntity());
                }
            }
        }

        protected static ResultData Check(ResultData result)
        {
            // A null result is reported with a fixed upload-failed text. Any non-zero Errno uses
            // the service's own error message.
            if (result == null || result.Errno != 0)
            {
                throw new InvalidOperationException(result == null ? "上传失败" : result.GetErrorMsg());
            }
            return result;
        }

        private void AddLocalPictures(IEnumerable<string> files)
        {
            // A null list adds nothing, which is the constructor's default.
            if (files == null)
            {
                return;
            }
            foreach (var file in files)
            {
                var frame = BitmapFrame.Create(new Uri(file), BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
                LocalPictures.Add(new AdPictureInfoModel
                {
                    PicUrl = new Uri(file).AbsoluteUri,
                    Width = frame.PixelWidth,
                    Height = frame.PixelHeight,
                    Size = new FileInfo(file).Length,
                    IsLoadComplete = true
                });
            }
        }

        /// <summary>
        /// 图库的一页(每页20张，新图在前)
        /// </summary>
        private async Task LoadGallery(int pageNumber)
        {
            // IsBusy is cleared in the finally block, so a thrown service call does not leave the
            // indicator on. The exception still escapes the command.
            IsBusy = true;
            BusyIndicateMsg = "正在加载图库...";
            try
            {
                var result = await ServiceFactory.GetService<IDianjingService>().GetPichouseList(Global.CurrentUser.UserId, PicSearchOptionOrder.FromNewToOld, PicSearchOptionSource.All, pageNumber, 20) as ResultData;
                // The list is cleared before the result is checked. A failed load leaves the
                // gallery empty and keeps the old page number.
                GalleryPictures.Clear();
                if (result != null && result.Errno == 0 && result.Data is IDictionary page)
                {
                    galleryPageNumber = pageNumber;
                    GalleryCount = Convert.ToInt64(page["count"]);
                    // Each entry in the reply is read as a dictionary with picid, pic_url,
                    // md5_key, width, height and tags.
                    foreach (IDictionary item in (IEnumerable)page["list"])
                    {
                        GalleryPictures.Add(new AdPictureInfoModel
                        {
                            PicID = Convert.ToInt64(item["picid"]),
                            PicUrl = Convert.ToString(item["pic_url"]),
                            Md5Key = Convert.ToString(item["md5_key"]),
                            Width = Convert.ToInt64(item["width"]),
                            Height = Convert.ToInt64(item["height"]),
                            Tags = (item["tags"] as IEnumerable)?.Cast<object>().Select(Convert.ToString).ToList(),
                            InnerSource = (int)PicSearchOptionSource.Gallery,
                            IsLoadComplete = true
                        });
                    }
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}

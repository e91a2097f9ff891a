/*
 * Lets the user attach one local MP4 video and one cover picture to the first item of a video edit
 * model, checking each file locally and then uploading it through IDianjingService. Both commands
 * built in the constructor call async void handlers that stop early unless Global.Auth() passes
 * and that turn failures into message boxes. A video must be at most 20 MB, last 6–60 s and have a
 * width/height ratio between 1.69 and 1.81. A picture must be at most 2 MiB and fit the same ratio
 * band. Uploads run inside a CommonProgressBar, and the returned URL, taken from the result's
 * dictionary, is stored on List[0].
 */
using NewLife.Log;
using EvroVo.Controls;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Ad.ZenmeNia;
using EvroVo.Domain.Services;
using Prism.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using WPFMediaKit.DirectShow.Controls;

namespace EvroVo.Module.Material.ViewModels
{
    public class ZenmeNiaVideoEditModel : ZenmeNiaEditModel<ZenmeniaVideoItemModel>
    {
        /// <summary>
        /// These limits are shared by the checks below. The ratio band 1.69–1.81 contains 16:9
        /// (1920/1080 ≈ 1.778), while 4:3 (≈ 1.333) falls outside it. Sizes are measured in
        /// 1024-based megabytes.
        /// </summary>
        private const double MinVideoDurationInSeconds = 6;
        private const double MaxVideoDurationInSeconds = 60;
        private const double MinAspectRatio = 1.69;
        private const double MaxAspectRatio = 1.81;
        private const double MaxFileSizeInMegaBytes = 20;

        public ICommand AddPicFromLocalCmd { get; set; }
        public ICommand AddVideoFromLocalCmd { get; set; }

        /// <summary>
        /// Read from innerZenmeniaModel on each get, so it raises no change notice of its own.
        /// </summary>
        public ZenmeNiaDeviceType Device
        {
            get { return innerZenmeniaModel.Device; }
        }

        /// <summary>
        /// Defaults to a single edit item for the computer device, and the handlers below only ever
        /// write to List[0].
        /// </summary>
        public ZenmeNiaVideoEditModel(IEnumerable<object> batchItems = null, int initEditItemCount = 1, ZenmeNiaDeviceType deviceType = ZenmeNiaDeviceType.PC)
            : base(batchItems, initEditItemCount, deviceType)
        {
            AddPicFromLocalCmd = new DelegateCommand(() =>
            {
                AddPicture();
            });
            AddVideoFromLocalCmd = new DelegateCommand(() =>
            {
                AddVideo();
            });
        }

        /// <summary>
        /// Checks the size first, without opening the file. It then opens the file in a WPF
        /// MediaPlayer and waits on a TaskCompletionSource, which MediaOpened completes with 1 and
        /// MediaFailed with 0. Duration and natural size are read only after a successful open, and
        /// finally closes the player on every path, including a throw. Bounds are inclusive: a clip
        /// of exactly 6 s or 60 s passes.
        /// </summary>
        async Task<bool> Validate(string source)
        {
            if (!ValidateFileSize(source))
            {
                return false;
            }
            var player = new MediaPlayer();

            try
            {
                player.Open(new Uri(source));
                //等待视频打开后，获取源信息
                var t = new TaskCompletionSource<int>();
                player.MediaOpened += (s, e) =>
                {
                    t.SetResult(1);
                };
                player.MediaFailed += (s, e) =>
                {
                    t.TrySetResult(0);
                };
                // Completes with 0 if the file fails to open, which is treated as invalid.
                if (await t.Task == 0)
                {
                    return false;
                }
                // Example: a 5.5 s clip returns false here, while a 30 s clip goes on to the ratio
                // check.
                if (player.NaturalDuration.TimeSpan.TotalSeconds < MinVideoDurationInSeconds || player.NaturalDuration.TimeSpan.TotalSeconds > MaxVideoDurationInSeconds)
                {
                    return false;
                }
                // Width divided by height; a zero height gives infinity or NaN,
                // and both fall outside the accepted band.
                var aspectRatio = (double)player.NaturalVideoWidth / (double)player.NaturalVideoHeight;
                if (aspectRatio < MinAspectRatio || aspectRatio > MaxAspectRatio)
                {
                    return false;
                }
                return true;
            }
            finally
            {
                player.Close();
            }
        }

        /// <summary>
        /// Applies the same rules as Validate, but through the WPFMediaKit MediaUriElement and with
        /// cancellation. The linked token cancels the TaskCompletionSource, so awaiting it throws
        /// OperationCanceledException instead of returning. Duration arrives in ticks and goes
        /// through ValidateDuration; width and height go through ValidateAspectRatio.
        /// </summary>
        private async Task<bool> ValidateV2(string source, CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            if (!ValidateFileSize(source))
            {
                return false;
            }
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                var player = new MediaUriElement();
                try
                {
                    var tcs = new TaskCompletionSource<bool>();

                    cts.Token.Register(() => tcs.TrySetCanceled());

                    // Completes the task only while cancellation has not been requested, so a
                    // cancelled wait is never turned into a success.
                    player.MediaOpened += (s, e) =>
                    {
                        if (!cts.IsCancellationRequested)
                        {
                            tcs.SetResult(true);
                        }
                    };

                    // Setting Source starts the open, which is why the handler is attached before
                    // this line.
                    player.Source = new Uri(source);
                    await tcs.Task;
                    // Covers the case where the token fired after MediaOpened had already
                    // completed the task, because TrySetCanceled then has no effect.
                    if (cts.IsCancellationRequested) throw new OperationCanceledException(cts.Token);
                    return ValidateDuration(player.MediaDuration) && ValidateAspectRatio(player.NaturalVideoWidth, player.NaturalVideoHeight);
                }
                finally
                {
                    player.Close();
                }
            }
        }

        /// <summary>
        /// Example: a 20,971,520-byte file is exactly 20.0 MB and passes, while 21,000,000 bytes is
        /// about 20.03 MB and fails. FileInfo.Length throws FileNotFoundException for a path that
        /// no longer exists, and the caller's catch then shows that message.
        /// </summary>
        private bool ValidateFileSize(string filePath)
        {
            var fileInfo = new FileInfo(filePath);
            return ConvertBytesToMegaBytes(fileInfo.Length) <= MaxFileSizeInMegaBytes;
        }

        private static double ConvertBytesToMegaBytes(long bytes)
        {
            // Divides by 1024 twice in float arithmetic, and the float is widened to double on
            // return.
            return bytes / 1024f / 1024f;
        }

        private bool ValidateDuration(long durationInTicks)
        {
            // The input uses TimeSpan ticks of 100 ns each, so 60 s is 600,000,000 ticks.
            var seconds = TimeSpan.FromTicks(durationInTicks).TotalSeconds;
            return seconds >= MinVideoDurationInSeconds && seconds <= MaxVideoDurationInSeconds;
        }

        private bool ValidateAspectRatio(int videoWidth, int videoHeight)
        {
            // A zero height gives infinity or NaN, and either one fails the range test, so the
            // method returns false.
            var aspectRatio = (double)videoWidth / videoHeight;
            return aspectRatio >= MinAspectRatio && aspectRatio <= MaxAspectRatio;
        }

        /// <summary>
        /// Takes one selected file through Validate, the upload and the update of List[0].VideoUrl.
        /// Each failure is thrown as an Exception, and the catch block shows its message, so the
        /// dialog text comes from the throw site.
        /// </summary>
        private async void AddVideo()
        {
            if (!Global.Auth())
            {
                return;
            }

            try
            {
                var openFileDialog = new Microsoft.Win32.OpenFileDialog();
                // The dialog allows several files, but the next check rejects anything other than
                // exactly one.
                openFileDialog.Multiselect = true;
                openFileDialog.Filter = "All Video Files (*.mp4;)|*.mp4;";
                if (openFileDialog.ShowDialog() == true)
                {
                    if (openFileDialog.FileNames.Count() == 0 || openFileDialog.FileNames.Count() > 1)
                    {
                        throw new Exception("请选择一个视频文件。");
                    }

                    var file = openFileDialog.FileNames.Single();
                    //视频校验
                    if (!await Validate(file))
                    {
                        throw new Exception("请选择一个大小20M以内,宽高比16:9,时长6-60s的视频文件。");
                    }

                    ResultData result = null;
                    // The upload work is handed to BeginProcess before ShowDialog. The finally
                    // sets Value to 100 whether the upload succeeded or threw, and result is read
                    // only after ShowDialog returns.
                    var progressBar = new CommonProgressBar(100, false, "正在上传视频...", 50);
                    progressBar.BeginProcess(() =>
                    {
                        try
                        {
                            // Sends the whole file to the service as a single byte array.
                            var bytes = File.ReadAllBytes(file);
                            result = ServiceFactory.GetService<IDianjingService>().UploadVideo(bytes).Result as ResultData;
                        }
                        finally
                        {
                            progressBar.Value = 100;
                        }
                    }, true);

                    progressBar.ShowDialog();
                    // A non-zero Errno becomes an exception that carries the code.
                    if (result.Errno != 0)
                    {
                        throw new Exception(string.Format("上传视频失败：{0}", result.Errno));
                    }
                    // Data is read as a dictionary whose "video" entry is stored as the first
                    // item's URL.
                    var data = result.Data as IDictionary;
                    List[0].VideoUrl = data["video"].ToString();
                }
            }
            catch (Exception exc)
            {
                DialogMessageBox.Show(exc.Message, "提示信息", MessageBoxButton.OK, 300);
            }
        }

        /// <summary>
        /// Awaits nothing. Selection problems are reported by message boxes followed by an early
        /// return, and upload failures go through the catch. Files above 2,097,152 bytes (2 MiB)
        /// are skipped without a message. Each remaining file must decode as a BitmapImage and pass
        /// the ratio band, and the first failure stops the whole selection. Example: picking a 1.5
        /// MB 1920×1080 PNG and a 3 MB JPG keeps only the PNG, so one file is uploaded.
        /// </summary>
        public async void AddPicture()
        {
            if (!Global.Auth())
            {
                return;
            }
            try
            {
                var files = new List<string>();
                var openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Multiselect = true;
                openFileDialog.Filter = "All Picture Files (*.jpeg;*.png;*.jpg;)|*.jpeg;*.png;*.jpg;";
                if (openFileDialog.ShowDialog() == true)
                {
                    foreach (var fp in openFileDialog.FileNames)
                    {
                        FileInfo fileinfo = new FileInfo(fp);
                        if (fileinfo.Length <= 2097152)
                        {
                            System.Windows.Media.Imaging.BitmapImage bmp = new System.Windows.Media.Imaging.BitmapImage();
                            try
                            {
                                bmp.BeginInit();
                                bmp.UriSource = new Uri(fp);
                                bmp.EndInit();
                            }
                            catch (Exception ex)
                            {
                                // A decode failure is published as a PVModel exception event
                                // before the user is told.
                                Global.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.Exception, 1, ex));
                                DialogMessageBox.Show(fp + "图片解析异常，" + ex.Message + "请重新选择。", "提示信息", MessageBoxButton.OK, 300);
                                return;
                            }
                            var aspectratio = (double)bmp.PixelWidth / (double)bmp.PixelHeight;

                            if (aspectratio < MinAspectRatio || aspectratio > MaxAspectRatio)
                            {
                                DialogMessageBox.Show("请上传宽高比为16:9的图片", "提示信息", MessageBoxButton.OK, 300);
                                return;
                            }
                            files.Add(fp);
                        }
                    }
                    // Counts are checked only after every kept file has been decoded. An empty
                    // list here means every pick was over the size limit, and two valid images
                    // still end with the one-picture message.
                    if (files.Count == 0)
                    {
                        DialogMessageBox.Show("请选择格式为JPG、JPEG、PNG，2M以内的图片", "提示信息", MessageBoxButton.OK, 300);
                        return;
                    }
                    if (files.Count() > 1)
                    {
                        DialogMessageBox.Show($"只能选择一张图片。", "提示信息", MessageBoxButton.OK, 300);
                        return;
                    }
                    ResultData result = null;
                    var progressBar = new CommonProgressBar(100, false, "正在上传封面图片...", 50);
                    progressBar.BeginProcess(() =>
                    {
                        try
                        {
                            var bytes = File.ReadAllBytes(files.Single());
                            // Uploads with false as the second argument. On success, the "url"
                            // entry of the result becomes CoverIurl on the first item.
                            result = ServiceFactory.GetService<IDianjingService>().UploadPicToPicasso(bytes, false).Result as ResultData;
                        }
                        finally
                        {
                            progressBar.Value = 100;
                        }
                    }, true);

                    progressBar.ShowDialog();
                    if (result.Errno == 0)
                    {
                        var data = result.Data as IDictionary;
                        List[0].CoverIurl = data["url"].ToString();
                    }
                    else
                    {
                        // Thrown inside the try, so the catch below shows it with the service's
                        // error text.
                        throw new Exception("上传图片至图床失败：" + result.GetErrorMsg());
                    }
                }
            }
            catch (Exception exc)
            {
                DialogMessageBox.Show(exc.Message, "提示信息", MessageBoxButton.OK, 300);
            }
        }
    }
}

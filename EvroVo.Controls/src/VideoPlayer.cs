/*
 * Plays a video given by URL inside a templated control. Setting VideoPath downloads the file into
 * a "cache" folder under the application base directory, then loads it paused into the template's
 * MediaElement. Each new path cancels the previous download through a shared
 * CancellationTokenSource, and a superseded result is discarded. Once media opens, a 30 ms
 * DispatcherTimer copies the position into the slider and the time text. Dragging the thumb
 * suspends that copying and seeks instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using EvroVo.Common.Utils;

namespace EvroVo.Controls
{
    public class VideoPlayer : Control
    {
        /// <summary>
        /// 视频播放计时器
        /// </summary>
        private DispatcherTimer timerVideoTime;
        /// <summary>
        /// 进度条拖拽中
        /// </summary>
        private bool userIsDraggingSlider;
        /// <summary>
        /// 进度条拖动前状态
        /// </summary>
        private MediaState stateBeforeDrage;
        /// <summary>
        /// Template parts are filled in OnApplyTemplate and are null before it runs, which is why
        /// the property callbacks check mediaPlayer and maskImg first.
        /// </summary>
        private MediaElement mediaPlayer;
        private Image maskImg;
        private Slider timelineSlider;
        private ToggleButton playButton;
        private Run currentTb;
        private Run totalTb;
        private Border loadIndicater;
        /// <summary>
        /// Belongs to the latest download request. SetMediaPlayerSource cancels it before starting
        /// another, so the older request's pending await sees cancellation and stops.
        /// </summary>
        private System.Threading.CancellationTokenSource downloadCancellation;

        #region 属性
        static VideoPlayer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VideoPlayer), new FrameworkPropertyMetadata(typeof(VideoPlayer)));
        }

        public static readonly DependencyProperty MaskImgSourceProperty = DependencyProperty.Register(
            "MaskImgSource", typeof(string), typeof(VideoPlayer), new PropertyMetadata(null, MaskImgSourceCallback));

        public string MaskImgSource
        {
            get { return (string)GetValue(MaskImgSourceProperty); }
            set { SetValue(MaskImgSourceProperty, value); }
        }
        public static readonly DependencyProperty VideoPathProperty = DependencyProperty.Register(
            "VideoPath", typeof(string), typeof(VideoPlayer), new PropertyMetadata(string.Empty, VideoPathChangedCallback));
        public string VideoPath
        {
            get { return (string)GetValue(VideoPathProperty); }
            set { SetValue(VideoPathProperty, value); }
        }


        private static void VideoPathChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var val = e.NewValue as string;
            var control = d as VideoPlayer;

            control.SetMediaPlayerSource(val);
        }
        private static void MaskImgSourceCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var val = e.NewValue as string;
            // Before the template exists, the value is only stored, and OnApplyTemplate loads it
            // later. It must be an absolute URI string, because new Uri(string) rejects relative
            // paths.
            if (string.IsNullOrEmpty(val)) return;
            var control = d as VideoPlayer;
            if (control.maskImg != null)
                control.maskImg.Source = new BitmapImage(new Uri(val));
        }

        private async void SetMediaPlayerSource(string val)
        {
            // Returning while mediaPlayer is null loses nothing, because OnApplyTemplate calls
            // this again with the current VideoPath.
            if (mediaPlayer == null || string.IsNullOrEmpty(val)) return;
            if (downloadCancellation != null)
                downloadCancellation.Cancel();
            downloadCancellation = new System.Threading.CancellationTokenSource();
            var cancelToken = downloadCancellation.Token;
            var filePath = await DownloadZenmeniaVideo(val, cancelToken);
            // A newer VideoPath may have cancelled this token during the download, and that newer
            // call sets the source itself. An empty path means the failure was already reported.
            if (cancelToken.IsCancellationRequested || string.IsNullOrEmpty(filePath)) return;
            mediaPlayer.Source = null;
            mediaPlayer.Source = new Uri(filePath);
            // Play followed at once by Pause opens the new file but leaves it paused, and the
            // toggle is shown unchecked to match.
            mediaPlayer.Play();
            mediaPlayer.Pause();
            if (loadIndicater.Visibility != Visibility.Collapsed)
                loadIndicater.Visibility = Visibility.Hidden;
            if (playButton != null)
                playButton.IsChecked = false;
        }

        private async System.Threading.Tasks.Task<string> DownloadZenmeniaVideo(string videoUrl, System.Threading.CancellationToken cancelToken)
        {
            try
            {
                if (string.IsNullOrEmpty(videoUrl)) return null;
                // The indicator is set on the UI thread before the work moves to the thread pool.
                // The lambda touches no UI elements, and the catch and finally blocks resume on
                // the calling context.
                if (loadIndicater.Visibility != Visibility.Visible)
                    loadIndicater.Visibility = Visibility.Visible;
                return await System.Threading.Tasks.Task.Run(async () =>
                {
                    var basedir = System.AppDomain.CurrentDomain.BaseDirectory;
                    var videoFilePath = Path.Combine(basedir, "cache");
                    //先删除缓存目录的所有文件
                    var dirInfo = Directory.CreateDirectory(videoFilePath);
                    foreach (var item in dirInfo.GetFiles())
                    {
                        // A file that cannot be deleted, such as one the player still holds open,
                        // is skipped so the download goes on.
                        try
                        {
                            item.Delete();
                        }
                        catch { }
                    }
                    // A name built from the current time down to milliseconds keeps a new file
                    // apart from any leftover that could not be deleted.
                    videoFilePath = Path.Combine(videoFilePath, DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".mp4");
                    using (var httpClient = new System.Net.Http.HttpClient())
                    {
                        // ResponseHeadersRead lets the body stream to disk instead of being
                        // buffered. The token covers only the request and headers, because the
                        // copy below takes none. A later cancellation is therefore seen by the
                        // caller, which discards the path.
                        using (var response = await httpClient.GetAsync(videoUrl, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancelToken))
                        {
                            if (cancelToken.IsCancellationRequested) return null;
                            response.EnsureSuccessStatusCode();
                            using (var downloadStream = await response.Content.ReadAsStreamAsync())
                            {
                                using (FileStream fileStream = new FileStream(videoFilePath, FileMode.Create, FileAccess.Write))
                                {
                                    downloadStream.CopyTo(fileStream);
                                }
                            }
                        }
                    }
                    return videoFilePath;
                }, cancelToken);
            }
            catch (Exception ex)
            {
                // Failures of a cancelled or superseded download, including the cancellation
                // exception itself, are neither logged nor shown. The empty return tells the
                // caller to stop.
                if (!cancelToken.IsCancellationRequested)
                {
                    CommonHelper.Logger.LogException(ex);
                    DialogMessageBox.Show("视频解析过程中发生错误：" + ex.Message, "提示信息", MessageBoxButton.OK, 300d);
                }
                return string.Empty;
            }
            finally
            {
                // A cancelled request leaves the indicator alone, because the newer request has
                // already shown it and will hide it itself.
                if (!cancelToken.IsCancellationRequested)
                    loadIndicater.Visibility = Visibility.Hidden;
            }
        }
        #endregion

        #region 事件
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must supply MediaPlayer, TimelineSlider, PlayButton, currentTb,
            // totalTb, MaskImg and LoadIndicater, since each is later used without a null check.
            mediaPlayer = Template.FindName("MediaPlayer", this) as MediaElement;
            timelineSlider = Template.FindName("TimelineSlider", this) as Slider;
            playButton = Template.FindName("PlayButton", this) as ToggleButton;
            currentTb = Template.FindName("currentTb", this) as Run;
            totalTb = Template.FindName("totalTb", this) as Run;
            maskImg = Template.FindName("MaskImg", this) as Image;
            loadIndicater = Template.FindName("LoadIndicater", this) as Border;
            if (loadIndicater.Visibility != Visibility.Collapsed)
                loadIndicater.Visibility = Visibility.Hidden;
            if (!string.IsNullOrEmpty(MaskImgSource))
            {
                maskImg.Source = new BitmapImage(new Uri(MaskImgSource));
            }
            // Handlers attached after this call are still in time, because the call returns at its
            // first await, before any source is set.
            SetMediaPlayerSource(VideoPath);
            mediaPlayer.MediaOpened += MediaPlayerMediaOpened;
            mediaPlayer.MediaEnded += MediaPlayerMediaEnded;
            mediaPlayer.MediaFailed += MediaPlayerMediaFailed;
            playButton.Click += PlayButtonClick;
            timelineSlider.ValueChanged += TimelineSliderValueChanged;
            timelineSlider.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(ThumbDragStarted));
            timelineSlider.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(ThumbDragCompleted));
        }

        private void MediaPlayerMediaFailed(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// For a 125.4 s video, TotalMinutes is about 2.09, which gives "2:05". The slider range is
        /// in milliseconds to match the positions the timer writes.
        /// </summary>
        private void MediaPlayerMediaOpened(object sender, RoutedEventArgs e)
        {
            //display total length
            string totalText = string.Format("{0}:{1:00}",
                  (int)mediaPlayer.NaturalDuration.TimeSpan.TotalMinutes,
                  mediaPlayer.NaturalDuration.TimeSpan.Seconds);
            totalTb.Text = totalText;
            //set max length
            var totalMill = mediaPlayer.NaturalDuration.TimeSpan.TotalMilliseconds;
            timelineSlider.Maximum = totalMill;
            if (timerVideoTime == null)
            {
                timerVideoTime = new DispatcherTimer();
                timerVideoTime.Interval = TimeSpan.FromSeconds(0.03);
                timerVideoTime.Tick += timerTick;
            }
            timerVideoTime.Start();
        }

        private void timerTick(object sender, EventArgs e)
        {
            // Skipping updates while dragging keeps the timer from moving the thumb under the
            // user's pointer.
            if (!userIsDraggingSlider)
            {
                if (mediaPlayer.NaturalDuration.HasTimeSpan)
                {
                    if (mediaPlayer.NaturalDuration.TimeSpan.TotalSeconds > 0)
                    {
                        timelineSlider.Value = mediaPlayer.Position.TotalMilliseconds;
                        string now = string.Format("{0}:{1:00}",
                            (int)mediaPlayer.Position.TotalMinutes,
                            mediaPlayer.Position.Seconds);
                        currentTb.Text = now;
                    }
                }
            }
        }
        private void MediaPlayerMediaEnded(object sender, RoutedEventArgs e)
        {
            timerVideoTime?.Stop();
            // Resetting the saved state means a drag after the video has ended does not resume
            // playback.
            stateBeforeDrage = MediaState.Stop;
            playButton.IsChecked = false;
        }

        private void ThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            stateBeforeDrage = GetMediaState();
            mediaPlayer?.Pause();
            userIsDraggingSlider = true;
        }

        private void ThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            userIsDraggingSlider = false;
            if (stateBeforeDrage == MediaState.Play) mediaPlayer?.Play();
        }

        private void TimelineSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only user drags seek here. The timer also sets Value, but userIsDraggingSlider is
            // false at that time, so those updates do not move the player.
            if (userIsDraggingSlider)
            {
                mediaPlayer.Position = TimeSpan.FromMilliseconds(e.NewValue);
                string now = string.Format("{0}:{1:00}",
                   (int)mediaPlayer.Position.TotalMinutes,
                   mediaPlayer.Position.Seconds);
                currentTb.Text = now;
            }
        }

        /// <summary>
        /// MediaElement.Stop returns to the start. Showing the mask and resetting the button and
        /// timer prepare for a fresh click.
        /// </summary>
        public void Stop()
        {
            maskImg.Visibility = Visibility.Visible;
            mediaPlayer?.Stop();
            playButton.IsChecked = false;
            timerVideoTime?.Stop();
        }

        private void PlayButtonClick(object sender, RoutedEventArgs e)
        {
            maskImg.Visibility = Visibility.Hidden;
            // next is true when the position sits exactly at the end, as after MediaEnded. A click
            // then rewinds to zero and plays instead of pausing.
            bool next = mediaPlayer.NaturalDuration.HasTimeSpan
                && mediaPlayer.Position == mediaPlayer.NaturalDuration.TimeSpan;
            if (GetMediaState() == MediaState.Play && !next)
            {
                mediaPlayer.Pause();
                timerVideoTime?.Stop();
                // IsChecked is set explicitly in both branches so the toggle shows the actual
                // playback state, whatever the click itself did to it.
                playButton.IsChecked = false;
            }
            else
            {
                if (next) mediaPlayer.Position = TimeSpan.Zero;
                mediaPlayer.Play();
                timerVideoTime?.Start();
                playButton.IsChecked = true;
            }
        }

        /// <summary>
        /// Can play, pause, etc.
        /// </summary>
        private MediaState GetMediaState()
        {
            // MediaElement has no public property for its current state, so this reads the private
            // _currentState field of its internal _helper object by reflection.
            FieldInfo helperField = typeof(MediaElement).GetField("_helper", BindingFlags.NonPublic | BindingFlags.Instance);
            object helperObject = helperField.GetValue(mediaPlayer);
            FieldInfo stateField = helperObject.GetType().GetField("_currentState", BindingFlags.NonPublic | BindingFlags.Instance);
            return (MediaState)stateField.GetValue(helperObject);
        }
        #endregion
    }
}

/*
 * Wraps an Image from the control template and tracks whether its bitmap is still downloading. It
 * moves the template's RootGrd between the Downloading, DownloadCompleted and DownloadFailed
 * visual states and mirrors the outcome in IsLoadComplete. OnApplyTemplate finds the template
 * parts and hooks the inner image, OnSourceUpdated hooks it again when its source changes, and the
 * download handlers then record the result. Source and Stretch are Image's own properties added to
 * this type, so a template can bind the inner image to them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace EvroVo.Controls
{

    public class ImageEx : Control
    {
        private Image InnerImg;
        private Grid InnerGrd;

        /// <summary>
        /// Defaults to true, so an image that never downloads, or a template without InnerImg,
        /// reports complete.
        /// </summary>
        public static readonly DependencyProperty IsLoadCompleteProperty = DependencyProperty.Register("IsLoadComplete",
            typeof(bool), typeof(ImageEx), new PropertyMetadata(true));

        public static DependencyProperty SourceProperty = Image.SourceProperty.AddOwner(typeof(ImageEx));
        public static DependencyProperty StretchProperty = Image.StretchProperty.AddOwner(typeof(ImageEx));

        static ImageEx()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageEx), new FrameworkPropertyMetadata(typeof(ImageEx)));
        }

        public bool IsLoadComplete
        {
            get { return (bool)GetValue(IsLoadCompleteProperty); }
            set { SetValue(IsLoadCompleteProperty, value); }
        }

        public ImageSource Source
        {
            get { return (ImageSource)this.GetValue(SourceProperty); }
            set { this.SetValue(SourceProperty, value); }
        }

        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { this.SetValue(StretchProperty, value); }
        }

        private void BmpSourceDownloadFailed(object sender, ExceptionEventArgs e)
        {
            if (InnerGrd != null) VisualStateManager.GoToElementState(InnerGrd, "DownloadFailed", true);
            IsLoadComplete = false;
        }

        private void BmpSourceDownloadCompleted(object sender, EventArgs e)
        {
            if (InnerGrd != null) VisualStateManager.GoToElementState(InnerGrd, "DownloadCompleted", true);
            IsLoadComplete = true;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Both parts are optional; if RootGrd is missing, the visual-state calls are
            // skipped.
            InnerImg = GetTemplateChild("InnerImg") as Image;
            InnerGrd = GetTemplateChild("RootGrd") as Grid;
            if (InnerImg != null)
            {
                InnerImg.SourceUpdated += new EventHandler<System.Windows.Data.DataTransferEventArgs>(OnSourceUpdated);
                InnerImg.ImageFailed += new EventHandler<ExceptionRoutedEventArgs>(InnerImageFailed);
                // Only a BitmapSource reports download progress; any other source leaves
                // IsLoadComplete at its current value.
                if (InnerImg.Source != null && InnerImg.Source is BitmapSource)
                {
                    BitmapSource bs = InnerImg.Source as BitmapSource;
                    if (bs.IsDownloading)
                    {
                        // Handlers are attached here only while the bitmap is still downloading; a
                        // finished bitmap goes straight to IsLoadComplete true.
                        bs.DownloadCompleted += new EventHandler(BmpSourceDownloadCompleted);
                        bs.DownloadFailed += new EventHandler<ExceptionEventArgs>(BmpSourceDownloadFailed);
                        if (InnerGrd != null) VisualStateManager.GoToElementState(InnerGrd, "Downloading", true);
                    }
                    IsLoadComplete = !bs.IsDownloading;
                }
            }
        }

        /// <summary>
        /// Covers failures that the Image itself reports; this moves only the visual state and
        /// leaves IsLoadComplete unchanged.
        /// </summary>
        private void InnerImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            if (InnerGrd != null) VisualStateManager.GoToElementState(InnerGrd, "DownloadFailed", true);
        }

        private void OnSourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            // Removes the handlers from the inner image's bitmap before adding them again, so one
            // download does not get handlers twice.
            if (InnerImg.Source != null && InnerImg.Source is BitmapSource)
            {
                (InnerImg.Source as BitmapSource).DownloadCompleted -= new EventHandler(BmpSourceDownloadCompleted);
                (InnerImg.Source as BitmapSource).DownloadFailed -= new EventHandler<ExceptionEventArgs>(BmpSourceDownloadFailed);
            }
            // Unlike OnApplyTemplate, this hooks the bitmap whether or not it is downloading, and
            // sets IsLoadComplete to false while it is.
            if (InnerImg.Source != null && InnerImg.Source is BitmapSource)
            {
                BitmapSource bs = InnerImg.Source as BitmapSource;
                bs.DownloadCompleted += new EventHandler(BmpSourceDownloadCompleted);
                bs.DownloadFailed += new EventHandler<ExceptionEventArgs>(BmpSourceDownloadFailed);
                if (bs.IsDownloading)
                {
                    if (InnerGrd != null) VisualStateManager.GoToElementState(InnerGrd, "Downloading", true);
                }
                IsLoadComplete = !bs.IsDownloading;
            }
        }
    }
}

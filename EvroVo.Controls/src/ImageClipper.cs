/*
 * A WPF image-cropping control. The template's InnerImage is centred and scaled to fit the
 * control, and a CroppingAdorner added on Loaded lets the user pick a region of it. Changes to
 * ImageSource, AspectRatio and the minimum crop sizes are pushed into the adorner. Each
 * CropChanged event stores the adorner's BpsCrop result in CroppedImage. Initialize shows or hides
 * the image and adorner, and while a bitmap is still downloading it puts off the fitting until
 * DownloadCompleted. The static SavePicture turns a cropped bitmap into bytes within size limits:
 * it hands back the original file or the GIF's own bytes when the rules allow, and otherwise
 * re-encodes as PNG or as JPEG at falling quality.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace EvroVo.Controls
{
    /// <summary>
    /// The template must hold an Image named InnerImage. OnApplyTemplate looks it up, and without
    /// it OnLoaded returns at once and no adorner is ever made.
    /// </summary>
    [TemplatePart(Name = "InnerImage", Type = typeof(Image))]
    public class ImageClipper : Control
    {
        /// <summary>
        /// Null until the template is applied. It is placed with Canvas.Left and Canvas.Top, which
        /// only take effect when its parent is a Canvas.
        /// </summary>
        private Image InnerImage;

        /// <summary>
        /// Created in OnLoaded and null before that, so every callback that touches it checks for
        /// null first.
        /// </summary>
        private CroppingAdorner InnerCroppingAdorner;

        public static readonly DependencyProperty ImageSourceProperty;

        public static readonly DependencyProperty AspectRatioProperty;

        public static readonly DependencyProperty MinCropPixelWidthProperty;

        public static readonly DependencyProperty MinCropPixelHeightProperty;

        /// <summary>
        /// Holds the last BpsCrop result from the adorner. It is written only through SetValue in
        /// InnerCroppingAdornerCropChanged.
        /// </summary>
        public static readonly DependencyProperty CroppedImageProperty;

        /// <summary>
        /// The adorner is built on Loaded rather than here, because the adorner-layer lookup needs
        /// the image to sit in a visual tree.
        /// </summary>
        public ImageClipper()
        {
            this.Loaded += new RoutedEventHandler(OnLoaded);
            this.SizeChanged += new SizeChangedEventHandler(OnSizeChanged);
        }

        /// <summary>
        /// AspectRatio defaults to 1.0 and both minimum crop sizes default to 0. The two minimum
        /// properties share one callback. The DefaultStyleKey override makes the control take the
        /// default style keyed by its own type.
        /// </summary>
        static ImageClipper()
        {
            ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ImageClipper), new PropertyMetadata(default(ImageSource), new PropertyChangedCallback(OnImageSourceChangedCallback)));
            AspectRatioProperty = DependencyProperty.Register("AspectRatio", typeof(double), typeof(ImageClipper), new PropertyMetadata(1.0, new PropertyChangedCallback(OnAspectRatioChangedCallback)));
            MinCropPixelWidthProperty = DependencyProperty.Register("MinCropPixelWidth", typeof(int), typeof(ImageClipper), new PropertyMetadata(0, new PropertyChangedCallback(OnMinCropPixelChanged)));
            MinCropPixelHeightProperty = DependencyProperty.Register("MinCropPixelHeight", typeof(int), typeof(ImageClipper), new PropertyMetadata(0, new PropertyChangedCallback(OnMinCropPixelChanged)));
            CroppedImageProperty = DependencyProperty.Register("CroppedImage", typeof(BitmapSource), typeof(ImageClipper), new PropertyMetadata(default(BitmapSource)));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageClipper), new FrameworkPropertyMetadata(typeof(ImageClipper)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The "as" cast leaves InnerImage null when the named part is missing or is not an
            // Image.
            InnerImage = (Template.FindName("InnerImage", this) as Image);
        }

        public ImageSource ImageSource
        {
            get
            {
                return (ImageSource)GetValue(ImageSourceProperty);
            }
            set
            {
                SetValue(ImageSourceProperty, value);
            }
        }

        public double AspectRatio
        {
            get
            {
                return (double)GetValue(AspectRatioProperty);
            }
            set
            {
                SetValue(AspectRatioProperty, value);
            }
        }

        public int MinCropPixelWidth
        {
            get
            {
                return (int)GetValue(MinCropPixelWidthProperty);
            }
            set
            {
                SetValue(MinCropPixelWidthProperty, value);
            }
        }

        public int MinCropPixelHeight
        {
            get
            {
                return (int)GetValue(MinCropPixelHeightProperty);
            }
            set
            {
                SetValue(MinCropPixelHeightProperty, value);
            }
        }

        public BitmapSource CroppedImage
        {
            get
            {
                return (BitmapSource)GetValue(CroppedImageProperty);
            }
            set
            {
                // The setter always throws, so CroppedImage only changes through SetValue inside
                // this class.
                throw new Exception("An attempt ot modify Read-Only property");
            }
        }

        /// <summary>
        /// Copies both minimum values whichever one changed. Before the adorner exists this does
        /// nothing, and OnLoaded copies the current values when it creates the adorner.
        /// </summary>
        private static void OnMinCropPixelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageClipper c = d as ImageClipper;
            if (c.InnerCroppingAdorner != null)
            {
                c.InnerCroppingAdorner.MinCropPixelWidth = c.MinCropPixelWidth;
                c.InnerCroppingAdorner.MinCropPixelHeight = c.MinCropPixelHeight;
            }
        }

        /// <summary>
        /// Runs on every ImageSource change, including a change to null, which makes Initialize
        /// clear the image and hide the adorner.
        /// </summary>
        private static void OnImageSourceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageClipper clipper = d as ImageClipper;
            clipper.Initialize();
        }

        /// <summary>
        /// Before the adorner exists, the new ratio is only stored, and OnLoaded reads it later.
        /// After that, the adorner gets the ratio and Initialize re-fits the image and re-inits the
        /// crop box.
        /// </summary>
        private static void OnAspectRatioChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageClipper clipper = d as ImageClipper;
            if (clipper != null)
            {
                if (clipper.InnerCroppingAdorner != null)
                {
                    clipper.InnerCroppingAdorner.AspectRatio = clipper.AspectRatio;
                    clipper.Initialize();
                }
            }
        }

        /// <summary>
        /// Recomputes the cropped bitmap on every crop change, so CroppedImage always follows the
        /// adorner's current selection.
        /// </summary>
        private void InnerCroppingAdornerCropChanged(object sender, RoutedEventArgs e)
        {
            SetValue(CroppedImageProperty, InnerCroppingAdorner.BpsCrop());
        }

        /// <summary>
        /// 处理图片大小改变导致的位置变化
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the image's current width-to-height ratio and fits it inside the control,
            // centred. Example: a 400x300 control with a 200x100 image gives ratio 2 and height
            // min(300, 400/2) = 200. The width is then 400, left is 0 and top is (300-200)/2 = 50.
            double imageRatio = InnerImage.Width / InnerImage.Height;
            var height = Math.Min(this.ActualHeight, this.ActualWidth / imageRatio);
            var width = height * imageRatio;
            Canvas.SetLeft(InnerImage, (this.ActualWidth - width) / 2);
            Canvas.SetTop(InnerImage, (this.ActualHeight - height) / 2);
            InnerImage.Width = width;
            InnerImage.Height = height;
        }

        /// <summary>
        /// 处理图片加载后初始化裁剪编辑框
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (InnerImage == null) return;

            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(InnerImage);
            if (adornerLayer != null)
            {
                // A new adorner is made when none exists yet or when the layer reports no adorners
                // for the image. The old handler is detached first, so a discarded adorner no
                // longer writes CroppedImage.
                if (InnerCroppingAdorner == null || (adornerLayer.GetAdorners(InnerImage) == null))
                {
                    if (InnerCroppingAdorner != null)
                    {
                        InnerCroppingAdorner.CropChanged -= InnerCroppingAdornerCropChanged;
                    }
                    // The starting crop rectangle covers the image's whole current rendered size.
                    InnerCroppingAdorner = new CroppingAdorner(InnerImage, new Rect(0, 0, InnerImage.ActualWidth, InnerImage.ActualHeight));
                    InnerCroppingAdorner.AspectRatio = AspectRatio;
                    InnerCroppingAdorner.MinCropPixelWidth = MinCropPixelWidth;
                    InnerCroppingAdorner.MinCropPixelHeight = MinCropPixelHeight;
                    adornerLayer.Add(InnerCroppingAdorner);
                    // The handler is attached only after the adorner has its ratio and limits and
                    // has been added to the layer.
                    InnerCroppingAdorner.CropChanged += InnerCroppingAdornerCropChanged;
                    Initialize();
                }
            }
        }

        /// <summary>
        /// 依据比例计算初始化裁剪框
        /// </summary>
        private void Initialize()
        {
            // Does nothing while the control is hidden, so the image and adorner keep their
            // earlier state until a later call.
            if (!IsVisible) return;

            if (ImageSource != null)
            {
                // A non-bitmap ImageSource is still shown, but it is neither fitted nor passed to
                // the adorner's Init, because source is null in that case.
                BitmapSource source = ImageSource as BitmapSource;
                if (InnerCroppingAdorner != null) InnerCroppingAdorner.Visibility = Visibility.Visible;
                if (InnerImage != null)
                {
                    InnerImage.Source = ImageSource;
                    InnerImage.Stretch = Stretch.Uniform;
                }
                if (source != null)
                {
                    // A bitmap still downloading has no final pixel size yet, so fitting waits for
                    // DownloadCompleted. The handler checks IsDownloading again itself.
                    if (source.IsDownloading)
                    {
                        source.DownloadCompleted += ResizePositionWhenImgLoadCompleted;
                    }
                    else
                    {
                        // The source goes in as the sender and the event args as null; the handler
                        // reads only the sender.
                        ResizePositionWhenImgLoadCompleted(source, null);
                    }
                }
            }
            else
            {   //清除裁剪框
                if (InnerImage != null) InnerImage.Source = null;
                if (InnerCroppingAdorner != null) InnerCroppingAdorner.Visibility = Visibility.Hidden;
            }
        }

        private void ResizePositionWhenImgLoadCompleted(object sender, EventArgs e)
        {
            BitmapSource source = sender as BitmapSource;
            if (source == null || source.IsDownloading) return;

            if (InnerImage != null)
            {
                // Fits the image by its true pixel size. Example: an 800x600 bitmap in a 400x400
                // control gives ratio 1.333 and height min(400, 300) = 300. The width is then 400,
                // left is 0 and top is 50. The adorner's Init runs only after the image has this
                // final size.
                double imageRatio = (double)source.PixelWidth / source.PixelHeight;
                var height = Math.Min(this.ActualHeight, this.ActualWidth / imageRatio);
                var width = height * imageRatio;
                Canvas.SetLeft(InnerImage, (this.ActualWidth - width) / 2);
                Canvas.SetTop(InnerImage, (this.ActualHeight - height) / 2);
                InnerImage.Width = width;
                InnerImage.Height = height;
                InnerCroppingAdorner?.Init();
            }
        }

        /// <summary>
        /// Draws a solid rectangle of the given colour under the bitmap and renders both into a 96
        /// DPI Pbgra32 bitmap of the same pixel size. Transparent pixels take on the colour. The
        /// rect is in pixels and one unit equals one pixel at 96 DPI, so the output keeps the
        /// source's pixel dimensions.
        /// </summary>
        static BitmapSource ReplaceTransparency(BitmapSource bitmap, Color color)
        {
            var rect = new Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight);

            var visual = new DrawingVisual();
            var ctx = visual.RenderOpen();
            ctx.DrawRectangle(new SolidColorBrush(color), null, rect);
            ctx.DrawImage(bitmap, rect);
            ctx.Close();

            var resultBitmap = new RenderTargetBitmap(
                bitmap.PixelWidth, bitmap.PixelHeight, 96, 96, PixelFormats.Pbgra32);
            resultBitmap.Render(visual);
            return resultBitmap;
        }

        /// <summary>
        /// Blocks on the download through Result. Any exception is written to the console and null
        /// is returned, and SavePicture then falls through to re-encoding.
        /// </summary>
        public static byte[] DownloadGifAsByteArray(string url)
        {
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    return client.GetByteArrayAsync(url).Result;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error occurred while downloading GIF: " + ex.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// 生成图片，返回图片字节数和缩放后的大小（根据比例进行计算）
        /// </summary>
        public static Tuple<byte[], Point, bool> SavePicture(BitmapSource bmpSource, int maxWidth, int maxHeight, int maxSize, double minAspectRatio, double maxAspectRatio, bool isDealGif)
        {
            // The aspect-ratio check is on when either bound is non-zero.
            bool isCheckRatio = false;
            if (minAspectRatio != 0 || maxAspectRatio != 0)
            {
                isCheckRatio = true;
            }
            long streamSize = long.MaxValue;
            byte[] tmpBytes = new byte[0];
            // The casts expect bmpSource to be a CroppedBitmap over a BitmapFrame. The format
            // decisions read the decoder of that original frame.
            bool isPng = ((bmpSource as CroppedBitmap).Source as BitmapFrame).Decoder is PngBitmapDecoder;
            bool isScale = true;
            var gif = ((bmpSource as CroppedBitmap).Source as BitmapFrame).Decoder as GifBitmapDecoder;
            // For a GIF with isDealGif set, the GIF's own bytes are returned instead of a single
            // re-encoded frame, and the flag is true.
            if (isDealGif && gif != null)
            {
                string source = (bmpSource as CroppedBitmap).Source.ToString();

                if (source.StartsWith("file:///"))
                {
                    source = source.Substring("file:///".Length);
                    FileInfo fileInfo = new FileInfo(source);
                    streamSize = fileInfo.Length;//获取文件大小（字节）
                    // Local GIFs up to 600 KiB (614,400 bytes) are returned as they are. Larger
                    // ones fall through to re-encoding.
                    if (streamSize <= 600 * 1024)//小于600K
                    {
                        tmpBytes = System.IO.File.ReadAllBytes(source);
                        return new Tuple<byte[], Point, bool>(tmpBytes, new Point(bmpSource.PixelWidth, bmpSource.PixelHeight), true);
                    }
                }
                else
                {
                    byte[] data = DownloadGifAsByteArray(source);
                    if (data != null)
                    {
                        Point p = new Point(bmpSource.PixelWidth, bmpSource.PixelHeight);
                        return new Tuple<byte[], Point, bool>(data, p, true);
                    }
                }
            }


            // The ratio is rounded to two places before the range check. Example: 1920x1080 gives
            // 1.78.
            double ratio = (double)bmpSource.PixelWidth / bmpSource.PixelHeight;
            ratio = Math.Round(ratio, 2);

            // isScale stays true, which lets the original file be reused, only when the ratio
            // check is off or the ratio is outside the range, and the image is within the size
            // limits.
            if (isCheckRatio && ratio >= minAspectRatio && ratio <= maxAspectRatio)
            {
                isScale = false;
            }

            if (bmpSource.PixelWidth > maxWidth || bmpSource.PixelHeight > maxHeight)
            {
                isScale = false;
                // Both sides scale by the same factor, the one that fits the image within maxWidth by
                // maxHeight. Example: 2000x1000 with limits 1000x1000 becomes 1000x500.
                double scale = Math.Min(((double)maxWidth) / bmpSource.PixelWidth, ((double)maxHeight) / bmpSource.PixelHeight);
                var transform = new ScaleTransform(scale, scale);

                // From here on bmpSource is a TransformedBitmap. Because isScale is now false, the
                // CroppedBitmap cast below is not reached.
                bmpSource = new TransformedBitmap(bmpSource, transform);
            }


            // The original file bytes are reused only for a local PNG or JPEG whose file size is
            // at most maxSize.
            if (isScale)
            {
                string source = (bmpSource as CroppedBitmap).Source.ToString();
                if (source.StartsWith("file:///"))
                {
                    source = source.Substring("file:///".Length);
                    FileInfo fileInfo = new FileInfo(source);
                    bool isJpg = (((bmpSource as CroppedBitmap).Source as BitmapFrame).Decoder as JpegBitmapDecoder) != null;
                    streamSize = fileInfo.Length;//获取文件大小（字节）
                    if (streamSize <= maxSize)
                    {
                        if (isPng || isJpg)
                        {
                            tmpBytes = System.IO.File.ReadAllBytes(source);
                            return new Tuple<byte[], Point, bool>(tmpBytes, new Point(bmpSource.PixelWidth, bmpSource.PixelHeight), true);
                        }
                    }
                }
            }
            // Reset so that the encoders below run and measure their own output, not the file size
            // measured above.
            streamSize = long.MaxValue;
            // A PNG source is first re-encoded as PNG and kept if it fits. Otherwise transparency
            // is flattened onto white before the JPEG loop, since JPEG has no alpha channel.
            if (isPng)
            {
                using (var stream = new MemoryStream())
                {
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bmpSource));

                    encoder.Save(stream);

                    streamSize = stream.Length;

                    if (streamSize <= maxSize)
                    {
                        tmpBytes = stream.ToArray();
                    }
                    else
                    {
                        bmpSource = ReplaceTransparency(bmpSource, Colors.White);
                    }
                }
            }

            // The loop runs while streamSize, still long.MaxValue or a size measured above,
            // exceeds maxSize. Quality steps 100, 90, 80 and so on down to 10, whose result is kept
            // even if still larger.
            int qualityLevel = 100;

            // If the PNG fit, streamSize is already at most maxSize, so the loop is skipped and
            // the PNG bytes are returned.
            while (streamSize > maxSize && qualityLevel > 0)
            {
                using (var stream = new MemoryStream())
                {
                    JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bmpSource));

                    encoder.QualityLevel = qualityLevel;

                    encoder.Save(stream);

                    streamSize = stream.Length;

                    if (streamSize <= maxSize || qualityLevel <= 10)
                    {
                        tmpBytes = stream.ToArray();
                    }
                }
                qualityLevel -= 10;
            }

            // The flag is false for re-encoded output, and the point reports the pixel size after
            // any scaling.
            return new Tuple<byte[], Point, bool>(tmpBytes, new Point(bmpSource.PixelWidth, bmpSource.PixelHeight), false);
        }
    }
}

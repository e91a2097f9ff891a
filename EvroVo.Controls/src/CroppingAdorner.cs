/*
 * Keeps a crop box in the adorned image's layout units and draws it over the image with the rest
 * dimmed. The box changes through mouse drags that hold mouse capture from press to release. A
 * press records the start point and the box. Each move rebuilds the box from those and the total
 * offset, kept within the image's ActualWidth and ActualHeight, and the release raises
 * CropChanged. BpsCrop converts the box to source pixels by the ratio of the bitmap's pixel size
 * to its displayed size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace EvroVo.Controls
{
    /// <summary>
    /// A crop box over an image: dragged inside it moves, dragged at its lower right corner it
    /// resizes (keeping AspectRatio when one is set, and no smaller than MinCropPixelWidth x
    /// MinCropPixelHeight pixels of the image). CropChanged follows each change; BpsCrop gives the
    /// image under the box.
    /// </summary>
    public class CroppingAdorner : Adorner
    {
        private const double HandleSize = 10;

        private readonly Image image;
        private Rect cropRect;
        private Point dragStart;
        /// <summary>
        /// The box at the press; moves are measured from it, so clamping does not build up over
        /// many mouse events.
        /// </summary>
        private Rect dragStartRect;
        private bool isMoving;
        private bool isResizing;

        public CroppingAdorner(Image adornedElement, Rect rcInit)
            : base(adornedElement)
        {
            image = adornedElement;
            cropRect = rcInit;
        }

        public event RoutedEventHandler CropChanged;

        /// <summary>
        /// Width / height of the box; 0 leaves it free.
        /// </summary>
        public double AspectRatio { get; set; }

        public int MinCropPixelWidth { get; set; }

        public int MinCropPixelHeight { get; set; }

        /// <summary>
        /// Puts the box back at its largest size centred on the image.
        /// </summary>
        public void Init()
        {
            double width = image.ActualWidth;
            double height = image.ActualHeight;
            // Before layout, ActualWidth and ActualHeight are 0, so the set Width and Height are
            // used; if those are unset (NaN), the box stays as it was.
            if (double.IsNaN(width) || width <= 0 || height <= 0)
            {
                width = image.Width;
                height = image.Height;
            }
            if (double.IsNaN(width) || double.IsNaN(height))
            {
                return;
            }
            double boxWidth = width;
            double boxHeight = height;
            if (AspectRatio > 0)
            {
                // For a 400 x 200 image with AspectRatio 1, 2 > 1, so the box is 200 x 200 at
                // (100, 0).
                if (width / height > AspectRatio)
                {
                    boxWidth = height * AspectRatio;
                }
                else
                {
                    boxHeight = width / AspectRatio;
                }
            }
            cropRect = new Rect((width - boxWidth) / 2, (height - boxHeight) / 2, boxWidth, boxHeight);
            InvalidateVisual();
            RaiseCropChanged();
        }

        /// <summary>
        /// The part of the image source under the box, in its pixels; null without a bitmap.
        /// </summary>
        public BitmapSource BpsCrop()
        {
            var source = image.Source as BitmapSource;
            if (source == null || image.ActualWidth <= 0 || image.ActualHeight <= 0)
            {
                return null;
            }
            // For a 1000 x 600 pixel bitmap shown at 500 x 300, both scales are 2, so a 100 x 60
            // box at (50, 30) becomes the 200 x 120 pixels at (100, 60).
            double scaleX = source.PixelWidth / image.ActualWidth;
            double scaleY = source.PixelHeight / image.ActualHeight;
            // The clamps keep the rectangle inside the bitmap and at least 1 x 1 pixel after
            // rounding.
            int x = Clamp((int)Math.Round(cropRect.X * scaleX), 0, source.PixelWidth - 1);
            int y = Clamp((int)Math.Round(cropRect.Y * scaleY), 0, source.PixelHeight - 1);
            int width = Clamp((int)Math.Round(cropRect.Width * scaleX), 1, source.PixelWidth - x);
            int height = Clamp((int)Math.Round(cropRect.Height * scaleY), 1, source.PixelHeight - y);
            return new CroppedBitmap(source, new Int32Rect(x, y, width, height));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            dragStart = e.GetPosition(this);
            dragStartRect = cropRect;
            // The hit area is a square twice the handle size, centred on the lower right corner
            // and larger than the drawn handle. It is tested first, so a press near the corner
            // resizes even inside the box.
            var handle = new Rect(cropRect.Right - HandleSize, cropRect.Bottom - HandleSize, HandleSize * 2, HandleSize * 2);
            isResizing = handle.Contains(dragStart);
            isMoving = !isResizing && cropRect.Contains(dragStart);
            // A press outside both the box and the handle is not handled and passes on to the
            // image.
            if (isMoving || isResizing)
            {
                CaptureMouse();
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!isMoving && !isResizing)
            {
                return;
            }
            var position = e.GetPosition(this);
            double dx = position.X - dragStart.X;
            double dy = position.Y - dragStart.Y;
            double maxWidth = image.ActualWidth;
            double maxHeight = image.ActualHeight;
            if (isMoving)
            {
                // Keeps the whole box on the image: in a 400-wide image, a 100-wide box at X 250
                // dragged 100 to the right stops at X 300.
                double x = Math.Max(0, Math.Min(dragStartRect.X + dx, maxWidth - dragStartRect.Width));
                double y = Math.Max(0, Math.Min(dragStartRect.Y + dy, maxHeight - dragStartRect.Height));
                cropRect = new Rect(x, y, dragStartRect.Width, dragStartRect.Height);
            }
            else
            {
                // The left and top edges stay put; the size lies between the minimum size and the
                // room left to the image's right and bottom edges.
                double width = Math.Max(MinBoxWidth(), Math.Min(dragStartRect.Width + dx, maxWidth - dragStartRect.X));
                double height = Math.Max(MinBoxHeight(), Math.Min(dragStartRect.Height + dy, maxHeight - dragStartRect.Y));
                if (AspectRatio > 0)
                {
                    height = width / AspectRatio;
                    // With AspectRatio 2 on a 400 x 200 image, a box at (0, 150) stretched to
                    // width 200 would be 100 high and pass the bottom, so it becomes 50 high and
                    // 100 wide.
                    if (dragStartRect.Y + height > maxHeight)
                    {
                        height = maxHeight - dragStartRect.Y;
                        width = height * AspectRatio;
                    }
                }
                cropRect = new Rect(dragStartRect.X, dragStartRect.Y, width, height);
            }
            // Moves only redraw; CropChanged waits for the release.
            InvalidateVisual();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (isMoving || isResizing)
            {
                isMoving = isResizing = false;
                ReleaseMouseCapture();
                RaiseCropChanged();
                e.Handled = true;
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var whole = new Rect(0, 0, image.ActualWidth, image.ActualHeight);
            var outside = new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(whole), new RectangleGeometry(cropRect));
            // The transparent fill makes the whole image take the mouse.
            drawingContext.DrawRectangle(Brushes.Transparent, null, whole);
            // Half-transparent black dims the image outside the box.
            drawingContext.DrawGeometry(new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)), null, outside);
            drawingContext.DrawRectangle(null, new Pen(Brushes.White, 1), cropRect);
            // The drawn handle is HandleSize square, centred on the corner.
            drawingContext.DrawRectangle(Brushes.White, null, new Rect(cropRect.Right - HandleSize / 2, cropRect.Bottom - HandleSize / 2, HandleSize, HandleSize));
        }

        private double MinBoxWidth()
        {
            var source = image.Source as BitmapSource;
            // MinCropPixelWidth pixels in display units: 200 pixels of a 1000-pixel bitmap shown
            // 500 wide is 100. It is never under HandleSize, and is HandleSize alone without a
            // bitmap.
            return source == null || source.PixelWidth == 0 ? HandleSize : Math.Max(HandleSize, MinCropPixelWidth * image.ActualWidth / source.PixelWidth);
        }

        private double MinBoxHeight()
        {
            var source = image.Source as BitmapSource;
            return source == null || source.PixelHeight == 0 ? HandleSize : Math.Max(HandleSize, MinCropPixelHeight * image.ActualHeight / source.PixelHeight);
        }

        private void RaiseCropChanged()
        {
            CropChanged?.Invoke(this, new RoutedEventArgs());
        }

        private static int Clamp(int value, int min, int max)
        {
            // When max is below min, min wins, because Math.Max is applied last.
            return Math.Max(min, Math.Min(max, value));
        }
    }
}

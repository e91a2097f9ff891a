/*
 * Draws and reports a rectangle that the user drags over an ItemsControl. A left press right of
 * PaddingLeft records the start point, captures the mouse and starts a drag. Each move with the
 * button held sets the end point, clamped to the control's size, and redraws a dashed outline.
 * Release passes the rectangle to AfterSelectAction and resets all state. The adorned element must
 * be an ItemsControl, because the handlers cast it to one to read its size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace EvroVo.Controls.Behaviors
{
    public class RectangleAdorner : Adorner
    {
        private Point startPoint;
        private Point endPoint;
        private bool isDrag;
        public Action<ItemsControl, Rect> AfterSelectAction { get; set; }

        public int PaddingLeft { get; set; }

        public RectangleAdorner(UIElement adornedElement, Action<ItemsControl, Rect> afterSelectAction)
            : base(adornedElement)
        {
            AfterSelectAction = afterSelectAction;
            adornedElement.MouseMove += OnAdornedElementPreviewMouseMove;
            adornedElement.PreviewMouseLeftButtonDown += OnAdornedElementPreviewMouseLeftButtonDown;
            adornedElement.PreviewMouseLeftButtonUp += OnAdornedElementPreviewMouseLeftButtonUp;
        }

        private void OnAdornedElementPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {


            // A release with no move leaves endPoint at its reset (0,0), so the release position
            // is used, clamped to the control. Releasing at (-10, 50) in a 300 by 200 control
            // gives (0, 50).
            if (isDrag && endPoint.X == 0 && endPoint.Y == 0)
            {
                Point position = Mouse.GetPosition(AdornedElement);
                endPoint = new Point(Math.Min(Math.Max(0, position.X), (AdornedElement as ItemsControl).ActualWidth), Math.Min(Math.Max(0, position.Y), (AdornedElement as ItemsControl).ActualHeight));
            }
            if (AfterSelectAction != null)
            {
                AfterSelectAction(AdornedElement as ItemsControl, new Rect(startPoint, endPoint));
            }
            Dispose();
        }

        private void OnAdornedElementPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point position = Mouse.GetPosition(AdornedElement);
            // Presses at or left of PaddingLeft are not marked handled, so the control keeps them;
            // with PaddingLeft 20, a press at X 20 starts no drag.
            if (position.X > PaddingLeft)
            {
                startPoint = position;
                // Capture keeps move and release events arriving after the pointer leaves the
                // control.
                Mouse.Capture(sender as IInputElement);
                isDrag = true;
                e.Handled = true;
            }

        }

        private void OnAdornedElementPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && isDrag)
            {

                Point position = Mouse.GetPosition(AdornedElement);
                // Here X is clamped from PaddingLeft rather than 0; with PaddingLeft 20 and width
                // 300, X 5 gives 20 and X 350 gives 300.
                endPoint = new Point(Math.Min(Math.Max(PaddingLeft, position.X), (AdornedElement as ItemsControl).ActualWidth), Math.Min(Math.Max(0, position.Y), (AdornedElement as ItemsControl).ActualHeight));
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Rect adornedElementRect = new Rect(startPoint, endPoint);
            drawingContext.DrawGeometry(null,
                new Pen(new SolidColorBrush(Color.FromRgb(254, 71, 71)), 1) { DashStyle = DashStyles.DashDot },
                new RectangleGeometry(adornedElementRect));

            base.OnRender(drawingContext);
        }

        /// <summary>
        /// Clears both points to (0,0), which the release handler uses to detect a drag with no
        /// move, then redraws so the outline vanishes.
        /// </summary>
        private void Dispose()
        {
            endPoint = new Point(0, 0);
            startPoint = new Point(0, 0);
            isDrag = false;
            AdornedElement.ReleaseMouseCapture();
            InvalidateVisual();
        }
    }
}

// Stand-in for OxyPlot.Wpf.PlotView (OxyPlot.Wpf 2.2, not served): shows a PlotModel of OxyPlot.Core,
// drawing its axes' ranges and its line series; no tracker, zooming or panning.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace OxyPlot.Wpf
{
    public class PlotView : FrameworkElement, IPlotView
    {
        private const double LeftMargin = 56, RightMargin = 16, TopMargin = 24, BottomMargin = 28;

        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            "Model", typeof(PlotModel), typeof(PlotView), new PropertyMetadata(null, OnModelChanged));

        /// <summary>
        /// The model shown; kept in a field too, so InvalidatePlot may be called from any thread.
        /// </summary>
        private PlotModel currentModel;

        public PlotView()
        {
            ClipToBounds = true;
        }

        public PlotModel Model
        {
            get { return (PlotModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public PlotModel ActualModel
        {
            get { return currentModel; }
        }

        Model IView.ActualModel
        {
            get { return currentModel; }
        }

        /// <summary>
        /// Gives null here, whereas OxyPlot.Wpf returns a default PlotController when none is set.
        /// </summary>
        public IController ActualController
        {
            get { return null; }
        }

        public OxyRect ClientArea
        {
            get { return new OxyRect(0, 0, ActualWidth, ActualHeight); }
        }

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (PlotView)d;
            if (e.OldValue != null)
            {
                ((IPlotModel)e.OldValue).AttachPlotView(null);
            }
            view.currentModel = (PlotModel)e.NewValue;
            if (view.currentModel != null)
            {
                ((IPlotModel)view.currentModel).AttachPlotView(view);
            }
            view.InvalidatePlot(true);
        }

        /// <summary>
        /// Updates the model (its data when updateData) and draws it again.
        /// </summary>
        public void InvalidatePlot(bool updateData = true)
        {
            var model = currentModel;
            if (model != null)
            {
                lock (model.SyncRoot)
                {
                    ((IPlotModel)model).Update(updateData);
                }
            }
            if (Dispatcher.CheckAccess())
            {
                InvalidateVisual();
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(InvalidateVisual));
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            var model = currentModel;
            if (model == null || ActualWidth <= LeftMargin + RightMargin || ActualHeight <= TopMargin + BottomMargin)
            {
                return;
            }
            var area = new Rect(LeftMargin, TopMargin, ActualWidth - LeftMargin - RightMargin, ActualHeight - TopMargin - BottomMargin);
            var axisPen = new Pen(Brushes.Gray, 1);
            dc.DrawLine(axisPen, area.BottomLeft, area.BottomRight);
            dc.DrawLine(axisPen, area.BottomLeft, area.TopLeft);

            lock (model.SyncRoot)
            {
                // Every series uses the first bottom axis and falls back to its own XAxis only
                // when there is none, so XAxisKey is ignored, unlike in OxyPlot.
                var xAxis = model.Axes.FirstOrDefault(b => b.Position == AxisPosition.Bottom);
                var legendX = area.Left;
                foreach (var series in model.Series.OfType<LineSeries>().Where(b => b.IsVisible))
                {
                    var seriesXAxis = xAxis ?? series.XAxis;
                    var yAxis = model.Axes.FirstOrDefault(b => b.Key != null && b.Key == series.YAxisKey)
                        ?? model.Axes.FirstOrDefault(b => b.Position == AxisPosition.Left) ?? series.YAxis;
                    var points = Points(series).Where(b => b.IsDefined()).ToList();
                    if (seriesXAxis == null || yAxis == null)
                    {
                        continue;
                    }
                    var brush = new SolidColorBrush(ToColor(series.ActualColor));
                    DrawAxisLabels(dc, seriesXAxis, yAxis, area, yAxis.Position == AxisPosition.Right);
                    if (points.Count > 1)
                    {
                        var geometry = new StreamGeometry();
                        using (var context = geometry.Open())
                        {
                            context.BeginFigure(ToScreen(points[0], seriesXAxis, yAxis, area), false, false);
                            context.PolyLineTo(points.Skip(1).Select(b => ToScreen(b, seriesXAxis, yAxis, area)).ToList(), true, false);
                        }
                        dc.DrawGeometry(null, new Pen(brush, series.StrokeThickness), geometry);
                    }
                    // A 2.5 radius dot is drawn at each point whatever MarkerType says, whereas
                    // OxyPlot's LineSeries draws no markers by default.
                    foreach (var point in points)
                    {
                        dc.DrawEllipse(brush, null, ToScreen(point, seriesXAxis, yAxis, area), 2.5, 2.5);
                    }
                    if (!string.IsNullOrEmpty(series.Title))
                    {
                        var title = Text(series.Title, brush);
                        dc.DrawText(title, new Point(legendX, 4));
                        legendX += title.Width + 16;
                    }
                }
            }
        }

        /// <summary>
        /// The series' points: its ItemsSource of DataPoints when it has one, else its Points.
        /// </summary>
        private static IEnumerable<DataPoint> Points(LineSeries series)
        {
            // Items that are not DataPoints are dropped, whereas OxyPlot can also map them through
            // Mapping or DataFieldX and DataFieldY.
            return series.ItemsSource != null ? series.ItemsSource.OfType<DataPoint>() : series.Points;
        }

        private void DrawAxisLabels(DrawingContext dc, Axis xAxis, Axis yAxis, Rect area, bool yOnRight)
        {
            const int steps = 4;
            // Each axis gets five evenly spaced labels, where OxyPlot puts ticks at the axis'
            // major step.
            for (int i = 0; i <= steps; i++)
            {
                var x = xAxis.ActualMinimum + (xAxis.ActualMaximum - xAxis.ActualMinimum) * i / steps;
                var xText = Text(xAxis.FormatValue(x), Brushes.Black);
                dc.DrawText(xText, new Point(area.Left + area.Width * i / steps - xText.Width / 2, area.Bottom + 4));

                var y = yAxis.ActualMinimum + (yAxis.ActualMaximum - yAxis.ActualMinimum) * i / steps;
                var yText = Text(yAxis.FormatValue(y), Brushes.Black);
                var top = area.Bottom - area.Height * i / steps - yText.Height / 2;
                dc.DrawText(yText, new Point(yOnRight ? area.Right + 2 : area.Left - yText.Width - 4, top));
            }
        }

        private static Point ToScreen(DataPoint point, Axis xAxis, Axis yAxis, Rect area)
        {
            return new Point(area.Left + area.Width * Fraction(point.X, xAxis), area.Bottom - area.Height * Fraction(point.Y, yAxis));
        }

        /// <summary>
        /// Where the value lies between the axis' minimum (0) and maximum (1).
        /// </summary>
        private static double Fraction(double value, Axis axis)
        {
            // This is a plain linear map, so logarithmic or reversed axes are drawn as linear
            // ones, unlike OxyPlot's axis transforms.
            var range = axis.ActualMaximum - axis.ActualMinimum;
            return range > 0 && !double.IsNaN(range) ? (value - axis.ActualMinimum) / range : 0;
        }

        private FormattedText Text(string text, Brush brush)
        {
            return new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Microsoft YaHei"), 11, brush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }

        private static Color ToColor(OxyColor color)
        {
            return color.IsAutomatic() || color.IsUndefined() ? Colors.SteelBlue : Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Tracker, zoom rectangle and cursor calls do nothing here.
        /// </summary>
        public void HideTracker()
        {
        }

        public void ShowTracker(TrackerHitResult trackerHitResult)
        {
        }

        public void HideZoomRectangle()
        {
        }

        public void ShowZoomRectangle(OxyRect rectangle)
        {
        }

        public void SetCursorType(CursorType cursorType)
        {
        }

        public void SetClipboardText(string text)
        {
            Clipboard.SetText(text);
        }
    }
}

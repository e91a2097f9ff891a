/*
 * Hosts content inside a templated ScrollViewer with left and right buttons that page it one
 * viewport at a time. The buttons show only when the content is at least as wide as the panel.
 * OnApplyTemplate looks up the three template parts and wires the buttons. The Loaded and
 * SizeChanged handlers then rerun the visibility check, so it is repeated after each resize rather
 * than decided once.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvroVo.Controls
{
    [TemplatePart(Name = LeftBtnName, Type = typeof(Button))]
    [TemplatePart(Name = RightBtnName, Type = typeof(Button))]
    [TemplatePart(Name = "ContentScrollViewer", Type = typeof(ScrollViewer))]
    public class ScrollPanel : ContentControl
    {
        private const string LeftBtnName = "LeftBtn";

        private const string RightBtnName = "RightBtn";

        private const string ContentScrollViewerName = "ContentScrollViewer";

        /// <summary>
        /// Filled by OnApplyTemplate; all three stay null until a template is applied, which is why
        /// the visibility check tests ContentScrollViewer first.
        /// </summary>
        private Button LeftBtn;

        private Button RightBtn;

        private ScrollViewer ContentScrollViewer;

        static ScrollPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollPanel), new FrameworkPropertyMetadata(typeof(ScrollPanel)));
        }

        public ScrollPanel()
        {
            // ActualWidth可能会有0的情况。
            // http://stackoverflow.com/questions/4806877/scrollviewers-extentwidth-is-always-0-before-a-re-render-occurs
            this.SizeChanged += OnScrollPanelSizeChanged;
            this.Loaded += OnScrollPanelLoaded;
        }

        private void OnScrollPanelLoaded(object sender, RoutedEventArgs e)
        {
            SetScrollButtonVisibility();
        }

        private void OnScrollPanelSizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetScrollButtonVisibility();
        }

        /// <summary>
        /// 根据ContentScrollViewer的情况（可滚动的Page个数）确定Scroll按钮的可见性
        /// 因为Load中的SetScrollButtonVisibility可能ActualWidth还是0，而如果调用ContentScrollViewer.ScrollToLeft()会报错
        /// </summary>
        private void SetScrollButtonVisibility()
        {
            if (this.ContentScrollViewer != null && !double.IsNaN(this.ActualWidth))
            {
                // Compares the scrollable extent with the panel's own width: an extent of 800
                // against a width of 600 shows both buttons, an extent of 400 hides them, and
                // equal widths still count as visible.
                bool isVisible = this.ContentScrollViewer.ExtentWidth >= this.ActualWidth;

                // contentScrollViewer可滚动的页数为0时，不显示左右按钮
                this.LeftBtn.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
                this.RightBtn.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.LeftBtn = this.Template.FindName(LeftBtnName, this) as Button;
            this.RightBtn = this.Template.FindName(RightBtnName, this) as Button;
            this.ContentScrollViewer = this.Template.FindName(ContentScrollViewerName, this) as ScrollViewer;
            this.LeftBtn.Click += this.ScrollToLeft;
            this.RightBtn.Click += this.ScrollToRight;
        }

        private void ScrollToRight(object sender, RoutedEventArgs e)
        {
            // PageRight and PageLeft move by one viewport width, so each click shifts the content
            // by the visible area.
            this.ContentScrollViewer.PageRight();
        }

        private void ScrollToLeft(object sender, RoutedEventArgs e)
        {
            this.ContentScrollViewer.PageLeft();
        }
    }
}

/*
 * A page navigator control. It takes a record Total and a PageSize, works out PageCount, and draws
 * numbered buttons into the template's StackPanel alongside previous, next and typed-page confirm
 * buttons. Init rebuilds everything and resets to page 1; it runs when the template is applied and
 * whenever Total changes. Every navigation path sets PageIndex and calls OnPageChanged, which
 * updates button states, redraws the page buttons and runs PageChangedCommand. When PageCount fits
 * within PageShowGroup, every page gets a fixed button; otherwise a window of pages around the
 * current one is rebuilt on each change.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvroVo.Controls
{
    [TemplatePart(Name = PART_Content, Type = typeof(StackPanel))]
    [TemplatePart(Name = PART_Previouspage, Type = typeof(Button))]
    [TemplatePart(Name = PART_Nextpage, Type = typeof(Button))]
    [TemplatePart(Name = PART_Count, Type = typeof(TextBlock))]
    [TemplatePart(Name = PART_PageIndex, Type = typeof(TextBlock))]
    [TemplatePart(Name = PART_Value, Type = typeof(NumericTextBox))]
    [TemplatePart(Name = PART_Confirm, Type = typeof(Button))]
    public class Pager : Control
    {
        private const string PART_Content = "PART_Content";
        private const string PART_Previouspage = "PART_Previouspage";
        private const string PART_Nextpage = "PART_Nextpage";
        private const string PART_Count = "PART_Count";
        private const string PART_PageIndex = "PART_PageIndex";
        private const string PART_Value = "PART_Value";
        private const string PART_Confirm = "PART_Confirm";
        private Button PreBtn;
        private Button NextBtn;
        private StackPanel ContentSp;
        private TextBlock CountTb;
        private TextBlock PageIndexTb;
        private NumericTextBox ValueTxt;
        private Button ConfirmBtn;

        /// <summary>
        /// Only Total has a change callback. Setting PageSize or PageShowGroup alone does not
        /// rebuild the buttons until Init runs again.
        /// </summary>
        public static readonly DependencyProperty TotalProperty = DependencyProperty.Register("Total", typeof(int), typeof(Pager), new PropertyMetadata(0, OnTotalChange));
        public static readonly DependencyProperty PageSizeProperty = DependencyProperty.Register("PageSize", typeof(int), typeof(Pager), new PropertyMetadata(10));
        public static readonly DependencyProperty PageIndexProperty = DependencyProperty.Register("PageIndex", typeof(int), typeof(Pager), new PropertyMetadata(1));
        public static readonly DependencyProperty PageCountProperty = DependencyProperty.Register("PageCount", typeof(int), typeof(Pager), new PropertyMetadata(0));
        public static readonly DependencyProperty PageShowGroupProperty = DependencyProperty.Register("PageShowGroup", typeof(int), typeof(Pager), new PropertyMetadata(5));

        /// <summary>
        /// Page发生变化的时候Command命令
        /// </summary>
        public static readonly DependencyProperty PageChangedCommandProperty = DependencyProperty.Register("PageChangedCommand", typeof(ICommand), typeof(Pager), new PropertyMetadata(null));


        /// <summary>
        /// 总记录数
        /// </summary>
        public int Total
        {
            get { return (int)GetValue(TotalProperty); }
            set { SetValue(TotalProperty, value); }
        }

        /// <summary>
        /// 每页显示的记录数
        /// </summary>
        public int PageSize
        {
            get { return (int)GetValue(PageSizeProperty); }
            set { SetValue(PageSizeProperty, value); }
        }

        /// <summary>
        /// 当前显示的页数
        /// </summary>
        public int PageIndex
        {
            get { return (int)GetValue(PageIndexProperty); }
            set { SetValue(PageIndexProperty, value); }
        }

        /// <summary>
        /// 总页数
        /// </summary>
        public int PageCount
        {
            get { return (int)GetValue(PageCountProperty); }
            set { SetValue(PageCountProperty, value); }
        }

        /// <summary>
        /// 每组页码的数量
        /// </summary>
        public int PageShowGroup
        {
            get { return (int)GetValue(PageShowGroupProperty); }
            set { SetValue(PageShowGroupProperty, value); }
        }

        public ICommand PageChangedCommand
        {
            get { return (ICommand)GetValue(PageChangedCommandProperty); }
            set { SetValue(PageChangedCommandProperty, value); }
        }

        static Pager()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Pager), new FrameworkPropertyMetadata(typeof(Pager)));
        }

        private static void OnTotalChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != e.NewValue)
            {
                ((Pager)d).Init();
            }
        }


        /// <summary>
        /// The template must provide the previous, next and confirm buttons, because their Click
        /// handlers are attached without checks. Init also uses the content panel, the text box and
        /// both text blocks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.PreBtn = this.GetTemplateChild(PART_Previouspage) as Button;
            this.NextBtn = this.GetTemplateChild(PART_Nextpage) as Button;

            this.ContentSp = this.GetTemplateChild(PART_Content) as StackPanel;
            this.CountTb = this.GetTemplateChild(PART_Count) as TextBlock;
            this.PageIndexTb = this.GetTemplateChild(PART_PageIndex) as TextBlock;

            this.PreBtn.Click += PreBtn_Click;
            this.NextBtn.Click += NextBtn_Click;

            this.ValueTxt = this.GetTemplateChild(PART_Value) as NumericTextBox;
            this.ConfirmBtn = this.GetTemplateChild(PART_Confirm) as Button;

            this.ConfirmBtn.Click += ConfirmBtn_Click;

            Init();
        }

        private List<int> mCurrentPagers = new List<int>();

        private void Init()
        {
            // Before the template is applied there is nothing to draw; OnApplyTemplate calls Init
            // again later.
            if (ContentSp == null)
            {
                return;
            }
            ContentSp.Children.Clear();
            mCurrentPagers.Clear();
            // This is a ceiling division: Total 23 with PageSize 10 gives 3 pages. Total 0 gives 0
            // pages, and no page buttons are drawn.
            PageCount = (int)Math.Ceiling(((double)Total / PageSize));
            // Every rebuild returns to the first page without running PageChangedCommand,
            // including one caused by a new Total.
            PageIndex = 1;
            ValueTxt.Text = PageIndex.ToString();
            CountTb.Text = Total.ToString();
            // When the pages fit within PageShowGroup, all of them get fixed buttons with page 1
            // selected. Later page changes only restyle these buttons through SetDefaultSelected.
            if(PageCount <= PageShowGroup)
            {
                mPagerType = PagerType.Default;
                for(int i = 0; i < PageCount; i++)
                {
                    string style = i == 0 ? "PagerButtonSelected" : "PagerButton";
                    Button btn = new Button()
                    {
                        Content = (i + 1).ToString(),
                        Padding = new Thickness(2, 0, 2, 0),
                        Margin = new Thickness(2, 0, 2, 0),
                        Style = this.FindResource(style) as Style,
                    };
                    mCurrentPagers.Add(i + 1);
                    btn.Click += Btn_Click;
                    ContentSp.Children.Add(btn);
                }
            }
            else
            {
                mPagerType = PagerType.Complex;
                RefreshComplexPager();
            }

            SetPreAndNextState();
        }

        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            string value = ValueTxt.Text;
            if (string.IsNullOrWhiteSpace(value))
            {
                return;
            }
            // Text that is not a whole number or is out of int range is ignored, as are numbers
            // outside 1..PageCount.
            int v;
            if (!int.TryParse(value, out v) || v < 1 || v > PageCount)
            {
                return;
            }
            // Confirming the page already shown still runs OnPageChanged and the command.
            PageIndex = v;
            OnPageChanged();
        }

        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            // There is no bounds check here. SetPreAndNextState disables this button on the last
            // page, and the previous button on page 1.
            PageIndex++;
            OnPageChanged();
        }

        private void PreBtn_Click(object sender, RoutedEventArgs e)
        {
            PageIndex--;
            OnPageChanged();
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The page number is read back from the clicked button's text.
            PageIndex = Convert.ToInt32(btn.Content);
            OnPageChanged();
        }

        private void SetDefaultSelected()
        {
            int count = ContentSp.Children.Count;
            if (count == 0)
            {
                return;
            }
            // In default mode, button i holds page i + 1. The button at PageIndex - 1 therefore
            // gets the selected style and focus.
            for(int i = 0; i < count; i++)
            {
                Button btn = ContentSp.Children[i] as Button;
                if (i == PageIndex - 1)
                {
                    btn.Style = this.FindResource("PagerButtonSelected") as Style;
                    btn.Focus();
                }
                else
                {
                    btn.Style = this.FindResource("PagerButton") as Style;
                }
            }
        }

        /// <summary>
        /// Button states and the page label are updated first, then the page buttons, then the text
        /// box. The command runs last and receives the new PageIndex as its parameter.
        /// </summary>
        protected virtual void OnPageChanged()
        {
            SetPreAndNextState();
            if (mPagerType == PagerType.Default)
            {
                this.SetDefaultSelected();
            }
            else
            {
                this.RefreshComplexPager();
            }

            ValueTxt.Text = PageIndex.ToString();

            if(PageChangedCommand != null)
            {
                PageChangedCommand.Execute(this.PageIndex);
            }
        }

        /// <summary>
        /// Set by Init, this decides whether a page change only restyles fixed buttons or rebuilds
        /// the sliding window.
        /// </summary>
        private PagerType mPagerType;

        private void RefreshComplexPager()
        {
            ContentSp.Children.Clear();
            mCurrentPagers.Clear();
            int showCount = PageShowGroup;
            // With PageShowGroup 5, pages 1 to 4 fall in group 1 and pages from 5 on fall in group
            // 2 or higher. Group 1 always shows pages 1 to 5 with no leading "1" button.
            int groupIndex = (int)Math.Ceiling(((PageIndex + 1) / (double)showCount));

            if (groupIndex > 1)
            {
                Button btn = new Button()
                {
                    Content = "1",
                    Padding = new Thickness(2, 0, 2, 0),
                    Margin = new Thickness(2, 0, 2, 0),
                    Style = this.FindResource("PagerButton") as Style,
                };
                btn.Click += Btn_Click;

                ContentSp.Children.Add(btn);
            }

            // This is the number of pages kept before the current one: 2 for a group of 5, which
            // puts the current page in the middle.
            int currentCenter = (int)Math.Floor((showCount - 1) / 2.0);
            // With 20 pages, a group of 5 and page 10, start is 8 and end is 12. The row then
            // reads 1 … 8 9 10 11 12 … 20.
            int start = groupIndex > 1 ? PageIndex - currentCenter : 1;
            int uncappedEnd = PageIndex + showCount - currentCenter - 1;
            int end = groupIndex > 1 ? uncappedEnd > PageCount ? PageCount : uncappedEnd : showCount;
            // Near the end, the window shifts left to keep its width. On page 19, end is capped at
            // 20, so start moves from 17 to 16.
            if (end - start < showCount - 1)
            {
                start = end - showCount + 1;
            }

            // The ellipsis appears only when pages between 1 and start are hidden. It has no Click
            // handler, so clicking it does nothing.
            if (start > 2)
            {
                Button btnMore = new Button()
                {
                    Content = "...",
                    Padding = new Thickness(2, 0, 2, 0),
                    Margin = new Thickness(2, 0, 2, 0),
                    Style = this.FindResource("PagerButton") as Style,
                };
                ContentSp.Children.Add(btnMore);
            }

            while (start <= end)
            {
                string style = PageIndex == start ? "PagerButtonSelected" : "PagerButton";
                Button btn = new Button()
                {
                    Content = start.ToString(),
                    Padding = new Thickness(2, 0, 2, 0),
                    Margin = new Thickness(2, 0, 2, 0),
                    Style = this.FindResource(style) as Style,
                };
                mCurrentPagers.Add(start + 1);
                btn.Click += Btn_Click;
                ContentSp.Children.Add(btn);
                start++;
            }


            // The trailing ellipsis and the last-page button are added only while pages beyond end
            // remain. The ellipsis is left out when end + 1 is the last page.
            if (PageCount > end && PageIndex != PageCount)
            {
                if(end+1 < PageCount)
                {
                    Button btnMore = new Button()
                    {
                        Content = "...",
                        Padding = new Thickness(2, 0, 2, 0),
                        Margin = new Thickness(2, 0, 2, 0),
                        Style = this.FindResource("PagerButton") as Style,
                    };
                    ContentSp.Children.Add(btnMore);
                }

                Button btnLast = new Button()
                {
                    Content = PageCount.ToString(),
                    Padding = new Thickness(2, 0, 2, 0),
                    Margin = new Thickness(2, 0, 2, 0),
                    Style = this.FindResource("PagerButton") as Style,
                };

                btnLast.Click += Btn_Click;
                ContentSp.Children.Add(btnLast);
            }
        }

        private void SetPreAndNextState()
        {
            // This also refreshes the current-page label, which is why both Init and OnPageChanged
            // call it.
            PageIndexTb.Text = PageIndex.ToString();
            // With no records both arrows are disabled. With a single page, the two checks below
            // disable both as well.
            if (Total == 0)
            {
                PreBtn.IsEnabled = false;
                NextBtn.IsEnabled = false;
                return;
            }
            if (PageIndex == 1)
            {
                PreBtn.IsEnabled = false;
            }
            else
            {
                PreBtn.IsEnabled = true;
            }
            if (PageIndex == PageCount)
            {
                NextBtn.IsEnabled = false;
            }
            else
            {
                NextBtn.IsEnabled = true;
            }
        }
    }
}

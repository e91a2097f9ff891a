/*
 * Shows the length that CommonHelper.GetUnicodeLength reports for Text in a template TextBlock
 * named indicator. The number is gray while it lies between Min and Max and red outside that
 * range. Text changes run the callback, and OnApplyTemplate runs it once the TextBlock is found.
 * Min and Max are read only when the callback runs.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using EvroVo.Common.Utils;
using System.Windows.Media;

namespace EvroVo.Controls
{
    public class TwoTextByteLengthIndicator : Control
    {
        private TextBlock innerTextByteLengthIndicator;
        /// <summary>
        /// Static and shared by all instances, as in TextByteLengthIndicator.
        /// </summary>
        private static Brush normalBrush = new SolidColorBrush(Color.FromRgb(51, 51, 51));
        private static Brush warningBrush = new SolidColorBrush(Colors.Red);
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register("Min", typeof(int), typeof(TwoTextByteLengthIndicator), new PropertyMetadata(0));

        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Max", typeof(int), typeof(TwoTextByteLengthIndicator), new PropertyMetadata(0));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(nameof(Text), typeof(string), typeof(TwoTextByteLengthIndicator), new PropertyMetadata(string.Empty, OnTextChangedCallback));

        static TwoTextByteLengthIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TwoTextByteLengthIndicator), new FrameworkPropertyMetadata(typeof(TwoTextByteLengthIndicator)));
        }

        public int Min
        {
            get { return (int)this.GetValue(MinProperty); }
            set { this.SetValue(MinProperty, value); }
        }

        public int Max
        {
            get { return (int)this.GetValue(MaxProperty); }
            set { this.SetValue(MaxProperty, value); }
        }

        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.innerTextByteLengthIndicator = this.GetTemplateChild("indicator") as TextBlock;
            // The callback ignores its event args, so empty ones are enough to draw the initial
            // count.
            OnTextChangedCallback(this, new DependencyPropertyChangedEventArgs());
        }

        private static void OnTextChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = d as TwoTextByteLengthIndicator;

            // Nothing is measured until the template supplies the TextBlock, so calls before
            // OnApplyTemplate do nothing.
            if (indicator.innerTextByteLengthIndicator != null)
            {
                int length = CommonHelper.GetUnicodeLength(indicator.Text);
                indicator.innerTextByteLengthIndicator.Text = Convert.ToString(length);
                // Both bounds are inclusive: with Min 2 and Max 10, lengths 1 and 11 are red while
                // 2 through 10 are gray. With both left at 0, any length above 0 is red.
                if (length < indicator.Min)
                {
                    indicator.innerTextByteLengthIndicator.Foreground = warningBrush;
                }
                else if (length > indicator.Max)
                {
                    indicator.innerTextByteLengthIndicator.Foreground = warningBrush;
                }
                else
                {
                    indicator.innerTextByteLengthIndicator.Foreground = normalBrush;
                }
            }
        }

    }
}

/*
 * Shows the length that CommonHelper reports for Text in a template TextBlock named indicator, and
 * turns it red when the length exceeds WarningByteLength. IgnoreWildcard chooses which helper
 * measures the text. Changes to Text or IgnoreWildcard run the shared callback. OnApplyTemplate
 * runs it once more, because earlier calls found no TextBlock to write to.
 */
using EvroVo.Common.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EvroVo.Controls
{
    public class TextByteLengthIndicator : Control
    {
        private TextBlock innerTextByteLengthIndicator;
        /// <summary>
        /// Both brushes are shared by every instance: normalBrush is a dark gray and warningBrush
        /// is red.
        /// </summary>
        private static Brush normalBrush = new SolidColorBrush(Color.FromRgb(51, 51, 51));
        private static Brush warningBrush = new SolidColorBrush(Colors.Red);

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof (string), typeof (TextByteLengthIndicator),
                new PropertyMetadata(string.Empty,OnTextChangedCallback));

        public static readonly DependencyProperty WarningByteLengthProperty =
            DependencyProperty.Register("WarningByteLength", typeof(int), typeof(TextByteLengthIndicator),
                new PropertyMetadata(0));
        public static readonly DependencyProperty IgnoreWildcardProperty =
            DependencyProperty.Register("IgnoreWildcard", typeof(bool), typeof(TextByteLengthIndicator),
                new PropertyMetadata(false, OnTextChangedCallback));




        static TextByteLengthIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (TextByteLengthIndicator), new FrameworkPropertyMetadata(typeof (TextByteLengthIndicator)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.innerTextByteLengthIndicator = this.GetTemplateChild("indicator") as TextBlock;
            // Called with empty event args, which the callback never reads; it works only from the
            // control's current properties.
            OnTextChangedCallback(this, new DependencyPropertyChangedEventArgs());
        }

        public string Text
        {
            get { return (string) this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        public int WarningByteLength
        {
            get { return (int) this.GetValue(WarningByteLengthProperty); }
            set { this.SetValue(WarningByteLengthProperty, value); }
        }

        public bool IgnoreWildcard
        {
            get { return (bool)this.GetValue(IgnoreWildcardProperty); }
            set { this.SetValue(IgnoreWildcardProperty, value); }
        }

        private static void OnTextChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = d as TextByteLengthIndicator;
            // The length is computed even before a template is applied, but it is shown only once
            // innerTextByteLengthIndicator exists.
            int length = indicator.IgnoreWildcard
                ? CommonHelper.GetUnicodeLengthWithoutWildcard(indicator.Text)
                : CommonHelper.GetUnicodeLength(indicator.Text);
            if (indicator.innerTextByteLengthIndicator != null)
            {
                indicator.innerTextByteLengthIndicator.Text = Convert.ToString(length);
                // The limit itself is allowed: with WarningByteLength 10, a length of 10 is gray
                // and 11 is red. With the default of 0, any length above 0 is red.
                if (length > indicator.WarningByteLength)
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

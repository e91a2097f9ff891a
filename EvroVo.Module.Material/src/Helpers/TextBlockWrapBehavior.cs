/*
 * Hard-wraps a TextBlock's text by inserting newline characters wherever the summed width of
 * individually measured characters reaches the block's ActualWidth. It reruns when the width
 * changes and when the attached FormartText property changes on the same block; detaching removes
 * both subscriptions. When the block has inlines, such as the runs built by
 * TextBlockWildcardExtend, each Run is rewrapped in place. Otherwise the plain Text is rewrapped
 * and assigned back.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Interactivity;

namespace EvroVo.Module.Material.Helpers
{
    public class TextBlockWrapBehavior : Behavior<TextBlock>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SizeChanged += TargertSizeChangeHandle;
            // An attached property raises no CLR change event, so the descriptor's value-changed
            // hook is used instead. OnDetaching removes the handler through the same descriptor,
            // which otherwise keeps it referenced.
            DependencyPropertyDescriptor.FromProperty(TextBlockWildcardExtend.FormartTextProperty,typeof(TextBlockWildcardExtend))
                .AddValueChanged(AssociatedObject,TargertTextChangeHandle);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.SizeChanged -= TargertSizeChangeHandle;
            DependencyPropertyDescriptor.FromProperty(TextBlockWildcardExtend.FormartTextProperty,typeof(TextBlockWildcardExtend))
                .RemoveValueChanged(AssociatedObject,TargertTextChangeHandle);
            base.OnDetaching();
        }

        private void TargertSizeChangeHandle(object sender, SizeChangedEventArgs e)
        {
            // Height-only changes are skipped, since the wrap points depend only on width.
            if (e.NewSize.Width != e.PreviousSize.Width)
            {
                WordWrap(AssociatedObject.Text, AssociatedObject);
            }
        }

        private void TargertTextChangeHandle(object sender, EventArgs e)
        {
            WordWrap(AssociatedObject.Text, AssociatedObject);
        }

        private Size MeasureString(TextBlock tt, string candidate)
        {
            // Each character is measured on its own with the block's font, so spacing between
            // character pairs is not counted.
            var formattedText = new FormattedText(candidate,System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,new Typeface(tt.FontFamily, tt.FontStyle, tt.FontWeight, tt.FontStretch), tt.FontSize, Brushes.Black, new NumberSubstitution());
            return new Size(formattedText.Width, formattedText.Height);

        }

        public void WordWrap(string text, TextBlock tb)
        {
            // This returns early before layout has given the block a width, and when there is no
            // text.
            if (string.IsNullOrEmpty(text) || tb == null || double.IsNaN(tb.ActualWidth) || tb.ActualWidth == 0)
            {
                return;
            }
            lock (this)
            {
                StringBuilder result = new StringBuilder();
                // Wraps against ActualWidth, the width that layout gave the label.
                double width = tb.ActualWidth;
                // The running width is shared across all runs, so each run continues on the line
                // where the previous one ended.
                double length = 0;

                if (tb.Inlines != null && tb.Inlines.Count > 0)
                {
                    for (int x = 0; x < tb.Inlines.Count; x++)
                    {
                        var inl=tb.Inlines.ElementAt(x);
                        // Inlines that aren't a Run are skipped and don't reset the running width.
                        if (inl is Run)
                        {
                            var line = (inl as Run).Text;
                            StringBuilder tempResult = new StringBuilder();
                            foreach(char c in line)
                            {
                                // Existing newlines are dropped, so text that was already wrapped
                                // by an earlier call is rewrapped from scratch instead of
                                // collecting extra breaks.
                                if (c=='\n')
                                {
                                    continue;
                                }
                                var chLenth = MeasureString(tb, c.ToString()).Width;

                                length = length + chLenth;
                                // Example: at width 30 with characters 10 wide, "abcd" reaches 30
                                // at "c", which meets >=, giving "ab\ncd". The plain-text branch
                                // uses > instead and gives "abc\nd".
                                if (length >= width)
                                {
                                    tempResult.Append("\n");
                                    // The new line starts with the width of the character that
                                    // moved onto it.
                                    length = chLenth;
                                }
                                tempResult.Append(c);
                            }
                            (inl as Run).Text=tempResult.ToString();
                        }
                    }
                }
                else
                {
                    foreach (char c in text)
                    {
                        if (c=='\n')
                        {
                            continue;
                        }
                        var chLenth = MeasureString(tb, c.ToString()).Width;
                        length = length + chLenth;
                        if (length > width)
                        {
                            result.Append("\n");
                            length = chLenth;
                        }
                        result.Append(c);
                    }
                    // Writing Text does not change FormartText, so this assignment does not
                    // trigger TargertTextChangeHandle again.
                    tb.Text = result.ToString();
                }
            }
        }
    }
}

/*
 * Splits a string into plain and highlighted segments and shows the highlighted ones in red inside
 * a TextBlock. TextRender rebuilds its inlines whenever Text or RedTexts is replaced.
 * TextHintParser starts from one plain segment and goes tag by tag. For each tag it cuts every
 * still-plain segment around exact, non-overlapping, left-to-right matches, so earlier tags take
 * precedence over later ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace EvroVo.Controls
{
    public class TextRender : TextBlock
    {
        #region 属性

        /// <summary>
        /// Both properties share one callback. Assigning a new RedTexts collection re-renders, but
        /// changing the contents of the same instance does not.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextRender),
            new PropertyMetadata("", OnTextsChangedCallback));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty RedTextsProperty = DependencyProperty.Register("RedTexts", typeof(IEnumerable<string>), typeof(TextRender),
            new PropertyMetadata(null, OnTextsChangedCallback));

        public IEnumerable<string> RedTexts
        {
            get { return (IEnumerable<string>)GetValue(RedTextsProperty); }
            set { SetValue(RedTextsProperty, value); }
        }

        #endregion
        static TextRender()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextRender), new FrameworkPropertyMetadata(typeof(TextRender)));
        }
        public static void OnTextsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as TextRender;
            control.RenderRedText();
        }

        /// <summary>
        /// reload hints
        /// </summary>
        private void RenderRedText()
        {
            try
            {
                // Clearing first makes each render replace the old runs rather than append to
                // them. If parsing throws, the exception is only logged.
                Inlines.Clear();
                var runs = TextHintParser.Parse(Text, RedTexts);
                if (runs == null) return;
                foreach (var run in runs)
                {
                    var tb = new Run() { Text = run.Text };
                    if (run.IsHint)
                        tb.Foreground = Brushes.Red;
                    Inlines.Add(tb);
                }
            }
            catch (Exception ex)
            {
                Common.Utils.CommonHelper.WriteLog("Exception:{0}\n{1}", ex.Message, ex.ToString());
            }
        }
    }
    /// <summary>
    /// 切分后的文本行
    /// </summary>
    public class SplitRun
    {
        /// <summary>
        /// 是否需要高亮显示
        /// </summary>
        public bool IsHint { get; set; }

        /// <summary>
        /// 文本内容
        /// </summary>
        public string Text { get; set; }
    }
    public static class TextHintParser
    {
        /// <summary>
        /// With no tags the result is this single segment, even for an empty or null source. With
        /// at least one tag, an empty or null source gives an empty list.
        /// </summary>
        public static List<SplitRun> Parse(string source, IEnumerable<string> tags)
        {
            return parse(new List<SplitRun> { new SplitRun { Text = source } }, tags);
        }

        private static List<SplitRun> parse(List<SplitRun> source, IEnumerable<string> tags)
        {
            var result = source;
            if(tags==null) return result;
            foreach (var tag in tags)
            {
                // Each pass splits the previous pass's output. For tags "abc" then "bc" on "abc",
                // the first pass yields hint "abc" and the second finds no plain text left to
                // split.
                result = SplitByTag(result, tag);
            }
            return result;
        }

        private static List<SplitRun> SplitByTag(List<SplitRun> source, string tag)
        {
            var runs = new List<SplitRun>();
            foreach (var run in source)
            {
                if (run.IsHint)
                {
                    runs.Add(run);
                    continue;
                }
                runs.AddRange(strSplit(run.Text, tag));
            }
            return runs;
        }

        /// <summary>
        /// After a partial match fails, the scan restarts one character after startIdx, so a match
        /// that begins inside the failed one is still found. lastEndIdx is where the last match
        /// ended and where pending plain text starts. Characters compare case-sensitively.
        /// </summary>
        private static List<SplitRun> strSplit(string source, string tag)
        {
            if (string.IsNullOrEmpty(source)) return new List<SplitRun>();
            if (string.IsNullOrEmpty(tag)) return new List<SplitRun> { new SplitRun { Text = source } };
            var result = new List<SplitRun>();
            var s = source.ToArray();
            var t = tag.ToArray();
            int i = 0;
            int j = 0;
            int startIdx = -1;
            int lastEndIdx = 0;
            do
            {
                if (s[i] == t[j])
                {
                    if (startIdx < 0) startIdx = i;
                    i++;
                    j++;
                }
                else
                {
                    if (startIdx == -1) i++;
                    else
                    {
                        i = startIdx + 1;
                        startIdx = -1;
                    }
                    j = 0;
                }
                // For "abcab" and tag "ab", the first match ends at i=2 with startIdx 0 equal to
                // lastEndIdx, so only the hint is added. The second match starts at 3, so "c" is
                // emitted first, giving hint "ab", "c", hint "ab".
                if (j == t.Length)
                {
                    if (startIdx > lastEndIdx)
                    {
                        result.Add(new SplitRun
                        {
                            IsHint = false,
                            Text = source.Substring(lastEndIdx, startIdx - lastEndIdx)
                        });
                    }
                    result.Add(new SplitRun
                    {
                        IsHint = true,
                        Text = tag
                    });
                    startIdx = i;
                    lastEndIdx = i;
                    j = 0;
                }
            } while (i != s.Length);
            // Remaining text becomes one plain segment, including an unfinished partial match such
            // as the "a" of "xa" against "ab".
            if (lastEndIdx < source.Length)
            {
                result.Add(new SplitRun
                {
                    IsHint = false,
                    Text = source.Substring(lastEndIdx, source.Length - lastEndIdx)
                });
            }
            return result;
        }
    }
}

/*
 * Defines an attached string property that rebuilds a TextBlock's inlines whenever the property is
 * set. Text inside a brace pair is shown in red with the braces dropped. The change handler walks
 * the string with FindWildcardPos and emits a plain run for the text before each pair and a red
 * run for its contents. It then adds a final run for whatever is left. A null value just clears
 * the inlines, and TextBlockWrapBehavior listens to this property to rewrap.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace EvroVo.Module.Material.Helpers
{
    public class TextBlockWildcardExtend : DependencyObject
    {
        public static readonly DependencyProperty FormartTextProperty = DependencyProperty.RegisterAttached("FormartText", typeof(string), typeof(TextBlockWildcardExtend),new PropertyMetadata(null, new PropertyChangedCallback(OnFormartTextChanged)));

        public static string GetFormartText(DependencyObject obj)
        {
            return (string)obj.GetValue(FormartTextProperty);
        }

        public static void SetFormartText(DependencyObject obj, string value)
        {
            obj.SetValue(FormartTextProperty, value);
        }

        private static void OnFormartTextChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            if (s is TextBlock textBlock)
            {
                SolidColorBrush redBrush = new SolidColorBrush(Colors.Red);
                textBlock.Inlines.Clear();
                if (e.NewValue is string)
                {
                    if (e.NewValue != null)
                    {
                        string text = e.NewValue as string;
                        var start = 0;
                        Tuple<int,int> matchRes=null;
                        do
                        {
                            matchRes = FindWildcardPos(text, start);
                            if(matchRes.Item1>=0&&matchRes.Item2>=0)
                            {
                                // Example: for "a{bc}d" the match is (1,4), so this emits "a" and
                                // then a red "bc" (Substring(2, 2)). Start moves to 5, the next
                                // search finds no "{", and the remaining "d" is emitted plain.
                                textBlock.Inlines.Add(new Run { Text = text.Substring(start, matchRes.Item1-start) });
                                // With nested braces such as "{x{y}z}", the red run is "x{y}z";
                                // the inner braces are kept and not colored separately.
                                textBlock.Inlines.Add(new Run { Text = text.Substring(matchRes.Item1+1, matchRes.Item2- matchRes.Item1-1), Foreground = redBrush });
                            } else{
                                textBlock.Inlines.Add(new Run { Text = text.Substring(start) });
                            }
                            // A "{" without a matching "}" returns (pos,-1). The else branch then
                            // emits the rest of the text, including that "{", and the loop ends.
                            start = matchRes.Item2 + 1;
                        } while (matchRes.Item1 >= 0 && matchRes.Item2 >= 0);
                    }
                }
            }
        }

        /// <summary>
        /// Returns (-1,-1) when there is no "{" at or after beginPos, and (begin,-1) when the "{"
        /// it finds is never closed.
        /// </summary>
        static Tuple<int, int> FindWildcardPos(string str, int beginPos = 0)
        {
            var wildcardBeginPos = -1;
            var wildcardEndPos = -1;
            wildcardBeginPos = str.IndexOf('{', beginPos);
            if (wildcardBeginPos >= 0)
            {
                // Counts the "{" characters opened after the first one. A "}" closes the outer
                // pair only when this count is zero.
                var middleBlocks = 0;
                for(var x=wildcardBeginPos+1;x<str.Length;x++)
                {
                    if (str[x]=='{')
                    {
                        middleBlocks++;
                    }
                    if (str[x]=='}')
                    {
                        if (middleBlocks>0)
                        {
                            middleBlocks--;
                        }
                        else
                        {
                            wildcardEndPos = x;
                            break;
                        }
                    }
                }
            }

            return new Tuple<int, int>(wildcardBeginPos, wildcardEndPos);
        }
    }
}

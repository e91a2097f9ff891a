/*
 * Extends the AvalonEdit editor with a bindable TextExt string kept in step with the document, a
 * LineCountExt mirror, and limits on line count and per-line length. Text set through TextExt is
 * copied into the document. Each document change passes through OnTextChanged, which enforces the
 * limits, rewrites the document when they are exceeded and copies the result back to TextExt.
 */
using System;
using System.Text;
using ICSharpCode.AvalonEdit;
using System.Windows;
using EvroVo.Common.Utils;
using ICSharpCode.AvalonEdit.Document;
using System.Windows.Input;

namespace EvroVo.Controls
{
    public class TextEditorExt : TextEditor
    {
        public static readonly DependencyProperty LineCountExtProperty = DependencyProperty.Register("LineCountExt", typeof(int), typeof(TextEditorExt), new PropertyMetadata(0));
        public static readonly DependencyProperty TextExtProperty = DependencyProperty.Register("TextExt", typeof(string), typeof(TextEditorExt), new PropertyMetadata("", new PropertyChangedCallback(OnTextExtChanged)));
        public static readonly DependencyProperty MaxTextLengthProperty = DependencyProperty.Register("MaxTextLength", typeof(int), typeof(TextEditorExt), new PropertyMetadata(0));
        public static readonly DependencyProperty MaxLineCountProperty = DependencyProperty.Register("MaxLineCount", typeof(int), typeof(TextEditorExt), new PropertyMetadata(0));
        /// <summary>
        /// Set as the last step of the constructor; OnTextChanged does nothing until then, so
        /// changes raised during construction are neither mirrored nor limited.
        /// </summary>
        private bool isInit = false;

        public int LineCountExt
        {
            get { return (int)GetValue(LineCountExtProperty); }
            set { SetValue(LineCountExtProperty, value); }
        }

        public string TextExt
        {
            get { return (string)GetValue(TextExtProperty); }
            set { SetValue(TextExtProperty, value); }
        }

        public int MaxTextLength
        {
            get { return (int)GetValue(MaxTextLengthProperty); }
            set { SetValue(MaxTextLengthProperty, value); }
        }

        //最大输入的行数，超出的就不能回车了
        public int MaxLineCount
        {
            get { return (int)GetValue(MaxLineCountProperty); }
            set { SetValue(MaxLineCountProperty, value); }
        }

        public TextEditorExt()
        {
            this.LostFocus += this.TextEditorExt_LostFocus;
            this.PreviewKeyDown += OnPreviewKeyDown;
            isInit = true;
        }
        public static void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextEditorExt editor = sender as TextEditorExt;
                // Enter is blocked only at exactly the limit; pasted or bound text that goes past
                // it is trimmed later in OnTextChanged.
                if (editor.MaxLineCount > 0 && editor.LineCount == editor.MaxLineCount)
                {
                    e.Handled = true;
                }
            }
        }

        private static void OnTextExtChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != e.OldValue)
            {
                TextEditorExt txt = (TextEditorExt)d;
                string str = e.NewValue as string;

                // Skipping a document that already matches avoids rewriting it when OnTextChanged
                // has just copied the same text into TextExt. Null becomes an empty document.
                if (txt.Document.Text != str)
                {
                    txt.Document.Text = str ?? "";
                }
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (isInit)
            {
                this.LineCountExt = this.Document.LineCount;
                //仅使用行数控制
                if (this.MaxLineCount > 0 && this.LineCountExt > this.MaxLineCount)
                {
                    // Lines are split on "\r\n" only, so trimming happens only when that split
                    // also finds more lines than MaxLineCount.
                    string[] lineStrArry = this.Document.Text.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                    if (lineStrArry != null && lineStrArry.Length > this.MaxLineCount)
                    {
                        StringBuilder sb = new StringBuilder();
                        for (int i = 0; i < this.MaxLineCount; i++)
                        {
                            // Keeps the first MaxLineCount lines and then drops the final
                            // separator: with MaxLineCount 2, "a\r\nb\r\nc" becomes "a\r\nb\r\n"
                            // and then "a\r\nb".
                            sb.AppendFormat("{0}\r\n", lineStrArry[i]);
                        }
                        string resultStr = sb.ToString();
                        // Writing Document.Text raises another text change that runs this method
                        // on the trimmed text, so this pass returns instead of also applying the
                        // length check.
                        this.TextExt = this.Document.Text = resultStr.Substring(0, resultStr.Length - 2);
                        return;
                    }
                }
                if (this.MaxTextLength > 0)
                {
                    bool isOut = false;
                    string[] arry = this.Document.Text.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                    if (arry != null && arry.Length > 0)
                    {
                        for (int i = 0; i < arry.Length; i++)
                        {
                            // Whitespace-only lines are never cut. Any other line whose
                            // GetUnicodeLength exceeds MaxTextLength is shortened with
                            // CutUnicodeStr, and isOut records that the text must be rebuilt.
                            if (!string.IsNullOrWhiteSpace(arry[i]) && this.MaxTextLength < CommonHelper.GetUnicodeLength(arry[i]))
                            {
                                isOut = true;
                                arry[i] = CommonHelper.CutUnicodeStr(arry[i], this.MaxTextLength);
                            }
                        }
                        if (isOut)
                        {
                            int currentSelectionStart = this.SelectionStart;
                            StringBuilder sb = new StringBuilder();
                            foreach (string str in arry)
                            {
                                sb.AppendFormat("{0}\r\n", str);
                            }
                            string resultStr = sb.ToString();
                            this.TextExt = this.Document.Text = resultStr.Substring(0, resultStr.Length - 2);
                            // Replacing the whole text can move the caret; it is put back at its
                            // old offset only when it ended up past that offset.
                            if (this.SelectionStart > currentSelectionStart)
                            {
                                this.SelectionStart = currentSelectionStart;
                            }
                            return;
                        }
                    }
                }
                //update textext
                if (TextExt != this.Document.Text)
                {
                    this.TextExt = this.Document.Text;
                }

            }

            

        }

        private void TextEditorExt_LostFocus(object sender, RoutedEventArgs e)
        {
            // Setting Text here runs OnTextChanged again, so the trimmed text also passes the
            // limits and reaches TextExt; a null result from TrimSpace is stored as empty.
            this.Text = CommonHelper.TrimSpace(this.Text) ?? "";
        }
    }
}

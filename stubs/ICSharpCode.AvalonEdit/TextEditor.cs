// Stand-in for AvalonEdit's TextEditor (not served): a plain multi-line text box whose text lives in
// its Document, with OnTextChanged(EventArgs) raised on every change.
using System;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : TextBox
    {
        public TextEditor()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            Document = new TextDocument(this);
        }

        public TextDocument Document { get; }

        /// <summary>
        /// Lines of the document (not of the wrapped display).
        /// </summary>
        public new int LineCount => Document.LineCount;

        protected sealed override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            OnTextChanged((EventArgs)e);
        }

        protected virtual void OnTextChanged(EventArgs e)
        {
        }
    }
}

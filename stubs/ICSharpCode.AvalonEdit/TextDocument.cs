// Stand-in for AvalonEdit's TextDocument (not served): the text of a TextEditor and its line count.
namespace ICSharpCode.AvalonEdit.Document
{
    public sealed class TextDocument
    {
        private readonly TextEditor editor;

        internal TextDocument(TextEditor editor)
        {
            this.editor = editor;
        }

        public string Text
        {
            get { return editor.Text; }
            set { editor.Text = value; }
        }

        /// <summary>
        /// Lines split at "\r\n", "\n" or "\r"; an empty document has one line.
        /// </summary>
        public int LineCount
        {
            get
            {
                var text = Text ?? "";
                int count = 1;
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == '\n' || (text[i] == '\r' && (i + 1 == text.Length || text[i + 1] != '\n')))
                    {
                        count++;
                    }
                }
                return count;
            }
        }
    }
}

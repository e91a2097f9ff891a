/*
 * Exposes two shared commands, each created on first access, that act on a TextBox passed as the
 * command parameter. One wraps the current selection in braces and the other empties the text.
 * Both refocus the box, and any parameter that isn't a TextBox is ignored.
 */
using Prism.Commands;
using System.Windows.Controls;

namespace EvroVo.Module.Material.Helpers
{
    public static class CommonCommands
    {
        private static DelegateCommand<object> insertWildcardsCommand;
        private static DelegateCommand<object> clearCommand;

        public static DelegateCommand<object> InsertWildcardsCommand
        {
            get
            {
                if (insertWildcardsCommand is null)
                    insertWildcardsCommand = new DelegateCommand<object>(InsertWildcards);
                return insertWildcardsCommand;
            }
        }

        public static DelegateCommand<object> ClearCommand
        {
            get
            {
                if (clearCommand is null)
                    clearCommand = new DelegateCommand<object>(ClearText);
                return clearCommand;
            }
        }

        private static void InsertWildcards(object tb)
        {
            if (tb is TextBox textBox)
            {
                // The caret target is captured before Text is replaced, because replacing the text
                // can move the selection. For example, with "abcdef" and "cd" selected (start 2,
                // length 2), the result is "ab{cd}ef" and the caret lands at 6, just after the
                // "}".
                int oldStart = textBox.SelectionStart + textBox.SelectionLength + 2;
                var text = textBox.Text;
                text = text.Insert(textBox.SelectionStart, "{");
                // The +1 accounts for the "{" already inserted in front of the selection.
                text = text.Insert(textBox.SelectionStart + textBox.SelectionLength + 1, "}");
                textBox.Text = text;
                textBox.Focus();
                textBox.SelectionStart = oldStart;
            }
        }

        private static void ClearText(object tb)
        {
            if (tb is TextBox textBox)
            {
                textBox.Text = string.Empty;
                textBox.Focus();
            }
        }
    }
}

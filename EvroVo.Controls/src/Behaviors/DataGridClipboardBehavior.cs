/*
 * Binds the grid's Copy, Cut and Paste application commands to handlers that store the selected
 * rows under FormatKey through ClipboardHelper. On paste, the stored data goes to one of two bound
 * commands. Cut removes nothing from the grid: it only sets isCutParse, so the next paste goes to
 * CutPasteCommand, which is left to act on the cut rows. Every handler marks its routed event
 * handled, so these commands stop at this grid.
 */
using EvroVo.Common.Utils;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace EvroVo.Controls.Behaviors
{
    /// <summary>
    /// Copy, cut and paste of a grid's selected rows through the clipboard format FormatKey. A
    /// paste after a cut runs CutPasteCommand, any other paste PasteCommand, with the clipboard data.
    /// </summary>
    public class DataGridClipboardBehavior : Behavior<DataGrid>
    {
        public static readonly DependencyProperty PasteCommandProperty =
            DependencyProperty.Register("PasteCommand", typeof(ICommand), typeof(DataGridClipboardBehavior));

        public static readonly DependencyProperty CutPasteCommandProperty =
            DependencyProperty.Register("CutPasteCommand", typeof(ICommand), typeof(DataGridClipboardBehavior));

        /// <summary>
        /// Kept so OnDetaching removes the very bindings OnAttached added.
        /// </summary>
        private CommandBinding copyBinding;
        private CommandBinding cutBinding;
        private CommandBinding pasteBinding;

        /// <summary>
        /// Set by a cut, cleared by a copy or a paste.
        /// </summary>
        protected bool isCutParse;

        public string FormatKey { get; set; }

        public ICommand PasteCommand
        {
            get { return (ICommand)GetValue(PasteCommandProperty); }
            set { SetValue(PasteCommandProperty, value); }
        }

        public ICommand CutPasteCommand
        {
            get { return (ICommand)GetValue(CutPasteCommandProperty); }
            set { SetValue(CutPasteCommandProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            copyBinding = new CommandBinding(ApplicationCommands.Copy, CopyCommandExecuted, CopyCommandCanExecute);
            cutBinding = new CommandBinding(ApplicationCommands.Cut, CutCommandExecuted, CutCommandCanExecute);
            pasteBinding = new CommandBinding(ApplicationCommands.Paste, PasteCommandExecuted, PasteCommandCanExecute);
            AssociatedObject.CommandBindings.Add(copyBinding);
            AssociatedObject.CommandBindings.Add(cutBinding);
            AssociatedObject.CommandBindings.Add(pasteBinding);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.CommandBindings.Remove(copyBinding);
            AssociatedObject.CommandBindings.Remove(cutBinding);
            AssociatedObject.CommandBindings.Remove(pasteBinding);
        }

        protected virtual void CopyCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            isCutParse = false;
            ClipboardHelper.Clear();
            // CanExecute already blocks an empty selection; an execution with no rows still runs
            // ClipboardHelper.Clear and stores nothing.
            if (AssociatedObject.SelectedItems != null && AssociatedObject.SelectedItems.Count > 0)
            {
                // ToList takes the rows selected at this moment, in selection order.
                ClipboardHelper.SetData(FormatKey, AssociatedObject.SelectedItems.Cast<object>().ToList());
            }
            e.Handled = true;
        }

        protected virtual void CopyCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AssociatedObject.SelectedItems != null && AssociatedObject.SelectedItems.Count > 0;
            e.Handled = true;
        }

        protected virtual void CutCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            CopyCommandExecuted(target, e);
            // Set after the copy, because CopyCommandExecuted resets the flag.
            isCutParse = true;
        }

        protected virtual void CutCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AssociatedObject.SelectedItems != null && AssociatedObject.SelectedItems.Count > 0;
            e.Handled = true;
        }

        protected virtual void PasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            var data = ClipboardHelper.GetData(FormatKey);
            // The flag belongs to this behavior, so rows cut in one grid and pasted into another
            // reach the other grid's PasteCommand.
            if (isCutParse && CutPasteCommand != null)
            {
                CutPasteCommand.Execute(data);
            }
            else if (!isCutParse && PasteCommand != null)
            {
                PasteCommand.Execute(data);
            }
            // Cleared even when no command ran: after a cut, the first paste goes to
            // CutPasteCommand and a second paste of the same data goes to PasteCommand.
            isCutParse = false;
            e.Handled = true;
        }

        protected virtual void PasteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            // Paste is offered only while the clipboard holds data in this grid's format, whether
            // or not the last action was a cut.
            e.CanExecute = !string.IsNullOrEmpty(FormatKey) && ClipboardHelper.ContainsData(FormatKey);
            e.Handled = true;
        }
    }
}

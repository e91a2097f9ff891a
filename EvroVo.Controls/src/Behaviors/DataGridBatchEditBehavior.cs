/*
 * Adds spreadsheet-style batch editing to a WPF DataGrid. When the behavior is attached, it adds
 * command bindings for Copy, Cut, Paste, Delete and Undo, plus handlers for focus, row headers and
 * keys. Copy and paste are handed to the bindable CopyCommand and PasteCommand, while cut, delete
 * and undo act on the items directly through dynamic calls. Those calls need ItemsSource to expose
 * a Service object with IsGroup, Undo and IsCanUndo, and each row item to expose Empty; a missing
 * member throws at run time. Batch edits set Service.IsGroup to true before the changes and back
 * to false after them.
 */
using EvroVo.Common.Utils;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace EvroVo.Controls.Behaviors
{
    public class DataGridBatchEditBehavior : Behavior<DataGrid>
    {
        /// <summary>
        /// Copy and Cut execute this command with the grid's SelectedItems collection itself, and
        /// only when at least one row is selected.
        /// </summary>
        public static readonly DependencyProperty CopyCommandProperty =
            DependencyProperty.Register("CopyCommand", typeof(ICommand), typeof(DataGridBatchEditBehavior));

        /// <summary>
        /// Paste executes this command with a PasteParam holding the selection and the clipboard
        /// text; when it is null, paste changes nothing.
        /// </summary>
        public static readonly DependencyProperty PasteCommandProperty =
            DependencyProperty.Register("PasteCommand", typeof(ICommand), typeof(DataGridBatchEditBehavior));

        public ICommand CopyCommand
        {
            get { return (ICommand)GetValue(CopyCommandProperty); }
            set { SetValue(CopyCommandProperty, value); }
        }

        public ICommand PasteCommand
        {
            get { return (ICommand)GetValue(PasteCommandProperty); }
            set { SetValue(PasteCommandProperty, value); }
        }

        private bool isCutParse = false;

        protected override void OnAttached()
        {
            base.OnAttached();

            // 注册文本粘贴的路由事件
            CommandBinding copyBinding = new CommandBinding(ApplicationCommands.Copy, CopyCommandExecuted, CopyCommandCanExecute);
            // Each binding's CanExecute handler sets Handled, so these commands stop routing at
            // the grid instead of bubbling to its ancestors.
            AssociatedObject.CommandBindings.Add(copyBinding);

            CommandBinding cutBinding = new CommandBinding(ApplicationCommands.Cut, CutCommandExecuted, CutCommandCanExecute);
            AssociatedObject.CommandBindings.Add(cutBinding);

            CommandBinding pasteBinding = new CommandBinding(ApplicationCommands.Paste, PasteCommandExecuted, PasteCommandCanExecute);
            AssociatedObject.CommandBindings.Add(pasteBinding);

            CommandBinding deleteBinding = new CommandBinding(ApplicationCommands.Delete, DeleteCommandExecuted, DeleteCommandCanExecute);
            AssociatedObject.CommandBindings.Add(deleteBinding);

            CommandBinding undoBinding = new CommandBinding(ApplicationCommands.Undo, UndoCommandExecuted, UndoCommandCanExecute);
            AssociatedObject.CommandBindings.Add(undoBinding);

            // The grid takes keyboard focus on click and before its context menu opens, so that
            // shortcuts and menu commands route to these bindings.
            AssociatedObject.MouseLeftButtonDown += SetFocus;
            AssociatedObject.ContextMenuOpening += (s, e) =>
            {
                this.AssociatedObject.Focus();
            };
            AssociatedObject.LoadingRow += OnLoadingRow;
            AssociatedObject.PreviewKeyDown += OnPreviewKeyDown;
        }

        private void SetFocus(object sender, MouseButtonEventArgs e)
        {
            if (!AssociatedObject.IsFocused)
            {
                AssociatedObject.Focus();
            }
        }

        public static void OnLoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row gets the header 1 and the tenth row gets
            // 10.
            e.Row.Header = e.Row.GetIndex() + 1;
        }

        public static void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Pressing Enter on the last item appends a new default instance. For example, with 5
            // items and the current item at index 4, a new element is added to the source list.
            if (e.Key == Key.Return)
            {
                DataGrid dg = sender as DataGrid;
                // With no current item, IndexOf returns -1, so this only matches an empty grid
                // whose Count - 1 is also -1.
                if (dg.Items.IndexOf(dg.CurrentItem) == (dg.Items.Count - 1))
                {
                    IList items = dg.ItemsSource as IList;
                    if (items != null)
                    {
                        // The element type is read from the list's own generic arguments, so a
                        // List<T> works. A list class that is not itself generic yields an empty
                        // array, and nothing is added.
                        var genType = items.GetType().GetGenericArguments();
                        if (genType != null && genType.Length > 0)
                        {
                            var patientType = genType[0];
                            // Activator.CreateInstance needs the element type to have a public
                            // parameterless constructor.
                            dynamic newInstance = Activator.CreateInstance(patientType);
                            items.Add(newInstance);
                        }
                    }
                }
            }
            // Up and Down move focus from the element that raised the key. Handled is left false,
            // so the grid still receives the key afterwards.
            if (e.Key == Key.Up)
            {
                UIElement uIElement = e.OriginalSource as UIElement;
                uIElement?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
            }

            if (e.Key == Key.Down)
            {
                UIElement uIElement = e.OriginalSource as UIElement;
                uIElement?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
            }
        }

        private void CopyCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            isCutParse = false;
            // The clipboard is cleared even when nothing is selected or no CopyCommand is bound,
            // so a later paste finds no earlier text.
            ClipboardHelper.Clear();
            if (AssociatedObject.SelectedItems != null && AssociatedObject.SelectedItems.Count > 0)
            {
                this.CopyCommand?.Execute(AssociatedObject.SelectedItems);
            }
            e.Handled = true;
        }

        private void CopyCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AssociatedObject.SelectedItems != null && AssociatedObject.SelectedItems.Count > 0;
            e.Handled = true;
        }

        private void CutCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            // Cut first runs the full copy path, then empties the selected items in place rather
            // than removing their rows.
            CopyCommandExecuted(target, e);
            isCutParse = true;
            if (AssociatedObject.SelectedItems != null && AssociatedObject.SelectedItems.Count > 0)
            {
                dynamic itemSource = AssociatedObject.ItemsSource;
                // The IsGroup flag stays true for the whole loop, so every Empty call happens
                // inside one true-to-false span.
                itemSource.Service.IsGroup = true;
                foreach (dynamic item in AssociatedObject.SelectedItems)
                {
                    item.Empty();
                }
                itemSource.Service.IsGroup = false;
            }
            e.Handled = true;
        }

        private void CutCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AssociatedObject.SelectedItems != null && AssociatedObject.SelectedItems.Count > 0;
            e.Handled = true;
        }

        private void PasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            PasteParam paste = new PasteParam
            {
                SelectedItems = AssociatedObject.SelectedItems,
                Text = ClipboardHelper.GetText(),
            };
            if (this.PasteCommand != null)
            {
                // The IsGroup span surrounds only the bound command, so all row changes that
                // command makes during paste fall inside it.
                dynamic itemSource = AssociatedObject.ItemsSource;
                itemSource.Service.IsGroup = true;
                this.PasteCommand.Execute(paste);
                itemSource.Service.IsGroup = false;
            }
            e.Handled = true;
            isCutParse = false;
        }

        private void PasteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            // Paste is offered only when ClipboardHelper reports text; the selection is not
            // checked here.
            e.CanExecute = ClipboardHelper.ContainsText();
            e.Handled = true;
        }

        private void DeleteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            isCutParse = false;
            if (AssociatedObject.SelectedItems != null && AssociatedObject.SelectedItems.Count > 0)
            {
                dynamic itemSource = AssociatedObject.ItemsSource;
                itemSource.Service.IsGroup = true;
                // Delete works like the second half of Cut: the selected items are emptied and
                // left in the grid, and the clipboard is untouched.
                foreach (dynamic item in AssociatedObject.SelectedItems)
                {
                    item.Empty();
                }
                itemSource.Service.IsGroup = false;
            }
            e.Handled = true;
        }

        private void DeleteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AssociatedObject.SelectedItems != null && AssociatedObject.SelectedItems.Count > 0;
            e.Handled = true;
        }

        private void UndoCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            if (AssociatedObject.SelectedItems != null && AssociatedObject.SelectedItems.Count > 0)
            {
                dynamic itemSource = AssociatedObject.ItemsSource;
                // Undo is delegated entirely to the items source's Service; the selection only
                // gates whether it runs.
                itemSource.Service.Undo();
            }
            e.Handled = true;
        }

        private void UndoCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            dynamic itemSource = AssociatedObject.ItemsSource;
            // Undo needs both a selection and Service.IsCanUndo to be true, so with no rows
            // selected it stays disabled even when undo history exists.
            e.CanExecute = (AssociatedObject.SelectedItems != null && AssociatedObject.SelectedItems.Count > 0) && itemSource.Service.IsCanUndo;
            e.Handled = true;
        }
    }
}

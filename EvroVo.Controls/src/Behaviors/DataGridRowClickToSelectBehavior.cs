/*
 * Makes a left click anywhere on a DataGrid row select that row as a click on one of its cells
 * would. The handler finds the row through the clicked element's templated parent and focuses the
 * grid. It takes the row's cell in the first column. Through reflection it passes that cell, with
 * the current Shift and Ctrl state, to DataGrid's non-public HandleSelectionForCellInput.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace EvroVo.Controls.Behaviors
{
    public class DataGridRowClickToSelectBehavior : Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseLeftButtonDown += OnDataGridMouseDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseLeftButtonDown -= OnDataGridMouseDown;
        }

        private void OnDataGridMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only clicks whose source element has a DataGridRow as its templated parent are
            // handled; other clicks pass through untouched.
            if (((FrameworkElement)e.OriginalSource).TemplatedParent is DataGridRow row)
            {
                if (AssociatedObject.Columns.Count > 0)
                {
                    if (!AssociatedObject.IsFocused)
                    {
                        AssociatedObject.Focus();
                    }
                    //Get data from 1st column to extract the DataGridCell control
                    if (!(AssociatedObject.Columns[0].GetCellContent(row)?.Parent is DataGridCell cell))
                    {
                        // Stop when the first column yields no content for this row, or when that
                        // content's parent is not a DataGridCell, because then there is no cell to
                        // hand to the selection logic.
                        return;
                    }

                    // we need the HandleSelectionForCellInput function from the DataGrid class. Let's call it directly.
                    var handleSelectionMethod = typeof(DataGrid).GetMethod("HandleSelectionForCellInput", BindingFlags.NonPublic | BindingFlags.Instance);
                    // Modifier keys are read at click time and passed on, so the grid's own Shift
                    // and Ctrl selection rules apply to the row click.
                    bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
                    bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
                    //invoke the private method
                    handleSelectionMethod.Invoke(AssociatedObject, new object[]
                    {
                                cell,//a cell selected.
                                false,
                                shift,//do we shIft+ select?
                                ctrl//do we ctrl+ select?
                    });
                }
            }
        }
    }
}

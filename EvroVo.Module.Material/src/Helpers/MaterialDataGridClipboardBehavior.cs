/*
 * Copies and pastes material rows as lists of long IDs through ClipboardHelper, under the base
 * behavior's FormatKey. Before copying, it can ask a bound command for a veto. Pasted data is
 * tagged with the user who copied it. Copy stores the current user ID in a static field shared by
 * every instance, and paste reads it back. A paste therefore reports the user of the latest copy
 * from any grid, or 0 if nothing has been copied since startup.
 */
using EvroVo.Common.Utils;
using EvroVo.Controls;
using EvroVo.Domain.Models;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvroVo.Module.Material.Helpers
{
    public class MaterialDataGridClipboardBehavior : Controls.Behaviors.DataGridClipboardBehavior
    {
        /// <summary>
        /// The bound command receives a new CanCopyModel and blocks the copy by leaving CanCopy
        /// false.
        /// </summary>
        public static readonly DependencyProperty CanCopyCheckCommandProperty = DependencyProperty.Register("CanCopyCheckCommand", typeof(ICommand), typeof(MaterialDataGridClipboardBehavior), new PropertyMetadata(null));
        static long _userID;

        public ICommand CanCopyCheckCommand
        {
            get
            {
                return (ICommand)GetValue(CanCopyCheckCommandProperty);
            }
            set
            {
                SetValue(CanCopyCheckCommandProperty, value);
            }
        }

        protected override void CopyCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            _userID = Global.CurrentUser.UserId;
            this.isCutParse = false;
            // The clipboard is cleared before the veto check, so a blocked copy leaves it empty
            // rather than holding older IDs.
            ClipboardHelper.Clear();
            if (CanCopyCheckCommand != null)
            {
                CanCopyModel canCopyModel = new CanCopyModel();
                CanCopyCheckCommand.Execute(canCopyModel);
                if (!canCopyModel.CanCopy)
                {
                    e.Handled = true;
                    return;
                }
            }
            var dg = this.AssociatedObject;
            // For a virtualized grid, SelectedIndexs are row positions that are mapped through
            // DataProvider.IDs. For example, positions [0, 2] over IDs [10, 11, 12] copy [10, 12].
            VirtualizeDatagrid virtualizeDg = dg as VirtualizeDatagrid;
            if (virtualizeDg != null)
            {
                List<long> ids = virtualizeDg.SelectedIndexs.Select(b => virtualizeDg.DataProvider.IDs.ElementAt(b)).ToList();
                ClipboardHelper.SetData(this.FormatKey, ids);
                e.Handled = true;
                return;
            }
            if (this.AssociatedObject.SelectedItems != null && this.AssociatedObject.SelectedItems.Count > 0)
            {
                // Every selected item must be an IMaterialModel, or the cast in the query throws.
                // With nothing selected, the clipboard stays empty and the event is left
                // unhandled.
                List<long> ids = (from IMaterialModel model in this.AssociatedObject.SelectedItems select model.ID).ToList();
                ClipboardHelper.SetData(this.FormatKey, ids);
                e.Handled = true;
            }
        }

        protected override void PasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            this.AssociatedObject.Focus();

            var dataObj = new MaterialDataGridCopyModel()
            {
                MaterialIds = ClipboardHelper.GetData(this.FormatKey) as List<long>,
                SourceUserID = _userID
            };
            // isCutParse picks which command runs. If that command is null, nothing runs, but the
            // event is still marked handled.
            if (!isCutParse && this.PasteCommand != null)
            {
                this.PasteCommand.Execute(dataObj);
            }
            else if (isCutParse && this.CutPasteCommand != null)
            {
                this.CutPasteCommand.Execute(dataObj);
            }
            e.Handled = true;
            // The flag is reset so the next paste is a plain paste unless a cut sets it again.
            isCutParse = false;
        }
    }
}

/*
 * Restricts clipboard copy and cut on a grid of ZenmeNiaModel rows. A selection is accepted only
 * when it is non-empty and no two rows share the same AdType and Device pair. Copy and cut both
 * use this check.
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
    public class ZenmeNiaDataGridClipboardBehavior : MaterialDataGridClipboardBehavior
    {
        private bool JudgeCanCopy()
        {
            var canCopy = AssociatedObject.SelectedItems != null && AssociatedObject.SelectedItems.Count > 0;
            if (canCopy)
            {
                HashSet<int> testHash = new HashSet<int>();
                foreach (ZenmeNiaModel item in AssociatedObject.SelectedItems)
                {
                    // AdType 2 with Device 1 gives key 21. A repeated key rejects the whole
                    // selection.
                    int testKey = (int)(item.AdType) * 10 + (int)(item.Device);
                    if (!testHash.Contains(testKey))
                    {
                        testHash.Add(testKey);
                    }
                    else
                    {
                        canCopy = false;
                        break;
                    }
                }
            }
            return canCopy;
        }

        protected override void CopyCommandExecuted(object target, ExecutedRoutedEventArgs e)
        {
            // The clipboard is cleared first, so a rejected copy leaves it empty rather than
            // holding older data.
            ClipboardHelper.Clear();
            if (JudgeCanCopy()) base.CopyCommandExecuted(target, e);
            else DialogMessageBox.Show("不可复制多个同设备同类型高级样式", "提示信息", MessageBoxButton.OK, 300);
            e.Handled = true;
        }

        protected override void CutCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = JudgeCanCopy();
            e.Handled = true;
        }
    }
}

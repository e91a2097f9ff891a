/*
 * Holds the choices for a batch text edit over a ZenmeNia style type whose editable fields are the
 * members of enum T. The target list is filled from T, and the edit category list is supplied from
 * outside. Both buttons close through one method that checks the input on confirm and records
 * ExitMode, which the caller reads once the window has closed.
 */
using EvroVo.Controls;
using EvroVo.Domain;
using EvroVo.Domain.Models;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// Find/replace, append or replace-all on the text fields of selected advanced styles: which
    /// field (EditTargetType, a value of the style type's target enum) and which item
    /// (SelectEditCategory, -1 for all).
    /// </summary>
    public class ZenmeNiaBatchTextEditViewModel<T> : BindableBase where T : IConvertible
    {
        /// <summary>
        /// Public field that stays Cancel unless Confirm passes its check.
        /// </summary>
        public DialogExitMode ExitMode = DialogExitMode.Cancel;

        public ZenmeNiaBatchTextEditViewModel()
        {
            // Lists every value of T; a T that is not an enum makes Enum.GetValues throw.
            EditTargetTypeSource = Enum.GetValues(typeof(T)).Cast<T>().ToList();
            // Confirm goes through the input check; Cancel passes false, which skips the check and
            // closes.
            ConfirmCmd = new DelegateCommand<object>(wnd => Close(wnd));
            CancelCmd = new DelegateCommand<object>(wnd => Close(wnd, false));
        }

        public DelegateCommand<object> ConfirmCmd { get; private set; }
        public DelegateCommand<object> CancelCmd { get; private set; }

        public List<T> EditTargetTypeSource { get; private set; }

        private T editTargetType;
        public T EditTargetType
        {
            get { return editTargetType; }
            set { SetProperty(ref editTargetType, value); }
        }

        private List<CommonItem> editCategorys;
        /// <summary>
        /// Filled by whoever opens the dialog; this class never sets it.
        /// </summary>
        public List<CommonItem> EditCategorys
        {
            get { return editCategorys; }
            set { SetProperty(ref editCategorys, value); }
        }

        private CommonItem selectEditCategory;
        public CommonItem SelectEditCategory
        {
            get { return selectEditCategory; }
            set { SetProperty(ref selectEditCategory, value); }
        }

        private IdeaEditType selectEditType;
        public IdeaEditType SelectEditType
        {
            get { return selectEditType; }
            set { SetProperty(ref selectEditType, value); }
        }

        private bool isCaseSensitive;
        public bool IsCaseSensitive
        {
            get { return isCaseSensitive; }
            set { SetProperty(ref isCaseSensitive, value); }
        }

        private bool isFullFieldMatch;
        public bool IsFullFieldMatch
        {
            get { return isFullFieldMatch; }
            set { SetProperty(ref isFullFieldMatch, value); }
        }

        private BatchEditAppendType appendType;
        public BatchEditAppendType AppendType
        {
            get { return appendType; }
            set { SetProperty(ref appendType, value); }
        }

        private string targetContent;
        public string TargetContent
        {
            get { return targetContent; }
            set { SetProperty(ref targetContent, value); }
        }

        private string modifyContent;
        public string ModifyContent
        {
            get { return modifyContent; }
            set { SetProperty(ref modifyContent, value); }
        }

        /// <summary>
        /// Replace needs a text to find; the exit mode is set before the window closes.
        /// </summary>
        private void Close(object wnd, bool isConfirm = true)
        {
            // Only a confirmed Replace needs find text; null or empty keeps the window open and
            // leaves ExitMode unchanged.
            if (isConfirm && SelectEditType == IdeaEditType.Replace && string.IsNullOrEmpty(TargetContent))
            {
                DialogMessageBox.Show("查找替换项不能为空", "提示信息", MessageBoxButton.OK);
                return;
            }
            // Set before the window closes, so code reading ExitMode after the dialog returns sees
            // the final choice.
            ExitMode = isConfirm ? DialogExitMode.Confirm : DialogExitMode.Cancel;
            (wnd as Window)?.Close();
        }
    }
}

/*
 * Holds the options of a keyword batch text-edit dialog for the caller to read after the dialog
 * closes: what to edit, how to match, what to find and what to put in. The two commands take the
 * dialog window as their parameter, set Result and close that window, and Result is how the caller
 * tells confirm from cancel. Close lets a worker on another thread shut the same dialog through
 * the parent window's dispatcher.
 */
using EvroVo.Common.Validation;
using EvroVo.Controls;
using EvroVo.Domain.Models;
using Prism.Commands;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace EvroVo.Module.Material.ViewModels
{
    internal class KeywordBatchTextEditViewModel : ValidatableBindableBase
    {
        private KeywordEditType selectEditType;
        /// <summary>
        /// Keeps its default MessageBoxResult.None unless one of the two commands ran, for example
        /// when the dialog is closed from the title bar or through Close.
        /// </summary>
        public MessageBoxResult Result { get; private set; }
        public KeywordEditType SelectEditType
        {
            get
            {
                return selectEditType;
            }
            set
            {
                SetProperty(ref selectEditType, value);
            }
        }

        private bool isCaseSensitive;
        public bool IsCaseSensitive
        {
            get
            {
                return isCaseSensitive;
            }
            set
            {
                SetProperty(ref isCaseSensitive, value);
            }
        }

        private bool isFullFieldMatch;
        public bool IsFullFieldMatch
        {
            get
            {
                return isFullFieldMatch;
            }
            set
            {
                SetProperty(ref isFullFieldMatch, value);
            }
        }

        private bool isBackupOrigin = false;
        public bool IsBackupOrigin
        {
            get
            {
                return isBackupOrigin;
            }
            set
            {
                SetProperty(ref isBackupOrigin, value);
            }
        }

        private KeywordBatchEditTargetType editTargetType = KeywordBatchEditTargetType.Keyword;
        public KeywordBatchEditTargetType EditTargetType
        {
            get
            {
                return editTargetType;
            }
            set
            {
                SetProperty(ref editTargetType, value);
            }
        }

        private BatchEditAppendType appendType;

        public BatchEditAppendType AppendType
        {
            get
            {
                return appendType;
            }
            set
            {
                SetProperty(ref appendType, value);
            }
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
            set
            {
                SetProperty(ref modifyContent, value);
                ValidateProperty(value, nameof(ModifyContent));
                ConfirmCmd.RaiseCanExecuteChanged();
            }
        }


        public KeywordBatchTextEditViewModel()
        {
            ConfirmCmd = new DelegateCommand<object>(OnConfirm);
            CancelCmd = new DelegateCommand<object>(OnCancel);
        }
        /// <summary>
        /// Chains to the parameterless constructor so that the commands exist. Without a parent
        /// window, Close does nothing.
        /// </summary>
        public KeywordBatchTextEditViewModel(Window parentWindow) : this()
        {
            ParentWindow = parentWindow;
        }

        /// <summary>
        /// Positions of the keywords to edit in DataProvider.IDs.
        /// </summary>
        public IList<int> SelectedIndexs { get; set; }

        public KeywordDataSourceProvider DataProvider { get; set; }

        /// <summary>
        /// The window the dialog is shown over.
        /// </summary>
        public Window ParentWindow { get; }

        /// <summary>
        /// Closes the dialog if it is still open; called from the worker once the edit is done.
        /// </summary>
        public void Close()
        {
            // Invoke blocks the calling worker until the UI thread has closed the windows, so the
            // dialog is already gone when Close returns.
            ParentWindow?.Dispatcher.Invoke(() =>
            {
                // Finds the dialog by its DataContext rather than by a stored window reference.
                // ToList copies the matches first because closing a window removes it from
                // OwnedWindows during the loop.
                foreach (var window in ParentWindow.OwnedWindows.OfType<Window>().Where(w => w.DataContext == this).ToList())
                {
                    window.Close();
                }
            });
        }

        public DelegateCommand<object> ConfirmCmd { get; private set; }
        private void OnConfirm(object win)
        {
            // Only Replace needs something to search for. An empty find text shows a notice and
            // returns early, which leaves the dialog open with Result unchanged so the user can
            // correct it.
            if (SelectEditType == KeywordEditType.Replace && string.IsNullOrEmpty(this.TargetContent))
            {
                DialogMessageBox.Show("查找替换项不能为空", "提示信息");
                return;
            }
            Result = MessageBoxResult.OK;
            (win as Window).Close();
        }

        public DelegateCommand<object> CancelCmd { get; set; }
        private void OnCancel(object win)
        {
            Result = MessageBoxResult.Cancel;
            (win as Window).Close();
        }


    }

}

/*
 * Holds the settings of a batch text-edit dialog for ad ideas and applies them. Edit rewrites one
 * string by find-and-replace, by adding a prefix or suffix, or by full replacement, and ApplyTo
 * runs Edit on each idea field chosen by the flags in EditTargetType. The confirm and cancel
 * commands close the window and record which button did so in ExitMode. Confirm is enabled only
 * without validation errors, and in replace mode it also refuses an empty search text. The
 * assembly attribute lets the named test assembly call the internal Edit and ApplyTo.
 */
using EvroVo.Common.Validation;
using EvroVo.Controls;
using EvroVo.Domain.Models;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;

[assembly: InternalsVisibleTo("EvroVo.Tests")]

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// 创意批量修改窗口ViewModel
    /// </summary>
    class IdeaBatchTextEditViewModel : ValidatableBindableBase
    {
        /// <summary>
        /// 编辑类型
        /// </summary>
        private IdeaEditType selectEditType;
        /// <summary>
        /// 大小写敏感
        /// </summary>
        private bool isCaseSensitive;
        /// <summary>
        /// 全字匹配
        /// </summary>
        private bool isFullFieldMatch;
        /// <summary>
        /// 备份原名
        /// </summary>
        private bool isBackupOrigin;
        /// <summary>
        /// 操作对象
        /// </summary>
        private IdeaBatchEditTargetType editTargetType = IdeaBatchEditTargetType.Caption;
        /// <summary>
        /// 确定按钮
        /// </summary>
        private DelegateCommand<object> confirmCmd;
        /// <summary>
        /// 填充方式
        /// </summary>
        private BatchEditAppendType appendType;
        /// <summary>
        /// 查找替换的目标值
        /// </summary>
        private string targetContent;
        /// <summary>
        /// 修改内容
        /// </summary>
        private string modifyContent;

        /// <summary>
        /// 确认按钮退出模式
        /// </summary>
        public DialogExitMode ExitMode = DialogExitMode.Cancel;

        /// <summary>
        /// 构造方法
        /// </summary>
        public IdeaBatchTextEditViewModel()
        {
            //初始化命令
            ConfirmCmd =new DelegateCommand<object>((wnd) =>Close ( wnd), (t)=> { return !HasErrors; });
            // Cancel skips the empty-search check in Close and records DialogExitMode.Cancel.
            CancelCmd = new DelegateCommand<object>((wnd) =>
            {
                Close(wnd, false);
                
            });
        }

        /// <summary>
        /// 编辑类型
        /// </summary>
        public IdeaEditType SelectEditType
        {
            get { return selectEditType; }
            set { SetProperty(ref selectEditType, value); }
        }
        /// <summary>
        /// 大小写敏感
        /// </summary>
        public bool IsCaseSensitive
        {
            get { return isCaseSensitive; }
            set { SetProperty(ref isCaseSensitive, value); }
        }
        /// <summary>
        /// 全字匹配
        /// </summary>
        public bool IsFullFieldMatch
        {
            get { return isFullFieldMatch; }
            set { SetProperty(ref isFullFieldMatch, value); }
        }
        /// <summary>
        /// 备份原名
        /// </summary>
        public bool IsBackupOrigin
        {
            get { return isBackupOrigin; }
            set { SetProperty(ref isBackupOrigin, value); }
        }
        /// <summary>
        /// 操作对象
        /// </summary>
        public IdeaBatchEditTargetType EditTargetType
        {
            get { return editTargetType; }
            set { SetProperty(ref editTargetType, value); }
        }
        /// <summary>
        /// 确定按钮
        /// </summary>
        public DelegateCommand<object> ConfirmCmd
        {
            get { return confirmCmd; }
            set { confirmCmd = value; }
        }
        /// <summary>
        /// 取消命令
        /// </summary>
        public DelegateCommand<object> CancelCmd { get; set; }

        /// <summary>
        /// 填充方式
        /// </summary>
        public BatchEditAppendType AppendType
        {
            get { return appendType; }
            // Read only by the Append branch of Edit.
            set { SetProperty(ref appendType, value); }
        }
        /// <summary>
        /// 目标值
        /// </summary>
        public string TargetContent
        {
            get { return targetContent; }
            // Read only by Replace; it is not validated on assignment, so Close checks it for
            // emptiness on confirm.
            set { SetProperty(ref targetContent, value); }
        }
        /// <summary>
        /// 修改内容
        /// </summary>
        public string ModifyContent
        {
            get { return modifyContent; }
            set { SetProperty(ref modifyContent, value);
                // Validation runs after the assignment, and the confirm command is re-queried
                // because its CanExecute depends on HasErrors.
                ValidateProperty(value, nameof(ModifyContent));
                ConfirmCmd.RaiseCanExecuteChanged();
            }
        }
        /// <summary>
        /// Maps each target flag to the AdIdeaModel property that ApplyTo reads and writes by
        /// reflection; a flag with no entry here is never edited.
        /// </summary>
        private static readonly Dictionary<IdeaBatchEditTargetType, string> BatchEditFields = new Dictionary<IdeaBatchEditTargetType, string>
        {
            { IdeaBatchEditTargetType.Caption, nameof(AdIdeaModel.Caption) },
            { IdeaBatchEditTargetType.Description1, nameof(AdIdeaModel.Description1) },
            { IdeaBatchEditTargetType.Description2, nameof(AdIdeaModel.Description2) },
            { IdeaBatchEditTargetType.TargetUrl, nameof(AdIdeaModel.TargetUrl) },
            { IdeaBatchEditTargetType.DisplayUrl, nameof(AdIdeaModel.DisplayUrl) },
            { IdeaBatchEditTargetType.MTargetUrl, nameof(AdIdeaModel.MTargetUrl) },
            { IdeaBatchEditTargetType.MDisplayUrl, nameof(AdIdeaModel.MDisplayUrl) }
        };

        /// <summary>
        /// 把本次修改用于创意中 EditTargetType 所含的每个字段；有字段改变时返回 true。
        /// </summary>
        internal bool ApplyTo(AdIdeaModel item)
        {
            var changed = false;
            foreach (var field in BatchEditFields)
            {
                // EditTargetType is tested as a bit set, so Caption|TargetUrl selects exactly
                // those two entries.
                if ((EditTargetType & field.Key) != field.Key)
                {
                    continue;
                }
                var property = typeof(AdIdeaModel).GetProperty(field.Value);
                // A null value, or one that is not a string, reaches Edit as null and is treated
                // as empty.
                var origin = property.GetValue(item) as string;
                var result = Edit(origin);
                // Comparing against null-as-empty avoids rewriting a null field to "" when Edit
                // returns the empty string unchanged.
                if (result != (origin ?? string.Empty))
                {
                    property.SetValue(item, result);
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>
        /// 查找替换(全字匹配、区分大小写)、加前后缀或全部替换
        /// </summary>
        internal string Edit(string origin)
        {
            // Null inputs become empty strings so every branch can work on strings.
            origin = origin ?? string.Empty;
            var modifyContent = ModifyContent ?? string.Empty;
            var targetContent = TargetContent ?? string.Empty;
            switch (SelectEditType)
            {
                case IdeaEditType.Replace:
                    if (IsFullFieldMatch)
                    {
                        // The whole value must equal the search text: with target "abc", origin
                        // "ABC" becomes ModifyContent when matching ignores case, while "abcd" is
                        // left as is.
                        return string.Equals(origin, targetContent, IsCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) ? modifyContent : origin;
                    }
                    // An empty search text leaves the value unchanged; string.Replace would throw
                    // on an empty oldValue.
                    if (targetContent.Length == 0)
                    {
                        return origin;
                    }
                    // Case-insensitive matching escapes the search text so regex characters match
                    // literally, and doubles "$" so the replacement is inserted as written.
                    // Example: "Price 10" with target "price" and replacement "$5" gives "$5 10".
                    return IsCaseSensitive ? origin.Replace(targetContent, modifyContent)
                        : Regex.Replace(origin, Regex.Escape(targetContent), modifyContent.Replace("$", "$$"), RegexOptions.IgnoreCase);
                case IdeaEditType.Append:
                    // Start puts the text in front and any other AppendType at the end: "shoe"
                    // with "Buy " at Start gives "Buy shoe".
                    return AppendType == BatchEditAppendType.Start ? modifyContent + origin : origin + modifyContent;
                case IdeaEditType.AllReplace:
                    return modifyContent;
            }
            // An edit type not handled above returns the value unchanged.
            return origin;
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="wnd"></param>
        /// <param name="isConfirm"></param>
        private void Close(object wnd, bool isConfirm = true)
        {

            if (isConfirm)
            {
                // Only a confirm in Replace mode checks the search text; an empty one shows a
                // message and returns without closing or changing ExitMode.
                if (selectEditType == IdeaEditType.Replace)
                {
                    if (string.IsNullOrEmpty(TargetContent))
                    {
                        DialogMessageBox.Show("查找替换项不能为空", "提示信息", MessageBoxButton.OK);
                        return;
                    }
                }
            }
            // ExitMode is set before the close, so it is already final when the window's closing
            // handlers run.
            ExitMode = isConfirm ? DialogExitMode.Confirm : DialogExitMode.Cancel;
            // Any other argument leaves the window open, though ExitMode has already been set.
            if (wnd is System.Windows.Window)
            {
                ((System.Windows.Window)wnd).Close();
            }
        }

       
    }
}

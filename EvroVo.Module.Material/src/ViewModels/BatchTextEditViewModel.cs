/*
 * View model for a batch text-edit dialog that holds the edit type, the target to find, the
 * replacement text and an append type. The confirm and cancel commands both route to Confirm,
 * which closes the window passed as the command parameter and records the outcome in ExitMode for
 * the caller. ModifyContent carries a length rule, and confirm stays disabled while any validation
 * error exists.
 */
using EvroVo.Common.Validation;
using Prism.Commands;
using EvroVo.Common.Utils;
using EvroVo.Domain.Models;
using EvroVo.Controls;
using EditType = EvroVo.Module.Material.ViewModels.IdeaEditType;

namespace EvroVo.Module.Material.ViewModels
{
    public class BatchTextEditViewModel : ValidatableBindableBase
    {
        private string targetContent = string.Empty;
        private string modifyContent = string.Empty;
        private EditType selectEditType;
        private BatchEditTargetType editTargetType;

        private DelegateCommand<object> confirmCmd;
        private DelegateCommand<object> cancelCmd;

        private BatchEditAppendType appendType;

        /// <summary>
        /// Starts as Cancel, so the dialog reads as cancelled unless a confirm completes.
        /// </summary>
        public DialogExitMode ExitMode = DialogExitMode.Cancel;

        public BatchTextEditViewModel()
        {
            CancelCmd = new DelegateCommand<object>(w => Confirm(w, true));
            // CanExecute reads HasErrors, but it is re-queried only when the ModifyContent setter
            // raises the change.
            ConfirmCmd = new DelegateCommand<object>(w => Confirm(w), t => !this.HasErrors);
            this.AddRule(
                nameof(ModifyContent), () =>
                {
                    // A null value fails the rule; the 32 limit is measured by
                    // CommonHelper.GetUnicodeLength rather than string.Length.
                    return ModifyContent != null
                        && CommonHelper.GetUnicodeLength(ModifyContent) <= 32;
                    })
                    .WithMessage("最多可填写32个字符");
        }

        public EditType SelectEditType
        {
            get { return this.selectEditType; }
            set
            {
                if (this.selectEditType != value)
                {
                    this.SetProperty(ref this.selectEditType, value);
                }
            }
        }

        public BatchEditTargetType EditTargetType
        {
            get { return editTargetType; }
            set
            {
                if (editTargetType != value)
                {
                    this.SetProperty(ref this.editTargetType, value);
                }
            }
        }

        public DelegateCommand<object> ConfirmCmd { get => confirmCmd; set => confirmCmd = value; }
        public DelegateCommand<object> CancelCmd { get => cancelCmd; set => cancelCmd = value; }
        public BatchEditAppendType AppendType
        {
            get => appendType;
            set => this.SetProperty(ref appendType, value);
        }

        public string TargetContent
        {
            get { return this.targetContent; }
            set
            {
                if (this.targetContent != value)
                {
                    this.SetProperty(ref this.targetContent, value);
                }
            }
        }
        public string ModifyContent
        {
            get { return this.modifyContent; }
            set
            {
                SetProperty(ref modifyContent, value);
                // The value is stored first, then validated, then the button is refreshed, so the
                // new error state is in place before CanExecute is asked again.
                ValidateProperty(value);
                ConfirmCmd.RaiseCanExecuteChanged();
            }
        }

        private void Confirm(object wnd, bool isCancel = false)
        {
            // Only Replace requires a target; on failure the dialog stays open and ExitMode is
            // left unchanged.
            if (!isCancel && SelectEditType == EditType.Replace && string.IsNullOrEmpty(TargetContent))
            {
                DialogMessageBox.Show("查找替换项不能为空", "提示信息", System.Windows.MessageBoxButton.OK, width: 300);
                return;
            }

            // If the parameter is not a Window, nothing closes, but ExitMode is still set.
            var window = wnd as System.Windows.Window;
            if (window != null)
            {
                window.Close();
            }
            ExitMode = isCancel ? DialogExitMode.Cancel : DialogExitMode.Confirm;
        }

    }
}

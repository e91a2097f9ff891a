/*
 * Backs a dialog that sets an account's daily budget: a validation rule on DailyBudget decides
 * whether ConfirmCmd can run, and the button used is recorded in ExitMode for the caller to read
 * once the window has closed.
 */
using System.Net.NetworkInformation;

using Prism.Commands;
using EvroVo.Domain.Models;
using EvroVo.Common.Validation;
using System.Windows;

namespace EvroVo.Module.Material.ViewModels
{
    public class AccountDailyBudgetSetViewModle : ValidatableBindableBase
    {
        private bool limitDailyBudget;

        public bool LimitDailyBudget
        {
            get { return limitDailyBudget; }
            set
            {
                SetProperty(ref limitDailyBudget, value);
                // Unlimited is stored as 0, the only value below 30 that the rule accepts, so
                // unchecking the limit also clears any budget error and re-enables Confirm.
                if(!value)
                {
                    DailyBudget = 0;
                }
            }
        }

        private decimal? dailyBudget;
        public decimal? DailyBudget
        {
            get { return dailyBudget; }
            set
            {
                SetProperty(ref dailyBudget, value);
                // Validation runs before the command refresh so that the CanExecute check, which
                // reads HasErrors, sees the result for the new value.
                ValidateProperty(value, "DailyBudget");
                ConfirmCmd.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Stays Cancel when the window is closed by any route other than the two commands, for
        /// example the title-bar close button.
        /// </summary>
        public DialogExitMode ExitMode = DialogExitMode.Cancel;
        private DelegateCommand<object> confirmCmd;
        private DelegateCommand<object> cancelCmd;
        public AccountDailyBudgetSetViewModle()
        {
            AddRule("DailyBudget", () =>
            {
                int min = 30;
                int div = 10;
                if (DailyBudget == null)
                    return false;
                if (DailyBudget == 0)
                    return true;
                // Examples: 50 passes; 45 fails on the remainder 5; 20 is a multiple of 10 but
                // below 30, so it fails and the message is shown.
                if (DailyBudget >= min && DailyBudget % div == 0)
                    return true;
                else
                    return false;
            }).WithMessage("预算至少为30，且需为10的整数倍");
            ConfirmCmd = new DelegateCommand<object>(wnd =>
            {
                Close(wnd, DialogExitMode.Confirm);
            }, t =>
            {
                return !HasErrors;
            });
            CancelCmd = new DelegateCommand<object>(wnd =>
            {
                Close(wnd, DialogExitMode.Cancel);
            });
        }

        public DelegateCommand<object> ConfirmCmd
        {
            get { return confirmCmd; }
            set { SetProperty(ref confirmCmd, value); }
        }

        public DelegateCommand<object> CancelCmd
        {
            get { return cancelCmd; }
            set { SetProperty(ref cancelCmd, value); }
        }

        private void Close(object wnd, DialogExitMode exitMode = DialogExitMode.Cancel)
        {
            var window = wnd as Window;
            window?.Close();

            ExitMode = exitMode;
        }
    }
}

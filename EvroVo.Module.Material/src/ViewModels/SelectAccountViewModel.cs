/*
 * Backs the account picker: it loads users marked as common, filters them by SearctAccountName
 * against user name or company name, and pairs each with its background worker's type and state.
 * The constructor runs the search once, so the list is filled before the dialog shows.
 * ConfirmChooseAccount records Confirm in ExitMode only when an account is selected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using EvroVo.Domain.Models;
using Prism.Mvvm;
using Prism.Commands;
using System.Linq;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Controls;
using System.Windows;
using EvroVo.Domain.Events;
using Prism.Events;

namespace EvroVo.Module.Material.ViewModels
{
    public class SelectAccountViewModel: BindableBase
    {
        /// <summary>
        /// Raises no change notification; the filter takes effect only when SearchAccountCmd runs.
        /// </summary>
        public string SearctAccountName { get; set; }
        IBackGroundWorker appendWorker = null;    //有时账号记录无法查询，用它补充
        public SelectAccountViewModel(IBackGroundWorker appendWorker=null)
        {
            this.appendWorker = appendWorker;
            ConfirmChooseCmd = new DelegateCommand<Window>(ConfirmChooseAccount);
            SearchAccountCmd = new DelegateCommand(SearchAccount);
            SearchAccount();
        }

        IEnumerable<AccountEx> frequentUsedAccounts;

        public IEnumerable<AccountEx> FrequentUsedAccounts
        {
            get { return frequentUsedAccounts; }
            private  set { SetProperty(ref frequentUsedAccounts,value); }
        }

        public AccountEx SelectedAccount { get; set; }

        public ICommand SearchAccountCmd { get; set; }

        public ICommand ConfirmChooseCmd { get; set; }
        public DialogExitMode ExitMode = DialogExitMode.Cancel;//对话框输出模式

        private void SearchAccount()
        {
            // Only users flagged IsCommon are loaded, and the flag is passed as a query parameter.
            var users = DBContext.GetRepository<IUserRepository>().FindItems(s => s.Where($"{nameof(AdUser.IsCommon):C}=@CommonUsed").WithParameters(new { CommonUsed = true }));
            List<AccountEx> result = new List<AccountEx>();
            var minDate = default(DateTime);
            // Matching is case-sensitive; a null UserName or CompanyName does not match while a
            // filter is set.
            foreach (var u in users.Where(b =>  string.IsNullOrEmpty( SearctAccountName)||(b.UserName?.Contains(SearctAccountName) ?? false)|| (b.CompanyName?.Contains(SearctAccountName) ?? false))) //search user
            {
                // For the supplied worker's own user, that worker takes precedence over the
                // manager's lookup.
                var worker = appendWorker != null && u.ID == appendWorker.OperateUserId ? appendWorker : BackGroundWorkManager.Instance.GetTargertWorker(u.ID);
                var account = new AccountEx();
                account.UpdateFromAdUser(u);
                // An unset UpdateTime (default DateTime) is shown as "--".
                account.LastUpdateTime = u.UpdateTime == minDate ? "--" : u.UpdateTime.ToString("yyyy-MM-dd  HH:mm:ss");
                // Both values stay null when the user has no worker.
                account.WorkerType = worker?.WorkerType;
                account.WorkerState = worker?.State;
                result.Add(account);
            }
            // A new list is assigned each time, so SetProperty notifies the view.
            FrequentUsedAccounts = result;
        }

        private void ConfirmChooseAccount(Window wnd)
        {
            if (SelectedAccount==null)
            {
                // Without a selection, the dialog stays open.
                DialogMessageBox.Show("请选择要切换的账户", "提示信息");
                return;
            }
            // ExitMode stays Cancel unless an account is chosen, and callers switch users only on
            // Confirm.
            ExitMode = DialogExitMode.Confirm;
            // The window arrives as the command parameter and may be null, in which case only
            // ExitMode changes.
            wnd?.Close();
        }
    }
}

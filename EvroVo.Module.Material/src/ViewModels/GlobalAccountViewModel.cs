/*
 * Keeps a bindable list of common accounts in step with the shared Global.CurrentUser slot and
 * with app-wide events, and opens the material download and upload windows. The constructor
 * subscribes four handlers, loads the users flagged as common from the repository into the list,
 * and seeds Global.CurrentUser with the first of them. Each handler finds list entries by matching
 * UserId against the event payload or Global.CurrentUser, then adds, removes, selects or
 * overwrites them. The CurrentUser property and Global.CurrentUser are each written from the other
 * side.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Controls;
using System;
using System.Collections.Generic;
using System.Windows;

namespace EvroVo.Module.Material.ViewModels
{
    public  class GlobalAccountViewModel : BindableBase
    {
        private IEventAggregator _ea;

        private ObservableCollection<Account> commonUsedAccounts;

        private Account currentUser;

        public GlobalAccountViewModel(IEventAggregator ea)
        {
            _ea = ea;
            _ea.GetEvent<CommonUseUsersChangeEvent>().Subscribe(OnCommonUseUsersChanged);
            _ea.GetEvent<CurrentUseChangeEvent>().Subscribe(OnCurrentUseChanged);
            _ea.GetEvent<UpdateAccountInfoEvent>().Subscribe(UpdateAccountInfo);
            _ea.GetEvent<CurrentUserAccountInfoChangeEvent>().Subscribe(OnCurrentUserAccountInfoChanged);
            this.CommonUsedAccounts = new ObservableCollection<Account>();
            // Only users whose IsCommon column equals the bound parameter true are loaded, and
            // each becomes a new Account.
            var users = DBContext.GetRepository<IUserRepository>()
                .FindItems(p => p.Where($"{nameof(AdUser.IsCommon):C}=@CommonUsed").WithParameters(new { CommonUsed = true }));
            foreach (var user in users)
            {
                Account acc = new Account();
                acc.UpdateFromAdUser(user);
                CommonUsedAccounts.Add(acc);
            }
            // Sets the shared slot directly rather than through the CurrentUser property, so the
            // bound selection stays unset here; it is null when no common user exists.
            Global.CurrentUser = CommonUsedAccounts?.FirstOrDefault();

            //初始化命令
            this.DownloadCmd = new DelegateCommand(this.DownloadMaterial); 
            this.UploadCmd = new DelegateCommand(this.OnUpload);
        }

        /// <summary>
        /// 常用账户集合
        /// </summary>
        public ObservableCollection<Account> CommonUsedAccounts
        {
            get { return commonUsedAccounts; }
            set { commonUsedAccounts = value; }
        }
        /// <summary>
        /// 当前账户
        /// </summary>
        public Account CurrentUser
        {
            get { return currentUser; }
            set {  SetProperty(ref currentUser, value); 
               // Global.CurrentUser is written only for a non-null value that differs from it, so
               // clearing the selection leaves the shared user in place.
               if(value!=null && value is Account && Global.CurrentUser!=value)
                {
                    Global.CurrentUser = value;
                }
            }
        }

        /// <summary>
        /// 物料上传通知按钮命令
        /// </summary>
        public DelegateCommand UploadCmd { get; private set; }

        /// <summary>
        /// 下载素材按钮命令
        /// </summary>
        public DelegateCommand DownloadCmd { get; private set; }

    

        /// <summary>
        /// Reconciles the list in two passes: drop entries whose UserId is absent from the payload,
        /// then add accounts for new IDs. Surviving entries keep their instances, and
        /// YestodayConsume is set only on added ones. Example: list {1,2} with payload {2,3}
        /// removes 1, keeps 2 and adds 3.
        /// </summary>
        private void OnCommonUseUsersChanged(IEnumerable<AdUser> commonUsers)
        {
            // Removals are gathered first because removing from an ObservableCollection during its
            // own foreach throws InvalidOperationException.
            List<Account> willRemoved = new List<Account>();
            foreach (var item in CommonUsedAccounts)
            {
                if (commonUsers.Count(u => u.ID == item.UserId) <= 0)
                {
                    willRemoved.Add(item);
                }
            }
            foreach (var item in willRemoved)
            {
                CommonUsedAccounts.Remove(item);
            }
            foreach (var item in commonUsers)
            {
                if (CommonUsedAccounts.Count(b => b.UserId == item.ID) <= 0)
                {
                    Account acc = new Account();
                    acc.UpdateFromAdUser(item);
                    acc.YestodayConsume = item.YesterdayCost;
                    CommonUsedAccounts.Add(acc);
                }
            }
        }
        /// <summary>
        /// Mirrors Global.CurrentUser into the bound property by UserId; no match sets CurrentUser
        /// to null, and SingleOrDefault throws if two entries share a UserId.
        /// </summary>
        private void OnCurrentUseChanged()
        {
            if (Global.CurrentUser == null)
            {
                CurrentUser = null;
            }
            else
            {
                if (CommonUsedAccounts != null)
                {
                    CurrentUser = CommonUsedAccounts.SingleOrDefault(b => b.UserId == Global.CurrentUser.UserId);
                }
            }
        }

        private void OnCurrentUserAccountInfoChanged()
        {
            if (Global.CurrentUser != null)
            {
                // Copies every public and non-public instance property of Global.CurrentUser onto
                // the matching list entry, so the entry stays a separate object with the same
                // values.
                for (int i = 0; i < CommonUsedAccounts.Count; i++)
                {
                    if (CommonUsedAccounts[i].UserId == Global.CurrentUser.UserId)
                    {
                        var propertyInfos1 = typeof(Account).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                        for (int j = 0; j < propertyInfos1.Length; j++)
                        {
                            propertyInfos1[j].SetValue(CommonUsedAccounts[i], propertyInfos1[j].GetValue(Global.CurrentUser));
                        }
                        break;
                    }
                }
            }

        }

        private void UpdateAccountInfo(AdUser user)
        {
            if (user != null && CommonUsedAccounts != null)
            {
                // Only the first entry whose UserId equals user.ID is refreshed; a null user or no
                // match changes nothing.
                foreach (var item in CommonUsedAccounts)
                {
                    if (user.ID == item.UserId)
                    {
                        item.UpdateFromAdUser(user);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// 下载当前账户的素材
        /// </summary>

        private async void DownloadMaterial()
        {
            // Refused while five or more download workers are running.
            if( BackGroundWorkManager.Instance.GetBackGroundWorkerCount(BackGroundWorkerType.Download,WorkerState.Running)>= 5)
            {
                DialogMessageBox.Show(string.Format("当前已有{0}个账户在下载，请稍后提交", 5), "提示信息", MessageBoxButton.OK);
                return;
            }

            // A user who is not logged in gets the login window first.
            if (Global.CurrentUser != null && Global.CurrentUser.LoginStatus != LoginState.LoginSuccess)
            {
                ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.Login, Global.CurrentUser?.UserId);
            }
            // LoginStatus is read again after the login window, so the download window opens only
            // if the status is now LoginSuccess; with no current user nothing opens.
            if (Global.CurrentUser != null && Global.CurrentUser.LoginStatus == LoginState.LoginSuccess)
            {
                ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.MaterialDownload, null);
            }
        }

        private void OnUpload()
        {
            // The upload event is published before the upload window is shown.
            _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.Upload));
            ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.MaterialUpload, null);
        }

    }
}

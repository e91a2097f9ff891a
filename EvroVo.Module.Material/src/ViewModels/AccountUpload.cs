/*
 * Uploads the current account's daily budget and excluded IPs through IDianjingService.
 * ValidateData must run first: it loads the user row only when the upload includes the account
 * layer and the row is marked for update, and the change flags and Total all read that row.
 * ProcessPublish then sends each changed part and records a result and a PV event for each. It
 * updates the backups only when no part failed.
 */
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Services;
using NewLife;
using System.Collections.Concurrent;
using System.Threading;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// Uploads the account's own changes (LocalStatus 2 on the user): its daily budget and its
    /// excluded IPs, each when it differs from its backup. When both are accepted the backups
    /// take the new values and the account is in sync again.
    /// </summary>
    public class AccountUpload
    {
        private IDianjingService Service;
        public UploadViewModel Model { get; set; }
        public AdUser User { get; private set; }
        /// <summary>
        /// False while User is null, so an account that was not loaded, or is unchanged, has Total
        /// 0.
        /// </summary>
        public bool IsBudgetChanged => User != null && User.Budget != User.BudgetBackup;
        public bool IsExcludeIpsChanged => User != null && User.ExcludeIps != User.ExcludeIpsBackup;
        /// <summary>
        /// Ranges from 0 to 2; with only the budget changed it is 1.
        /// </summary>
        public int Total => (IsBudgetChanged ? 1 : 0) + (IsExcludeIpsChanged ? 1 : 0);
        public UploadResultItemModel ValidateResult { get; set; }
        public UploadResultItemModel UploadResult { get; set; }
        public long UserID { get; set; }

        public AccountUpload(UploadViewModel model)
        {
            this.Model = model;
            // The account is taken at construction, so a later account switch does not change it.
            this.UserID = Global.CurrentUser.UserId;
            this.Service = ServiceFactory.GetService<IDianjingService>();
            this.Service.Account = Global.CurrentUser;
        }

        public void ValidateData()
        {
            if (Model.OptLayer.Has(OptLayer.Account))
            {
                var user = DBContext.GetRepository<IUserRepository>().GetItemByKey(new AdUser { ID = UserID });
                // A row in any other local state is dropped, which makes Total 0 and turns
                // ProcessPublish into a no-op.
                User = user != null && user.LocalStatus == (int)LocalStatus.Update ? user : null;
            }
            // Each changed part counts as a validation success; ValidateResult must already be
            // assigned.
            ValidateResult.AddSuccessCount(Total);
            Model.ValidateCompleteCount++;
        }

        public MaterialNotifyType ProcessPublish(CancellationTokenSource tokenSource, ConcurrentBag<MaterialUpdateModel> updateModels)
        {
            // Returns None without touching any count.
            if (tokenSource.IsCancellationRequested || Total == 0)
            {
                return MaterialNotifyType.None;
            }
            int successCount = 0, errorCount = 0;
            if (IsBudgetChanged)
            {
                // Blocks on the call; Errno 0 means the part was accepted.
                var result = Service.UpdateBudget(User.Budget).Result;
                if (result.Errno == 0)
                {
                    successCount++;
                    Model.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.AccountUploadBudget));
                }
                else
                {
                    Model.AddErrorResult(new UploadErrorModel("账户", "账户每日预算", $"账户每日预算上传失败，原因：{result.GetErrorMsg()}"));
                    errorCount++;
                }
            }
            if (IsExcludeIpsChanged)
            {
                var result = Service.UpdateExludeIP(User.ExcludeIps).Result;
                if (result.Errno == 0)
                {
                    successCount++;
                    Model.EventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.AccountUploadExcludeIps));
                }
                else
                {
                    Model.AddErrorResult(new UploadErrorModel("账户", "IP排除", $"IP排除上传失败，原因：{result.GetErrorMsg()}"));
                    errorCount++;
                }
            }
            // Only a whole success leaves the account in sync; otherwise it stays changed and
            // goes up again next time.
            if (errorCount == 0)
            {
                DBContext.GetRepository<IUserRepository>().UpdateBackupAsync(User).Wait();
            }
            // With the budget accepted and the IPs rejected, this adds 2 complete, 1 success and 1
            // error, and the backups are not updated.
            Model.AddCompleteCount(successCount + errorCount);
            UploadResult.AddSuccessCount(successCount);
            UploadResult.AddErrorCount(errorCount);
            // RefreshUI is returned even when some part failed.
            return MaterialNotifyType.RefreshUI;
        }
    }
}

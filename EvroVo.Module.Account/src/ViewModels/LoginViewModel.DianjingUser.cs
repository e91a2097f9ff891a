using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Services;

namespace EvroVo.Module.Account.ViewModels
{
    public partial class LoginViewModel
    {
        /// <summary>
        /// Signs a Dianjing user in at the passport (with the captcha once the passport asks for
        /// one), then takes the account's salt and details from the ad platform and fills
        /// LoginResult with the one account, as LoginCore expects.
        /// </summary>
        /// <param name="psd">md5 of the password</param>
        private async Task LoginByDianjingUser(string psd)
        {
            var account = this.IsNeedAuthCode
                ? await ucenterService.Login(UserName, psd, AuthCode, scCode)
                : await ucenterService.Login(UserName, psd);
            if (account.LoginStatus != LoginState.LoginSuccess)
            {
                this.errorNo = account.DetailErrorNo;
                // After a wrong password the passport asks for a captcha; from then on one is
                // shown, and a new one is fetched after every failed try.
                if (this.errorNo == DianjingErrNo.NeedAuthCode || this.errorNo == DianjingErrNo.AuthCodeWrong)
                {
                    isDianjingNeedAuthCode = true;
                    IsNeedAuthCode = true;
                }
                if (IsNeedAuthCode)
                {
                    GetCaptcha();
                }
                ErrorMessage = account.DetailErrorMsg;
                return;
            }

            account.UserName = UserName;
            var saltResult = await dianjingService.GetSaltCode(account) as ResultData;
            if (saltResult == null || saltResult.Errno != 0)
            {
                ErrorMessage = saltResult?.GetErrorMsg() ?? "登录失败";
                return;
            }
            account.SaltCode = Convert.ToString(saltResult.Data);

            var detailResult = await dianjingService.GetAccountDetail(account) as ResultData;
            if (detailResult == null || detailResult.Errno != 0)
            {
                ErrorMessage = detailResult?.GetErrorMsg() ?? "登录失败";
                return;
            }
            var detail = detailResult.Data as IDictionary<string, object>;
            account.UserName = Convert.ToString(detail["user_name"]);
            account.AreaID = detail["area_id"] != null ? Convert.ToInt32(detail["area_id"]) : 0;
            account.UserType = OptUserType.Dianjing;
            account.LoginStatus = LoginState.LoginSuccess;

            this.LoginResult.Accounts.Add(account);
            this.LoginResult.UserType = OptUserType.Dianjing;
            this.LoginResult.LoginStatus = LoginState.LoginSuccess;

            var pv = new PVModel(PVType.AccountLogin, 1);
            pv.ad_user_id = account.UserId;
            _ea.GetEvent<PVAddEvent>().Publish(pv);
        }
    }
}

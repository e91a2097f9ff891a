/*
 * Runs a login dialog that signs in through one of two routes, picked by SelectedAccountType: a
 * Dianjing route or a customer (CRM) route. The login command takes the PasswordBox as its
 * parameter and checks the required fields. It then sends either the MD5 hash of the typed
 * password or a remembered stored value, and the chosen route fills the shared LoginResult. On
 * success, CRM logins unlink local users that share the CRM id but were not returned; each
 * returned account is then pushed into global user state, the remembered-password list in the
 * system config is updated, and the owning window is closed. When the PasswordBox loads, a
 * remembered entry can prefill the form and enter a replay mode that any password edit cancels.
 */
using Microsoft.Practices.ObjectBuilder2;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Services;
using System.Windows.Controls;
using EvroVo.Common.Interfaces;
using EvroVo.Common.Commands;
using System.Windows.Media;
using EvroVo.Common.Extensions;
using NewLife;
using EvroVo.Common.Utils;
using System.Security.Cryptography;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Data;

namespace EvroVo.Module.Account.ViewModels
{
    public partial class LoginViewModel : BindableBase
    {
        /// <summary>
        /// Used to publish the page-view event after a customer login and the account-source event
        /// after local users are unlinked.
        /// </summary>
        private IEventAggregator _ea;
        private IUcenterService ucenterService;
        private IDianjingService dianjingService;
        /// <summary>
        /// Holds the code of the last failed field check, set by ValidateRequiredFileds.
        /// </summary>
        private DianjingErrNo errorNo;
        /// <summary>
        /// Copied into IsNeedAuthCode whenever a non-CRM account type is selected, so switching
        /// back from CRM restores the earlier requirement.
        /// </summary>
        private bool isDianjingNeedAuthCode = false;
        /// <summary>
        /// Receives the first item of the captcha tuple each time GetCaptcha succeeds.
        /// </summary>
        private string scCode = string.Empty;

        /// <summary>
        /// Captured in OnPasswordBoxLoad and null until then; OnPasswordChanged and
        /// OnSelectedAccountTypeChange act on it.
        /// </summary>
        private PasswordBox passwordbox;
        /// <summary>
        /// True while the box shows a dash placeholder and rememberedPsd holds the stored value;
        /// LoginCore then sends rememberedPsd instead of hashing the box text.
        /// </summary>
        private bool isAutoLoginModel = false;
        /// <summary>
        /// The Password value of a remembered config entry, which ProcessPasswordRemember wrote
        /// from the already hashed psd.
        /// </summary>
        private string rememberedPsd = string.Empty;

        /// <summary>
        /// 需要检查是否存在的DianjingID
        /// </summary>
        public long? NeedCheckExistID { get; set; }

        /// <summary>
        /// The command parameter is expected to be the PasswordBox, which LoginCore reads and Close
        /// walks up from.
        /// </summary>
        public IAsyncCommand LoginCmd { get; private set; }

        public DelegateCommand RefreshCaptchaCmd { get; private set; }

        public DelegateCommand<object> PasswordBoxLoadCmd { get; private set; }

        /// <summary>
        /// Shared by every login step: LoginCore clears its accounts, the route methods fill it,
        /// and ProcessPasswordRemember reads UserType and AdvisorId from it.
        /// </summary>
        public  LoginResult LoginResult = new LoginResult();

        public DelegateCommand OnSelectedAccountTypeChangeCmd { get; set; }


        public LoginViewModel(IEventAggregator ea)
        {
            _ea = ea;
            ucenterService = ServiceFactory.GetService<IUcenterService>();
            dianjingService = ServiceFactory.GetService<IDianjingService>();
            // The cancellation token is not passed on; only the parameter reaches Login.
            LoginCmd = AsyncCommand.Create(async (token, para) => await this.Login(para));
            RefreshCaptchaCmd = new DelegateCommand(GetCaptcha);
            PasswordBoxLoadCmd = new DelegateCommand<object>(OnPasswordBoxLoad);

            OnSelectedAccountTypeChangeCmd = new DelegateCommand(OnSelectedAccountTypeChange);


            // Starting value only; each attempt in LoginCore resets it to LoginFail before calling
            // a route.
            LoginResult.LoginStatus = LoginState.ReadyLogin;


        }

        #region 页面绑定属性

        AccountType selectedAccountType;
        public AccountType SelectedAccountType
        {
            get { return selectedAccountType; }
            // Besides storing the value, the setter clears any stale error, mirrors the type into
            // LoginResult, and turns the auth code off for CRM.
            set
            {
                ErrorMessage = string.Empty;
                SetProperty(ref selectedAccountType, value);
                LoginResult.LoginAccountType = value;
                if (value == AccountType.CRM)
                    IsNeedAuthCode = false;
                else
                    IsNeedAuthCode = isDianjingNeedAuthCode;//加载时使用的是最近一次的上
            }
        }

        string userName;
        public string UserName
        {
            get { return userName; }
            set { SetProperty(ref userName, value); }
        }

        /// <summary>
        /// Read by ValidateRequiredFileds only while IsNeedAuthCode is true.
        /// </summary>
        string authCode;
        public string AuthCode
        {
            get { return authCode; }
            set { authCode = value; }
        }

        bool isRemember;
        public bool IsRemember
        {
            get { return isRemember; }
            set { SetProperty(ref isRemember, value); }
        }


        private bool isNeedAuthCode;

        /// <summary>
        /// When true, ValidateRequiredFileds rejects an empty AuthCode.
        /// </summary>
        public bool IsNeedAuthCode
        {
            get { return isNeedAuthCode; }
            set
            {
                isNeedAuthCode = value;
                RaisePropertyChanged();
            }
        }

        private string errorMessage;
        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                errorMessage = value;
                RaisePropertyChanged();
            }
        }

        private byte[] captchaData;
        /// <summary>
        /// Filled with the second item of the tuple returned by GetCaptcha.
        /// </summary>
        public byte[] CaptchaData
        {
            get { return captchaData; }
            set
            {
                captchaData = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Login
        /// <summary>
        /// Checks run in order: user name, then password, then auth code; the first failure sets
        /// errorNo and ErrorMessage and returns false. A whitespace-only user name fails, but a
        /// whitespace-only password passes because only IsNullOrEmpty is used.
        /// </summary>
        private bool ValidateRequiredFileds(string password)
        {
            if (string.IsNullOrWhiteSpace(UserName))
            {
                this.errorNo = DianjingErrNo.UserNameEmpty;
                ErrorMessage = this.errorNo.GetDescription();
                return false;
            }
            // The trimmed name, e.g. "  bob " becomes "bob", is what the service call and the
            // offline-user lookup by name both see.
            UserName = UserName.Trim();

            if (string.IsNullOrEmpty(password))
            {
                this.errorNo = DianjingErrNo.PasswordEmpty;
                ErrorMessage = this.errorNo.GetDescription();
                return false;
            }

            if (this.IsNeedAuthCode)
            {
                if (string.IsNullOrEmpty(AuthCode))
                {
                    errorNo = DianjingErrNo.NeedAuthCode;
                    ErrorMessage = "请输入验证码";
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// A non-zero Errno only sets ErrorMessage, leaving LoginStatus at LoginFail; Errno 0 marks
        /// success and turns each returned item into an account.
        /// </summary>
        private async Task LoginByCustomer(string psd)
        {
            ResultData<object> result = await dianjingService.LoginCustomer(UserName, psd);
            if (result.Errno != 0)
            {
                // Known codes first look up ErrorCodeManager's map and fall back to the enum
                // description if the entry is missing or empty; codes outside the enum get the
                // generic failure text.
                if (Enum.IsDefined(typeof(DianjingErrNo), result.Errno))
                {
                    string description;
                    if (!ErrorCodeManager.Current._errorCodeDescriptionsMap.TryGetValue(result.Errno, out description))
                    {
                        description = "";
                    }
                    if (string.IsNullOrEmpty(description))
                    {
                        description = ((DianjingErrNo)result.Errno).GetDescription() ?? "";
                    }
                    ErrorMessage = description;
                }
                else
                {
                    ErrorMessage = "登录失败";
                }
            }
            else
            {

                // The page-view record keeps ad_user_id at 0 unless a returned account is the
                // current global user.
                var pv = new PVModel(PVType.CrmLogin, 1);
                pv.ad_user_id = 0;

                CrmLoginPv remark = new CrmLoginPv();
                remark.user_id_list = new List<long>();

                LoginResult.LoginStatus = LoginState.LoginSuccess;

                // Data is treated as a sequence of dictionary-like items read by string key.
                foreach (dynamic item in result.Data as IEnumerable<dynamic>)
                {

                    EvroVo.Domain.Models.Account account;

                    account = new EvroVo.Domain.Models.Account
                    {
                        UserName = item["user_name"],
                        UserId = Convert.ToInt64(item["id"]),
                        Token = item["token"],
                        LoginStatus = LoginState.LoginSuccess,
                        SaltCode = item["saltCode"],
                        CRMID = item["advisor_id"]
                    };

                    // crm_role_id is optional, so its presence is checked through
                    // IDictionary.Contains before indexing.
                    if ((item as System.Collections.IDictionary).Contains("crm_role_id"))
                    {
                        account.CrmRoleId = item["crm_role_id"];
                    }
                    account.UserType = OptUserType.CRM;

                    string areaIdStr = item["area_id"];
                    // An empty or null area_id becomes 0; any other value must parse as an int.
                    account.AreaID = !string.IsNullOrEmpty(areaIdStr) ? Convert.ToInt32(areaIdStr) : 0;

                    // login_source is read inside a try, so a failure there leaves LoginSource
                    // unset instead of failing the login; null or empty becomes "".
                    try
                    {
                        string loginSource = item["login_source"];
                        account.LoginSource = (!string.IsNullOrEmpty(loginSource) ? loginSource : "");
                    }
                    catch (Exception)
                    {

                    }

                    this.LoginResult.Accounts.Add(account);
                    if (Global.CurrentUser != null && Global.CurrentUser.UserId == account.UserId)
                    {
                        pv.ad_user_id = account.UserId;
                    }

                    remark.user_id_list.Add(account.UserId);
                    // Overwritten on every pass, so the remark ends up with the last account's
                    // CRMID.
                    remark.crm_id = account.CRMID;


                }

                this.LoginResult.UserType = OptUserType.CRM;
                // LoginCore uses this value to find local users with the same CRM id, and
                // ProcessPasswordRemember uses it as the remembered entry's ID.
                this.LoginResult.AdvisorId = this.LoginResult.Accounts.FirstOrDefault().CRMID;
                pv.remark = remark.ToString();
                _ea.GetEvent<PVAddEvent>().Publish(pv);

            }

        }

        /// <summary>
        /// psd arrives already hashed, or as the replayed stored value, so the config never
        /// receives the typed text. At most one entry per user name is expected, since
        /// SingleOrDefault throws on more.
        /// </summary>
        private void ProcessPasswordRemember(string psd, object psdCtl)
        {
            //密码记录部分
            SystemConfig config = Global.GetSystemConfig();

            var offlineUser = config.OfflineUsers
                .SingleOrDefault(b => b.UserName == this.UserName);

            if (IsRemember)
            {

                var userType = this.LoginResult.UserType;
                if (offlineUser != null)
                {
                    offlineUser.Password = psd;
                    // The typed length is kept so OnPasswordBoxLoad can show a placeholder of
                    // equal length; in replay mode the box holds dashes of that same length.
                    offlineUser.PasswordLength = ((psdCtl as PasswordBox).Password.Length);
                    offlineUser.AccountType = userType;
                }
                else
                {
                    offlineUser = new NativeUser()
                    {
                        UserName = this.UserName,
                        Password = psd,
                        PasswordLength = ((psdCtl as PasswordBox).Password.Length),
                        AccountType = userType
                    };
                    config.OfflineUsers.Add(offlineUser);
                }

                // Sets the ID that OnPasswordBoxLoad later matches on: the first account's UserId
                // for Dianjing, otherwise AdvisorId parsed as a long, which throws if it is not
                // numeric.
                if (userType == OptUserType.Dianjing && this.LoginResult.Accounts.Count > 0)
                {
                    offlineUser.ID = this.LoginResult.Accounts.First().UserId;
                }
                else if (userType != OptUserType.Dianjing && !string.IsNullOrEmpty(this.LoginResult.AdvisorId))
                {
                    offlineUser.ID = Convert.ToInt64(this.LoginResult.AdvisorId);
                }
            }
            else
            {
                // Unticking remember on a successful login removes any saved entry for this name.
                if (offlineUser != null)
                {
                    config.OfflineUsers.Remove(offlineUser);
                }
            }

            // Saved in both branches, so both additions and removals persist.
            Global.SaveSystemConfig(config);
        }

        protected async Task<LoginState> LoginCore(object psdCtl)
        {
            // With no PasswordBox, psd is null and validation stops with PasswordEmpty.
            var passwordbox = psdCtl as PasswordBox;

            string psd = passwordbox?.Password;


            ErrorMessage = string.Empty;
            // Failing and clearing up front keeps a previous attempt's status and accounts from
            // leaking into this one.
            LoginResult.LoginStatus = LoginState.LoginFail;
            this.LoginResult.Accounts.Clear();
            if (!this.ValidateRequiredFileds(psd))
            {
                return LoginState.LoginFail;
            }

            // In replay mode the box holds only dashes, so the stored value is sent; otherwise the
            // typed text is MD5-hashed before either route sees it.
            psd = isAutoLoginModel ? rememberedPsd : CommonHelper.GetMd5Hash(psd);


            if (this.SelectedAccountType == AccountType.Dianjing)
            {
                await this.LoginByDianjingUser(psd);
            }
            else
            {
                await this.LoginByCustomer(psd);
            }

            if (this.LoginResult.LoginStatus == LoginState.LoginSuccess)
            {

                // Only non-Dianjing logins reconcile local users against the CRM id.
                if (this.LoginResult.UserType != OptUserType.Dianjing)
                {
                    using (var uow = DBContext.CreateUnitOfWork(false))
                    {
                        var crmID = this.LoginResult.AdvisorId;
                        var userRepo = uow.GetRepository<IUserRepository>();
                        if (!String.IsNullOrEmpty(crmID))
                        {
                            // Finds local users whose CrmIDs equals the advisor id and whose
                            // OptUserType equals this login's type.
                            var users = userRepo.FindItems(statement =>
                            {
                                statement
                                    .Where($"{nameof(AdUser.CrmIDs):C}=@CrmID and {nameof(AdUser.OptUserType):C}=@UserType")
                                    .WithParameters(new { CrmID = crmID, UserType = this.LoginResult.UserType });
                            });

                            if (users != null && users.Count() > 0)
                            {
                                var hasUpdate = false;
                                foreach (var item in users)
                                {

                                    // Any such user missing from the returned accounts is reverted
                                    // to Dianjing with its CRM fields cleared. For example, if
                                    // users 5 and 7 both carry CRM id "12" but only 5 is returned,
                                    // then 7 is cleared.
                                    if (this.LoginResult.Accounts.Count(b => b.UserId == item.ID) <= 0)
                                    {
                                        item.CrmIDs = string.Empty;
                                        item.CrmName = string.Empty;
                                        item.OptUserType = OptUserType.Dianjing;

                                        userRepo.Update(item);
                                        hasUpdate = true;

                                        if (Global.CurrentUser != null && Global.CurrentUser.UserId == item.ID)
                                        {
                                            // Keeps the in-memory current user aligned with the
                                            // now empty CrmIDs.
                                            Global.CurrentUser.CRMID = item.CrmIDs;
                                        }
                                    }


                                }

                                if (hasUpdate)
                                {
                                    // Published at most once, after the loop, and only if a user
                                    // was changed.
                                    _ea?.GetEvent<AccountSourceChangedEvent>().Publish();
                                }

                            }
                        }

                        // Committed whether or not any user was updated.
                        uow.Commit();

                    }
                }

                // Every returned account is stamped and registered; the one matching the current
                // global user also has its session fields copied over.
                foreach (var item in this.LoginResult.Accounts)
                {
                    item.LoginTime = DateTime.Now;
                    Global.UpdateActiveUser(item);
                    if (Global.CurrentUser != null && Global.CurrentUser.UserId == item.UserId)
                    {
                        Global.CurrentUser.LoginStatus = item.LoginStatus;
                        Global.CurrentUser.Q = item.Q;
                        Global.CurrentUser.T = item.T;
                        Global.CurrentUser.YestodayConsume = item.YestodayConsume;
                        Global.CurrentUser.SaltCode = item.SaltCode;
                        Global.CurrentUser.CRMID = item.CRMID;
                        Global.CurrentUser.CrmRoleId = item.CrmRoleId;
                        Global.CurrentUser.Token = item.Token;
                        Global.CurrentUser.LoginSource = item.LoginSource;
                        Global.CurrentUser.LoginTime = DateTime.Now;
                        Global.CurrentUser.AreaID = item.AreaID;
                        Global.CurrentUser.UserType = item.UserType;
                    }
                }

                // Runs only after a success, so a failed attempt never changes the remembered
                // entries.
                this.ProcessPasswordRemember(psd, psdCtl);
                return LoginState.LoginSuccess;
            }

            return LoginState.LoginFail;
        }

        /// <summary>
        /// Closes the window only on success, so a failed attempt keeps the dialog and its
        /// ErrorMessage visible.
        /// </summary>
        protected virtual async Task<LoginState> Login(object psdCtl)
        {
            var loginResult = await LoginCore(psdCtl);
            if (loginResult == LoginState.LoginSuccess)
                Close(psdCtl as DependencyObject);

            return loginResult;
        }


        #endregion

        #region Interactive

        /// <summary>
        /// Subscribes to password edits, then, when NeedCheckExistID is set and the config has
        /// entries, tries to prefill the form from a remembered entry.
        /// </summary>
        private void OnPasswordBoxLoad(object control)
        {
            passwordbox = control as PasswordBox;
            passwordbox.PasswordChanged += OnPasswordChanged;

            SystemConfig config = Global.GetSystemConfig();

            if (NeedCheckExistID != null && config.OfflineUsers.Count > 0)
            {
                // First looks for a remembered Dianjing entry whose ID is NeedCheckExistID.
                var user = config.OfflineUsers.FirstOrDefault(b => b.ID == NeedCheckExistID.Value && b.AccountType == OptUserType.Dianjing);
                if (user == null)
                {
                    //根据名片就查询对应的跑车名片
                    long crmID;
                    // Fallback: loads the local user by key, parses its CrmIDs as a long, and
                    // looks for a non-Dianjing entry with that ID; "12" matches an entry with ID
                    // 12.
                    var item = DBContext
                        .GetRepository<IUserRepository>()
                        .GetItemByKey(new AdUser { ID = NeedCheckExistID.Value });
                    if (long.TryParse(item.CrmIDs, out crmID))
                    {
                        user = config.OfflineUsers.FirstOrDefault(b => b.ID == crmID && b.AccountType != OptUserType.Dianjing);
                    }
                }
                if (user != null)
                {
                    // SuperDianjingUser entries also map to the Dianjing type; this setter also
                    // clears errors and sets IsNeedAuthCode.
                    SelectedAccountType = user.AccountType == OptUserType.Dianjing || user.AccountType == OptUserType.SuperDianjingUser ?
                        AccountType.Dianjing :
                        AccountType.CRM;

                    UserName = user.UserName;
                    string pwd = string.Empty;
                    // Placeholder of dashes matching the saved length; a length of 6 gives
                    // "------".
                    pwd = pwd.PadRight(user.PasswordLength, '-');
                    // This raises PasswordChanged while isAutoLoginModel is still false, so the
                    // placeholder survives; the flag must be set only after this line.
                    passwordbox.Password = pwd;
                    IsRemember = true;
                    this.rememberedPsd = user.Password;
                    isAutoLoginModel = true;
                }
            }
        }


        /// <summary>
        /// The first edit made in replay mode clears the box and drops the stored value, so the
        /// user must type the whole password.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (isAutoLoginModel)
            {
                passwordbox?.Clear();

                isAutoLoginModel = false;
                this.rememberedPsd = string.Empty;
            }

        }



        /// <summary>
        /// Resets the name, password and remember flag; emptying a placeholder password also ends
        /// replay mode through OnPasswordChanged.
        /// </summary>
        private void OnSelectedAccountTypeChange()
        {
            this.UserName = string.Empty;
            if (passwordbox != null)
            {
                passwordbox.Password = string.Empty;
            }

            IsRemember = false;
        }

        /// <summary>
        /// A null result only sets ErrorMessage; otherwise both captcha fields are updated.
        /// </summary>
        async void GetCaptcha()
        {
            var captcha = await ucenterService.GetCaptcha();
            if (captcha == null)
            {
                this.ErrorMessage = "获取验证码失败";
            }
            else
            {
                this.scCode = captcha.Item1;
                this.CaptchaData = captcha.Item2;
            }

        }


        /// <summary>
        /// Walks up the visual tree to the first Window ancestor and closes it; if there is none,
        /// nothing happens.
        /// </summary>
        protected void Close(DependencyObject control)
        {
            var dp = control;
            while (dp != null && !(dp is Window))
            {
                dp = VisualTreeHelper.GetParent(dp);
            }

            if (dp != null)
            {
                (dp as Window).Close();
            }
        }

        #endregion
    }

}

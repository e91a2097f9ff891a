/*
 * Fetches an account's details from the online service, maps them onto a stored or new AdUser,
 * then persists and broadcasts that user through a fluent chain. Callers run
 * GetAccountGeneralInfoFromOnline first, then SaveToDB and
 * UpdateCurrentUserAndBroadCastAccountInfoChangedEvent, each returning the same instance. The
 * fetch sets User and _IsUserExist, and the later steps read that shared state. If the fetch was
 * skipped or given a null account, the later steps do nothing.
 */
using EvroVo.Common.Extensions;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// 用于更新账户信息的工具包
    /// </summary>
    public class AccountInfoUpdater {

        IUserRepository _UserRepository = DBContext.GetRepository<IUserRepository>();

        /// <summary>
        /// 账户对应的用户
        /// </summary>
        public AdUser User { get; private set; }

        /// <summary>
        /// Null until a successful fetch. True means the user row already exists and SaveToDB
        /// updates it; false means SaveToDB inserts a new row.
        /// </summary>
        bool? _IsUserExist = null;

        public static AccountInfoUpdater Create() {
            return new AccountInfoUpdater();
        }

        public async Task<AccountInfoUpdater> GetAccountGeneralInfoFromOnline(Account account) {
            if (account == null) return this;
            var generalInfo = await ServiceFactory.GetService<IDianjingService>().GetAccountDetail(account) as ResultData;
            // Only Errno 0 counts as success; any other code raises an exception carrying the
            // service's error message.
            if (generalInfo != null && generalInfo.Errno == 0)
            {
                var json = generalInfo.Data as IDictionary<string, object>;
                // Loading the existing row first keeps any AdUser columns the response does not
                // overwrite when the row is later updated.
                var user = _UserRepository.GetItemByKey(new AdUser { ID = account.UserId });
                _IsUserExist = user != null;
                User = _IsUserExist.Value ? user : new AdUser { ID = account.UserId };
                // Keys read with the indexer must be present in the response, because the
                // dictionary indexer throws for a missing key. Only match_test_user, star_level
                // and industry_tags_access are checked with ContainsKey first.
                User.UserName = Convert.ToString(json["user_name"]);
                User.UserIndustryID = Convert.ToInt32(json["user_industry"]);
                User.CompanyName = json["company_name"] == null ? string.Empty : Convert.ToString(json["company_name"]);
                User.CompanyAddress = json["company_address"] == null ? string.Empty : Convert.ToString(json["company_address"]);
                User.IsMedical = Convert.ToInt32(json["is_medical"]);
                User.IsOCPC = Convert.ToInt32(json["is_ocpc"]) == 1;
                // This flag is set true when the service reports 0, unlike is_ocpc and
                // is_deeplink, which are true on 1.
                User.IsAdvertMUrlWhite = Convert.ToInt32(json["is_advert_murl_white"]) == 0;
                User.IpExcludeLimit = Convert.ToInt32(json["ip_exclude_limit"]);
                User.IsRefine = json.ContainsKey("match_test_user") && Convert.ToInt32(json["match_test_user"]) == 1;
                User.IsDeepLink = Convert.ToInt32(json["is_deeplink"]) == 1;
                User.StarLevel = json.ContainsKey("star_level") ? Convert.ToInt32(json["star_level"]) : -1;
                User.PlanDeviceType = Convert.ToInt32(json["plan_device_type"]);
                User.Balance = Convert.ToDecimal(json["balance"]);
                // The budget and its backup copy, and below them the IP list and its backup, start
                // from the same fetched value.
                User.BudgetBackup = User.Budget = Convert.ToDecimal(json["quota_dianjing"]);
                User.ExcludeIps = User.ExcludeIpsBackup = Convert.ToString(json["ips"]);
                User.Website = Convert.ToString(json["website"]);
                User.AllowWebsite = Convert.ToString(json["allowwebsite"]);
                User.MobileAllowWebsite = Convert.ToString(json["mobile_allowwebsite"]);
                User.AreaID = json["area_id"] != null ? Convert.ToInt32(json["area_id"]) : 0;
                User.IndustryTagsAccess = json.ContainsKey("industry_tags_access") ? Convert.ToInt32(json["industry_tags_access"]) : 0;
                return this;
            }
            else
            {
                throw new Exception(string.Concat("更新账户信息失败：", generalInfo.GetErrorMsg()));
            }
        }

        public AccountInfoUpdater SaveToDB() {
            if (User != null && _IsUserExist.HasValue) {
                if (_IsUserExist.Value) {
                    _UserRepository.Update(User);
                } else {
                    _UserRepository.Insert(User);
                }
            }
            return this;
        }

        public AccountInfoUpdater UpdateCurrentUserAndBroadCastAccountInfoChangedEvent() {
            if (User == null) return this;
            // The logged-in user's cached info is refreshed, and a separate event raised, only
            // when the fetched user is that same account. The general update event below is
            // published for every non-null User.
            if (Global.CurrentUser != null && Global.CurrentUser.UserId == User.ID) {
                Global.CurrentUser.UpdateFromAdUser(User);
                Global.EventAggregator
                    .GetEvent<CurrentUserAccountInfoChangeEvent>()
                    .Publish();
            }
            Global.EventAggregator
                .GetEvent<UpdateAccountInfoEvent>()
                .Publish(User);
            return this;
        }
    }

}

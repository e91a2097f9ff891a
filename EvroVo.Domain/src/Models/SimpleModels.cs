/*
 * Defines two bindable models built on Prism's BindableBase. Account holds a user's profile,
 * filled from an AdUser by UpdateFromAdUser, plus session data (Q, T, Token, login status and
 * time) that Global copies between account objects; only some of its setters raise change
 * notifications. Consume keeps view, click and cost counts and exposes click rate and average
 * price per click as computed properties. Each stored setter raises change events for the computed
 * values that depend on it.
 */
using Prism.Mvvm;
using System;
using System.ComponentModel;
using NewLife;

namespace EvroVo.Domain.Models {
    public class Account : BindableBase {
        private long _userId;
        [Description("Id")]
        public long UserId {
            get => _userId;
            set => _userId = value;
        }

        private string _userName;
        [Description("昵称")]
        public string UserName {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        [Description("所属行业")]
        public int UserIndustryID { get; set; }

        [Description("公司网址或者常去网站")]
        public string Website { get; set; }

        [Description("允许的网址")]
        public string AllowWebsite { get; set; }

        [Description("允许的M版网址")]
        public string MobileAllowWebsite { get; set; }

        [Description("地域")]
        public int AreaID { get; set; }

        [Description("是否是医疗相关行业")]
        public bool IsMedical { get; set; }

        [Description("是否开启唤醒API")]
        public bool IsDeepLink { get; set; }

        [Description("OCPC状态")]
        public bool IsOCPC { get; set; }
        [Description("是否开启资讯类M域名推广")]
        public bool IsAdvertMUrlWhite { get; set; }
        [Description("账户IP黑名单上限")]
        public int IpExcludeLimit { get; set; }
        [Description("拥有整个行业等级从这些个用户之中自动顺延来的树形的行业等级")]
        private int industryTagsAccess = 0;

        public int IndustryTagsAccess {
            get => industryTagsAccess;
            set => SetProperty(ref industryTagsAccess, value);
        }

        [Description("账户预算")]
        private decimal budget = 0;
        public decimal Budget {
            get => budget;
            set => SetProperty(ref budget, value);
        }

        [Description("账户消费额")]
        private decimal yestodayConsume = 0;
        public decimal YestodayConsume {
            get => yestodayConsume;
            set => SetProperty(ref yestodayConsume, value);
        }

        [Description("是否实时刷新")]
        private bool isRefine = false;
        public bool IsRefine {
            get => isRefine;
            set => SetProperty(ref isRefine, value);
        }

        [Description("用户权重")]
        private int? starLevel = null;
        public int? StarLevel {
            get => starLevel;
            set => SetProperty(ref starLevel, value);
        }

        [Description("手机平台终端类型限制")]
        private int planDeviceType = 0;
        public int PlanDeviceType {
            get => planDeviceType;
            set => SetProperty(ref planDeviceType, value);
        }

        /// <summary>
        /// Q, T and Token are plain fields with no change notification. UpdateFromAdUser does not
        /// set them; Global's CurrentUser setter copies them from the matching ActiveUsers entry.
        /// </summary>
        private string _q;
        public string Q {
            get => _q;
            set => _q = value;
        }

        private string _t;
        public string T {
            get => _t;
            set => _t = value;
        }


        private string _token;
        public string Token {
            get => _token;
            set => _token = value;
        }

        #region 其他登陆者这边的
        /// <summary>
        /// 登陆渠道
        /// </summary>
        private string _loginSource;
        public string LoginSource {
            get => _loginSource;
            set => _loginSource = value;
        }

        public string SaltCode { get; set; }

        public string CRMID { get; set; }

        public string CrmRoleId { get; set; }

        public OptUserType UserType { get; set; }
        #endregion

        /// <summary>
        /// Starts as ReadyLogin and the setter raises no PropertyChanged; Global treats only
        /// LoginSuccess as signed in.
        /// </summary>
        private LoginState _loginStatus = LoginState.ReadyLogin;
        public LoginState LoginStatus {
            get => _loginStatus;
            set {
                _loginStatus = value;
            }
        }

        public DateTime LoginTime { get; set; }

        public DianjingErrNo DetailErrorNo { get; set; }

        private string detailErrorMsg = null;

        /// <summary>
        /// Falls back to the enum description of DetailErrorNo whenever the stored message is null
        /// or empty, so assigning "" restores the default text.
        /// </summary>
        public string DetailErrorMsg {
            get {
                if (string.IsNullOrEmpty(detailErrorMsg)) {
                    return EnumHelper.GetDescription(DetailErrorNo);
                }
                return detailErrorMsg;
            }
            set {
                detailErrorMsg = value;
            }
        }


        /// <summary>
        /// 从User更新
        /// </summary>
        /// <param name="user"></param>
        public virtual void UpdateFromAdUser(AdUser user) {
            UserId = user.ID;
            UserName = user.UserName;
            CRMID = user.CrmIDs;

            UserIndustryID = user.UserIndustryID;
            Website = user.Website;
            AllowWebsite = user.AllowWebsite;
            MobileAllowWebsite = user.MobileAllowWebsite;
            Budget = user.Budget;

            PlanDeviceType = user.PlanDeviceType;
            AreaID = user.AreaID;
            IsMedical = user.IsMedical == 1;
            IsRefine = user.IsRefine;
            IsDeepLink = user.IsDeepLink;
            StarLevel = user.StarLevel;
            IsOCPC = user.IsOCPC;
            IpExcludeLimit = user.IpExcludeLimit;
            IsAdvertMUrlWhite = user.IsAdvertMUrlWhite;
            IndustryTagsAccess = user.IndustryTagsAccess;
        }

    }

    public class Consume : BindableBase {

        private long views = 0;
        [Description("展现量")]
        public long Views {
            get => views;
            // Each stored setter assigns and notifies even when the value is unchanged. It also
            // notifies the computed properties that read it: Views affects ClickRate, Clicks
            // affects both, and Cost affects PricePerClick.
            set {
                views = value;
                RaisePropertyChanged("Views");
                RaisePropertyChanged("ClickRate");
            }
        }

        private long clicks = 0;
        [Description("点击量")]
        public long Clicks {
            get => clicks;
            set {
                clicks = value;
                RaisePropertyChanged("Clicks");
                RaisePropertyChanged("PricePerClick");
                RaisePropertyChanged("ClickRate");
            }
        }

        private double cost = 0;
        [Description("消费")]
        public double Cost {
            get => cost;
            set {
                cost = value;
                RaisePropertyChanged("Cost");
                RaisePropertyChanged("PricePerClick");
            }
        }

        [Description("点击均价")]
        public double PricePerClick {
            // Average cost per click, 0 when there are no clicks instead of dividing by zero; for
            // example, Cost 50 and Clicks 20 give 2.5.
            get {
                if (Clicks != 0)
                    return Cost / Clicks;
                return 0;
            }
        }

        public double ClickRate {
            get {
                // Both counts are cast to double, so 30 clicks and 1000 views give 0.03 rather
                // than integer division's 0; zero views give 0.
                if (Views != 0)
                    return (double)Clicks / (double)Views;
                return 0;
            }
        }
    }
}

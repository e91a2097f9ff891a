/*
 * Holds one search keyword of an ad group as a bindable view model. It carries the keyword's IDs
 * and the plan and group it belongs to, editable settings with paired backup copies, review states
 * and statistics. Setters use Prism's SetProperty, so bound views refresh only on a real change.
 * The price setters also raise change notices for the derived properties that read them.
 * SetAdPlanInfo and SetAdGroupInfo copy plan and group details in, UpdateLocalStatus marks the
 * keyword Modify or Default by comparing values against their backups, and ToEntity copies the
 * stored subset into an AdSearchKeywords entity.
 */
using EvroVo.Common.Utils;
using EvroVo.Controls.Data;
using EvroVo.Domain.Validation;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using EvroVo.Common.Validation;

namespace EvroVo.Domain.Models
{
    public class AdSearchKeywordsModel : BindableBase, IMaterialModel
    {
        /// <summary>
        /// Local key of the keyword, which ToEntity writes to the entity's ID. AdSearchKeywordsID
        /// is carried alongside it as a separate identifier.
        /// </summary>
        public long ID
        {
            get { return _ID; }
            set { SetProperty(ref _ID, value); }
        }
        /// <summary>
        /// AdPlanLocalID and AdGroupLocalID hold the local IDs of the owning plan and group.
        /// SetAdPlanInfo takes plan.ID and SetAdGroupInfo takes model.ID for them, and they are
        /// kept apart from AdPlanID and AdGroupID.
        /// </summary>
        public long AdPlanLocalID
        {
            get { return _AdPlanLocalID; }
            set { SetProperty(ref _AdPlanLocalID, value); }
        }
        public long AdGroupLocalID
        {
            get { return _AdGroupLocalID; }
            set { SetProperty(ref _AdGroupLocalID, value); }
        }
        public long AdPlanID
        {
            get { return _AdPlanID; }
            set { SetProperty(ref _AdPlanID, value); }
        }
        public string AdPlanTitle
        {
            get { return _AdPlanTitle; }
            set { SetProperty(ref _AdPlanTitle, value); }
        }
        public EnableState? AdPlanStatus
        {
            get { return _AdPlanStatus; }
            set { SetProperty(ref _AdPlanStatus, value); }
        }
        /// <summary>
        /// MPercentDisplay reads this value, but setting it raises no notice for MPercentDisplay.
        /// The device must therefore be set before MPercent for the display value to refresh, which
        /// is the order SetAdPlanInfo uses.
        /// </summary>
        public ReleaseDeviceType? AdPlanDevice
        {
            get { return _AdPlanDevice; }
            set { SetProperty(ref _AdPlanDevice, value); }
        }
        public decimal? AdPlanExpAmt
        {
            get { return _AdPlanExpAmt; }
            set { SetProperty(ref _AdPlanExpAmt, value); }
        }
        public decimal? MPercent
        {
            get
            {
                return _MPercent;
            }
            // Raises MPercentDisplay every time, even when SetProperty finds the value unchanged,
            // because the displayed result also depends on AdPlanDevice.
            set
            {
                SetProperty(ref _MPercent, value);
                this.RaisePropertyChanged(nameof(MPercentDisplay));
            }
        }
        /// <summary>
        /// Returns null when the plan device is Mobile. With any other device, or no device, it
        /// returns the stored MPercent; for example, device null and MPercent 1.2 yields 1.2.
        /// </summary>
        public decimal? MPercentDisplay
        {
            get
            {
                if (AdPlanDevice.HasValue)
                {
                    if (AdPlanDevice.Value==ReleaseDeviceType.Mobile)
                    {
                        return null;
                    }
                }
                return _MPercent;                
            }
        }
        public long AdGroupID
        {
            get { return _AdGroupID; }
            set { SetProperty(ref _AdGroupID, value); }
        }
        public string AdGroupTitle
        {
            get { return _AdGroupTitle; }
            set { SetProperty(ref _AdGroupTitle, value); }
        }
        /// <summary>
        /// The group's bid, which DisplayPrice and SortPrice use whenever the keyword has no price
        /// of its own. That is why this setter notifies every price-derived property.
        /// </summary>
        public decimal? AdGroupPrice
        {
            get { return _AdGroupPrice; }
            set
            {
                SetProperty(ref _AdGroupPrice, value);
                this.RaisePropertyChanged(nameof(DisplayPrice));
                this.RaisePropertyChanged(nameof(SortPrice));
                this.RaisePropertyChanged(nameof(DisplayLeft3Price));
                this.RaisePropertyChanged(nameof(DisplayLeftPrice));
                this.RaisePropertyChanged(nameof(DisplayMinPrice));
            }
        }
        public long AdSearchKeywordsID
        {
            get { return _AdSearchKeywordsID; }
            set { SetProperty(ref _AdSearchKeywordsID, value); }
        }
        public long AdUserID
        {
            get { return _AdUserID; }
            set { SetProperty(ref _AdUserID, value); }
        }
        public string Keyword
        {
            get { return _Keyword; }
            set { SetProperty(ref _Keyword, value); }
        }
        /// <summary>
        /// KeywordBackup and the other Backup properties hold a baseline copy of the editable
        /// values. UpdateLocalStatus compares only Price, Status, MatchType and the three URLs
        /// against their backups; the keyword, tag and unpopular-word backups take no part in that
        /// check.
        /// </summary>
        public string KeywordBackup
        {
            get { return _KeywordBackup; }
            set { SetProperty(ref _KeywordBackup, value); }
        }
        public int KeywordByteLength
        {
            get { return _KeywordByteLength; }
            set { SetProperty(ref _KeywordByteLength, value); }
        }
        public MatchType? MatchType
        {
            get
            {
                return _MatchType;
            }
            // Unlike the other setters, this assigns the field directly and raises PropertyChanged
            // on every set, even when the value is the same.
            set
            {
                this._MatchType = value;
                this.RaisePropertyChanged(nameof(MatchType));
            }
        }
        public string MatchTypeStr
        {
            get { return _MatchTypeStr; }
            set { SetProperty(ref _MatchTypeStr, value); }
        }
        public MatchType? MatchTypeBackup
        {
            get { return _MatchTypeBackup; }
            set { SetProperty(ref _MatchTypeBackup, value); }
        }
        /// <summary>
        /// The keyword's own bid. A null or 0 value means the group price applies instead (see
        /// SortPrice).
        /// </summary>
        public decimal? Price
        {
            get { return _Price; }
            set
            {
                SetProperty(ref _Price, value);
                this.RaisePropertyChanged(nameof(DisplayPrice));
                this.RaisePropertyChanged(nameof(SortPrice));
                this.RaisePropertyChanged(nameof(DisplayLeft3Price));
                this.RaisePropertyChanged(nameof(DisplayLeftPrice));
                this.RaisePropertyChanged(nameof(DisplayMinPrice));
            }
        }
        /// <summary>
        /// Shows the keyword price only when it is above 0. Otherwise it shows the group price in
        /// angle brackets, with null counted as 0; for example, Price null and AdGroupPrice 1.5
        /// gives "&lt;1.5&gt;", and AdGroupPrice null gives "&lt;0&gt;".
        /// </summary>
        public string DisplayPrice { get {
                if (Price.HasValue)
                {
                    if (Price.Value>0)
                    {
                        return Price.Value.ToString();
                    }
                }
                return String.Format("<{0}>",AdGroupPrice.GetValueOrDefault());
            } }
        /// <summary>
        /// The effective bid used by the three threshold displays below. It is Price unless Price
        /// is null or 0, in which case it is AdGroupPrice, which may itself be null.
        /// </summary>
        public decimal? SortPrice { get { return Price == 0 || Price == null ? AdGroupPrice : Price; } }
        public decimal? PriceBackup
        {
            get { return _PriceBackup; }
            set { SetProperty(ref _PriceBackup, value); }
        }
        public string Url
        {
            get { return _Url; }
            set { SetProperty(ref _Url, value); }
        }
        public string UrlBackup
        {
            get { return _UrlBackup; }
            set { SetProperty(ref _UrlBackup, value); }
        }
        public string MUrl
        {
            get { return _MUrl; }
            set { SetProperty(ref _MUrl, value); }
        }
        public string MUrlBackup
        {
            get { return _MUrlBackup; }
            set { SetProperty(ref _MUrlBackup, value); }
        }
        public string DeepLinkUrl
        {
            get { return _DeepLinkUrl; }
            set { SetProperty(ref _DeepLinkUrl, value); }
        }
        public string DeepLinkUrlBackup
        {
            get { return _DeepLinkUrlBackup; }
            set { SetProperty(ref _DeepLinkUrlBackup, value); }
        }
        public string Tag
        {
            get { return _Tag; }
            set { SetProperty(ref _Tag, value); }
        }
        public string TagBackup
        {
            get { return _TagBackup; }
            set { SetProperty(ref _TagBackup, value); }
        }
        public int? UnpopularWordsTag
        {
            get { return _UnpopularWordsTag; }
            set { SetProperty(ref _UnpopularWordsTag, value); }
        }
        public int? UnpopularWordsTagBackup
        {
            get { return _UnpopularWordsTagBackup; }
            set { SetProperty(ref _UnpopularWordsTagBackup, value); }
        }
        public TagStatus TagStatus
        {
            get { return _TagStatus; }
            set { SetProperty(ref _TagStatus, value); }
        }
        public int Score
        {
            get { return _Score; }
            set { SetProperty(ref _Score, value); }
        }
        public int MScore
        {
            get { return _MScore; }
            set { SetProperty(ref _MScore, value); }
        }
        /// <summary>
        /// Setting it refreshes only DisplayMinPrice. Changes to SortPrice are announced by the
        /// Price and AdGroupPrice setters.
        /// </summary>
        public decimal? MinPrice
        {
            get { return _MinPrice; }
            set
            {
                SetProperty(ref _MinPrice, value);
                this.RaisePropertyChanged(nameof(DisplayMinPrice));
            }
        }
        /// <summary>
        /// Shows MinPrice only when the effective bid is missing or below it; a lifted comparison
        /// against a null MinPrice is false. For example, with Price 0, AdGroupPrice 0.8 and
        /// MinPrice 1.2, SortPrice is 0.8, which is below 1.2, so 1.2 is shown. With Price 2 the
        /// result is null.
        /// </summary>
        public decimal? DisplayMinPrice
        {
            get { return SortPrice == null || SortPrice < MinPrice ? MinPrice : null; }
        }
        public decimal? LeftPrice
        {
            get { return _LeftPrice; }
            set
            {
                SetProperty(ref _LeftPrice, value);
                this.RaisePropertyChanged(nameof(DisplayLeftPrice));
            }
        }
        /// <summary>
        /// Applies the same rule as DisplayMinPrice, using LeftPrice as the threshold.
        /// </summary>
        public decimal? DisplayLeftPrice
        {
            get { return SortPrice == null || SortPrice < LeftPrice ? LeftPrice : null; }
        }
        public decimal? Left3Price
        {
            get { return _Left3Price; }
            set
            {
                SetProperty(ref _Left3Price, value);
                this.RaisePropertyChanged(nameof(DisplayLeft3Price));
            }
        }
        /// <summary>
        /// Applies the same rule again, using Left3Price as the threshold.
        /// </summary>
        public decimal? DisplayLeft3Price
        {
            get { return SortPrice == null || SortPrice < Left3Price ? Left3Price : null; }
        }
        /// <summary>
        /// The setter stores the value without raising PropertyChanged.
        /// </summary>
        public string DisplayStatusStr
        {
            get { return _DisplayStatusStr; }
            set { _DisplayStatusStr = value; }
        }
        public KeywordsDisplayStatus? DisplayStatus
        {
            get { return _DisplayStatus; }
            set { SetProperty(ref _DisplayStatus, value); }
        }
        public string RejectCause
        {
            get { return _RejectCause; }
            set { SetProperty(ref _RejectCause, value); }
        }
        public EnableState? Status
        {
            get { return _Status; }
            set { SetProperty(ref _Status, value); }
        }
        public EnableState? StatusBackup
        {
            get { return _StatusBackup; }
            set { SetProperty(ref _StatusBackup, value); }
        }
        public KeywordsDisplayMStatus? MDisplayStatus
        {
            get { return _MDisplayStatus; }
            set { SetProperty(ref _MDisplayStatus, value); }
        }
        public string MRejectCause
        {
            get { return _MRejectCause; }
            set { SetProperty(ref _MRejectCause, value); }
        }
        /// <summary>
        /// UpdateLocalStatus reads and writes this edit state, and ToEntity stores it as an int?.
        /// </summary>
        public LocalOperateState? LocalStatus
        {
            get { return _LocalStatus; }
            set { SetProperty(ref _LocalStatus, value); }
        }
        public KeywordsIsWildcard? IsWildcard
        {
            get { return _IsWildcard; }
            set { SetProperty(ref _IsWildcard, value); }
        }
        public string WildcardCause
        {
            get { return _WildcardCause; }
            set { SetProperty(ref _WildcardCause, value); }
        }
        public bool? IsError
        {
            get { return _IsError; }
            set { SetProperty(ref _IsError, value); }
        }
        public string Errors
        {
            get { return _Errors; }
            set { SetProperty(ref _Errors, value); }
        }
        /// <summary>
        /// TotalCost through CPC are statistics, and ToEntity does not copy them.
        /// </summary>
        public decimal TotalCost
        {
            get { return _TotalCost; }
            set { SetProperty(ref _TotalCost, value); }
        }
        public int Views
        {
            get { return _Views; }
            set { SetProperty(ref _Views, value); }
        }
        public int Clicks
        {
            get { return _Clicks; }
            set { SetProperty(ref _Clicks, value); }
        }
        public decimal Ctr
        {
            get { return _Ctr; }
            set { SetProperty(ref _Ctr, value); }
        }
        public decimal CPC
        {
            get { return _CPC; }
            set { SetProperty(ref _CPC, value); }
        }
        public DateTime LocalUpdateTime
        {
            get { return _LocalUpdateTime; }
            set { SetProperty(ref _LocalUpdateTime, value); }
        }

        /// <summary>
        /// Copies the plan's details onto the keyword, so plan must not be null. Device and Status
        /// are cast to nullable enums. MPercent is set after the device so that its MPercentDisplay
        /// notice reflects the new device.
        /// </summary>
        public void SetAdPlanInfo(AdPlan plan)
        {
            this.AdPlanID = plan.AdPlanID;
            this.AdPlanLocalID = plan.ID;
            this.AdPlanTitle = plan.Title;
            this.AdPlanDevice = (ReleaseDeviceType?)plan.Device;
            this.AdPlanExpAmt = plan.ExpAmt;
            this.AdPlanStatus = (EnableState?)plan.Status;
            this.MPercent = plan.MPercent;
        }
        /// <summary>
        /// Copies both plan and group details from a group model, but not MPercent, which keeps its
        /// current value. Assigning AdGroupPrice raises the notices for all price-derived display
        /// properties.
        /// </summary>
        public void SetAdGroupInfo(AdGroupModel model)
        {
            this.AdPlanLocalID = model.AdPlanLocalID;
            this.AdPlanID = model.AdPlanID;
            this.AdPlanTitle = model.AdPlanTitle;
            this.AdPlanStatus = model.AdPlanStatus;
            this.AdPlanExpAmt = model.AdPlanExpAmt;
            this.AdPlanDevice = model.AdPlanDevice;
            this.AdGroupLocalID = model.ID;
            this.AdGroupID = model.AdGroupID;
            this.AdGroupTitle = model.Title;
            this.AdGroupPrice = model.Price;
        }
        /// <summary>
        /// Builds the stored entity from the IDs, keyword settings, local state, update time and
        /// error info, casting enums to int?. Backups, titles, plan details, review states and
        /// statistics are left out.
        /// </summary>
        public AdSearchKeywords ToEntity()
        {
            var kw = new AdSearchKeywords()
            {
                ID = this.ID,
                AdUserID = this.AdUserID,
                AdPlanID = this.AdPlanID,
                AdPlanLocalID = this.AdPlanLocalID,
                AdGroupID = this.AdGroupID,
                AdGroupLocalID = this.AdGroupLocalID,
                AdSearchKeywordsID = this.AdSearchKeywordsID,
                Keyword = this.Keyword,
                MatchType = (int?)this.MatchType,
                Tag = this.Tag,
                UnpopularWordsTag = this.UnpopularWordsTag,
                LocalStatus = (int?)this.LocalStatus,
                Status = (int?)this.Status,
                Price = this.Price,
                Url = this.Url,
                MUrl = this.MUrl,
                DeepLinkUrl = this.DeepLinkUrl,
                LocalUpdateTime = this.LocalUpdateTime,
                IsError = this.IsError,
                Errors = this.Errors,

            };
            return kw;
        }
        /// <summary>
        /// 设置关键词的LocalStatus为Modify或者Default
        /// </summary>
        public void UpdateLocalStatus()
        {
            // New and Delete states are kept as they are, so a later edit check never turns an
            // added or removed keyword into Modify or Default.
            if (LocalStatus == LocalOperateState.New || LocalStatus == LocalOperateState.Delete)
            {
                return;
            }
            // 出价、状态、匹配方式、首选URL、移动URL、最终网址
            if (Price == PriceBackup && Status == StatusBackup && MatchType == MatchTypeBackup &&
                AdModel.CompareStr(Url, UrlBackup) && AdModel.CompareStr(MUrl, MUrlBackup) && AdModel.CompareStr(DeepLinkUrl, DeepLinkUrlBackup))
            {
                // Every compared value equals its backup here; nullable == treats null == null as
                // equal. Undoing an edit therefore returns the keyword to Default.
                LocalStatus = LocalOperateState.Default;
            }
            else
            {
                // Any single difference marks the keyword Modify; for example, Price 1.0 against
                // PriceBackup 0.8.
                LocalStatus = LocalOperateState.Modify;
            }
        }

        private long _ID;

        private long _AdPlanLocalID;

        private long _AdGroupLocalID;

        private long _AdPlanID;

        private string _AdPlanTitle;

        private EnableState? _AdPlanStatus;

        private ReleaseDeviceType? _AdPlanDevice;

        private decimal? _AdPlanExpAmt;

        private decimal? _MPercent;

        private long _AdGroupID;

        private string _AdGroupTitle;

        private decimal? _AdGroupPrice;

        private long _AdSearchKeywordsID;

        private long _AdUserID;

        private string _Keyword;

        private string _KeywordBackup;

        private int _KeywordByteLength;

        private MatchType? _MatchType;

        private string _MatchTypeStr;

        private MatchType? _MatchTypeBackup;

        private decimal? _Price;

        private decimal? _PriceBackup;

        private string _Url;

        private string _UrlBackup;

        private string _MUrl;

        private string _MUrlBackup;

        private string _DeepLinkUrl;

        private string _DeepLinkUrlBackup;

        private string _Tag;

        private string _TagBackup;

        private int? _UnpopularWordsTag;

        private int? _UnpopularWordsTagBackup;

        private TagStatus _TagStatus;

        private int _Score;

        private int _MScore;

        private decimal? _MinPrice;

        private decimal? _LeftPrice;

        private decimal? _Left3Price;

        private string _DisplayStatusStr;

        private KeywordsDisplayStatus? _DisplayStatus;

        private string _RejectCause;

        private EnableState? _Status;

        private EnableState? _StatusBackup;

        private KeywordsDisplayMStatus? _MDisplayStatus;

        private string _MRejectCause;

        private LocalOperateState? _LocalStatus;

        private KeywordsIsWildcard? _IsWildcard;

        private string _WildcardCause;

        private bool? _IsError;

        private string _Errors;

        private decimal _TotalCost;

        private int _Views;

        private int _Clicks;

        private decimal _Ctr;

        private decimal _CPC;

        private DateTime _LocalUpdateTime;
    }
}

/*
 * Extends a keyword row with online values copied from a RankingDto by SetOnline, and with local
 * values set by callers. Every setter raises a notice through SetProperty. Two display properties
 * hide the mobile percent when AdPlanDevice is Mobile. OnlineDisplayPrice prefers the keyword's
 * own positive online price over the group price. The percent setters also notify their display
 * property, but the price setters raise no notice for OnlineDisplayPrice.
 */
using EvroVo.Domain.Models.Dto;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 搜索词包-Model
    /// 排名监控-Model
    /// </summary>
    public class RankingModel : AdSearchKeywordsModel
    {
        private string _AdPlanOnlineTitle;
        /// <summary>
        /// 来自线上数据
        /// </summary>
        public string AdPlanOnlineTitle
        {
            get { return _AdPlanOnlineTitle; }
            set { SetProperty(ref _AdPlanOnlineTitle, value); }
        }


        private decimal? _AdPlanMPercent;
        /// <summary>
        /// 来自本地数据
        /// </summary>
        public decimal? AdPlanMPercent
        {
            get { return _AdPlanMPercent; }
            // Also notifies AdPlanMPercentDisplay, which is computed from this value.
            set { SetProperty(ref _AdPlanMPercent, value); RaisePropertyChanged(nameof(AdPlanMPercentDisplay)); }
        }
        /// <summary>
        /// null for Mobile plans; otherwise the stored percent, including when AdPlanDevice is
        /// null.
        /// </summary>
        public decimal? AdPlanMPercentDisplay
        {
            get
            {
                if (AdPlanDevice != null)
                {
                    if (AdPlanDevice == ReleaseDeviceType.Mobile)
                    {
                        return null;
                    }
                }
                return AdPlanMPercent;
            }
        }


        private decimal? _OnlineAdPlanMPercent;
        /// <summary>
        ///  来自线上数据
        /// </summary>
        public decimal? OnlineAdPlanMPercent
        {
            get { return _OnlineAdPlanMPercent; }
            set { SetProperty(ref _OnlineAdPlanMPercent, value); RaisePropertyChanged(nameof(OnlineAdPlanMPercentDisplay)); }
        }
        public decimal? OnlineAdPlanMPercentDisplay
        {
            get
            {
                if (AdPlanDevice != null)
                {
                    if (AdPlanDevice == ReleaseDeviceType.Mobile)
                    {
                        return null;
                    }
                }
                return OnlineAdPlanMPercent;
            }
        }


        private string _AdGroupOnlineTitle;
        /// <summary>
        /// 来自线上数据
        /// </summary>
        public string AdGroupOnlineTitle
        {
            get { return _AdGroupOnlineTitle; }
            set { SetProperty(ref _AdGroupOnlineTitle, value); }
        }


        private decimal? _AdGroupOnlinePrice;
        /// <summary>
        /// 来自线上数据
        /// </summary>
        public decimal? AdGroupOnlinePrice
        {
            get { return _AdGroupOnlinePrice; }
            set { SetProperty(ref _AdGroupOnlinePrice, value); }
        }


        private decimal? _OnlinePrice;
        /// <summary>
        /// 来自线上数据
        /// </summary>
        public decimal? OnlinePrice
        {
            get { return _OnlinePrice; }
            set { SetProperty(ref _OnlinePrice, value); }
        }

        /// <summary>
        /// Example: OnlinePrice 1.5 shows 1.5. An OnlinePrice of 0 or null falls back to
        /// AdGroupOnlinePrice, which may itself be null.
        /// </summary>
        public decimal? OnlineDisplayPrice
        {
            get
            {
                if (OnlinePrice != null)
                {
                    if (OnlinePrice.Value > 0)
                    {
                        return OnlinePrice.Value;
                    }
                }
                return this.AdGroupOnlinePrice;
            }
        }


        private decimal? _PCRanking;
        /// <summary>
        /// 来自线上数据
        /// </summary>
        public decimal? PCRanking
        {
            get { return _PCRanking; }
            set { SetProperty(ref _PCRanking, value); }
        }


        private decimal? _MRanking;
        /// <summary>
        /// 来自线上数据
        /// </summary>
        public decimal? MRanking
        {
            get { return _MRanking; }
            set { SetProperty(ref _MRanking, value); }
        }


        /// <summary>
        /// 来自本地数据
        /// </summary>
        LocalOperateState2? _LocalStatus2;
        public LocalOperateState2? LocalStatus2
        {
            get { return _LocalStatus2; }
            set { SetProperty(ref _LocalStatus2, value); }
        }


        private KeywordsDisplayStatus? _OnlineDisplayStatus;
        /// <summary>
        /// online状态
        /// </summary>
        public KeywordsDisplayStatus? OnlineDisplayStatus
        {
            get { return _OnlineDisplayStatus; }
            set { SetProperty(ref _OnlineDisplayStatus, value); }
        }


        private EnableState? _OnlineStatus;
        public EnableState? OnlineStatus
        {
            get { return _OnlineStatus; }
            set { SetProperty(ref _OnlineStatus, value); }
        }

        /// <summary>
        /// Overwrites every online field from the DTO, nulls included. Clicks and TotalCost take
        /// yesterday's figures.
        /// </summary>
        public void SetOnline(RankingDto dto)
        {
            this.AdPlanOnlineTitle = dto.pname;
            this.OnlineAdPlanMPercent = dto.mobile_percent;
            this.AdGroupOnlineTitle = dto.gname;
            this.AdGroupOnlinePrice = dto.group_price;
            this.OnlinePrice = dto.kw_price;
            this.PCRanking = dto.left_ranking;
            this.MRanking = dto.mobile_ranking;
            // A null status stays null. Any other number is cast to the enum as it is, so values
            // outside its members pass through.
            this.OnlineStatus = dto.kw_status == null ? (EnableState?)null : (EnableState)dto.kw_status.GetValueOrDefault();
            OnlineDisplayStatus = dto.sys_status == null ? (KeywordsDisplayStatus?)null : (KeywordsDisplayStatus)dto.sys_status.GetValueOrDefault();
            Clicks = dto.yesterday_clicks;
            TotalCost = dto.yesterday_costs;
        }

        private bool _IsAdded;
        public bool IsAdded
        {
            get { return _IsAdded; }
            set { SetProperty(ref _IsAdded, value); }
        }

    }
}

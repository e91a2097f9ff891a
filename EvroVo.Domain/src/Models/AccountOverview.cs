/*
 * Holds one advertising account's summary figures for data binding in a Prism view. Every setter
 * goes through BindableBase.SetProperty, which stores the value and raises PropertyChanged only
 * when it differs from the old one. QuotaDisplay and IsFrequentlyUsedDisplay are read-only text
 * computed from their backing fields. Because they have no setters, the Quota and IsFrequentlyUsed
 * setters raise their change notices by hand so bound labels refresh along with the raw values.
 */
using System;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 账户概况
    /// </summary>
    public class AccountOverview : Prism.Mvvm.BindableBase
    {
        private long accountId;
        /// <summary>
        /// 账户ID
        /// </summary>
        public long AccountId
        {
            set { this.SetProperty(ref accountId, value); }
            get => accountId;
        }
        private string accountName;
        /// <summary>
        /// 账户名称
        /// </summary>
        public string AccountName
        {
            set { this.SetProperty(ref accountName, value); }
            get => accountName;
        }
        private int? starLevel;

        /// <summary>
        /// 账户星级
        /// </summary>
        public int? StarLevel
        {
            set { this.SetProperty(ref starLevel, value); }
            get => starLevel;
        }
        private decimal remainingBalance;
        /// <summary>
        /// 账户余额
        /// </summary>
        public decimal RemainingBalance
        {
            set { this.SetProperty(ref remainingBalance, value); }
            get => remainingBalance;
        }
        private decimal quota;
        /// <summary>
        /// 账户预算
        /// </summary>
        public decimal Quota
        {
            set
            {
                this.SetProperty(ref quota, value);
                // QuotaDisplay has no setter of its own, so its binding only refreshes from this
                // notice. It is raised on every set, even when SetProperty found the value
                // unchanged.
                base.RaisePropertyChanged(nameof(QuotaDisplay));
            }
            get => quota;
        }
        /// <summary>
        /// A zero budget shows the text 不限定 (not limited). Any other amount is converted with the
        /// current culture, e.g. 1500.5m becomes "1500.5" under a culture that uses '.' as its
        /// decimal separator.
        /// </summary>
        public string QuotaDisplay { get => quota == 0 ? "不限定" : Convert.ToString(quota); }
        private string datePeriod;
        /// <summary>
        /// 日期范围
        /// </summary>
        public string DatePeriod
        {
            set { this.SetProperty(ref datePeriod, value); }
            get => datePeriod;
        }

        private ReportDeviceType? reportDevice;

        public ReportDeviceType? ReportDevice
        {
            set { this.SetProperty(ref reportDevice, value); }
            get => reportDevice;
        }
        /// <summary>
        /// Traffic and cost figures are nullable, so a report value that was never filled in stays
        /// null instead of reading as 0.
        /// </summary>
        private long? views;
        private long? clicks;
        private decimal? costs;
        private decimal? ctr;
        private decimal? cpc;

        public long? Views
        {
            set { this.SetProperty(ref views, value); }
            get => views;
        }
        public long? Clicks
        {
            set { this.SetProperty(ref clicks, value); }
            get => clicks;
        }
        public decimal? Costs
        {
            set { this.SetProperty(ref costs, value); }
            get => costs;
        }
        public decimal? Ctr
        {
            set { this.SetProperty(ref ctr, value); }
            get => ctr;
        }
        public decimal? CPC
        {
            set { this.SetProperty(ref cpc, value); }
            get => cpc;
        }
        private bool isFrequentlyUsed;

        public bool IsFrequentlyUsed
        {
            // This follows the same pattern as Quota: the derived label is announced on every set
            // so its binding re-reads it.
            set { this.SetProperty(ref isFrequentlyUsed, value); base.RaisePropertyChanged(nameof(IsFrequentlyUsedDisplay)); }
            get => isFrequentlyUsed;
        }
        /// <summary>
        /// True shows 常用 (frequently used) and false shows 不常用 (not frequently used).
        /// </summary>
        public string IsFrequentlyUsedDisplay { get => isFrequentlyUsed ? "常用" : "不常用"; }
        private string belongsCustomerServiceName;
        /// <summary>
        /// 账户客服
        /// </summary>
        public string BelongsCustomerServiceName
        {
            set { this.SetProperty(ref belongsCustomerServiceName, value); }
            get => belongsCustomerServiceName;
        }
        /// <summary>
        /// This numeric id is kept alongside BelongsCustomerServiceName. The two are set
        /// independently, and nothing in this class keeps them in agreement.
        /// </summary>
        private int belongsCustomerServiceId;

        public int BelongsCustomerServiceId
        {
            set { this.SetProperty(ref belongsCustomerServiceId, value); }
            get => belongsCustomerServiceId;
        }

        private string companyName;
        /// <summary>
        /// 账户公司
        /// </summary>
        public string CompanyName
        {
            set { this.SetProperty(ref companyName, value); }
            get => companyName;
        }


    }

}

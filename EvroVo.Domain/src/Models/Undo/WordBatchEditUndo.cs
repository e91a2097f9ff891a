/*
 * Holds one row of the keyword batch-edit grid: its plan and group context plus the editable
 * keyword, match type, price, links and status. Each edit is recorded in a shared
 * CollectionChangeService for undo. Setters normalize the value, call AddChange with the old and
 * new values when a Service is set and the value differs, then store it with SetProperty. Changing
 * the keyword clears PriceMask, and the two landing URLs also get an http prefix before they are
 * compared and stored. AdGroupPrice and PriceMask are bindable but never recorded.
 */
using EvroVo.Common.Undo;
using EvroVo.Common.Utils;
using Prism.Mvvm;

namespace EvroVo.Domain.Models.Undo
{
    public class WordBatchEditUndo : BindableBase, IUndoModel
    {
        private CollectionChangeService _Service;
        private long _AdPlanLocalID;
        private long _AdPlanID;
        private string _AdPlanTitle;
        private long _AdGroupLocalID;
        private long _AdGroupID;
        private string _AdGroupTitle;
        /// <summary>
        /// Unlike Price, this value is neither clamped nor recorded.
        /// </summary>
        private decimal? _AdGroupPrice;
        private string _Keyword;
        private string _MatchTypeStr;
        private decimal? _Price;
        private string _Url;
        private string _MUrl;
        private string _DeepLinkUrl;
        private string _DisplayStatusStr;
        private string _PriceMask;

        public CollectionChangeService Service
        {
            get { return this._Service; }
            set { this._Service = value; }
        }
        public long AdPlanLocalID
        {
            set { SetProperty(ref this._AdPlanLocalID, value); }
            get { return _AdPlanLocalID; }
        }

        public long AdPlanID
        {
            set { SetProperty(ref this._AdPlanID, value); }
            get { return _AdPlanID; }
        }


        public string AdPlanTitle
        {
            set
            {
                value = CommonHelper.TrimSpace(value);

                if (Service != null)
                {
                    if (this._AdPlanTitle != value)
                    {
                        Service.AddChange(this, "AdPlanTitle", this._AdPlanTitle, value);
                    }
                }
                SetProperty(ref this._AdPlanTitle, value);
            }
            get { return _AdPlanTitle; }
        }

        public long AdGroupLocalID
        {
            set { SetProperty(ref this._AdGroupLocalID, value); }
            get { return _AdGroupLocalID; }
        }

        public long AdGroupID
        {
            set { SetProperty(ref this._AdGroupID, value); }
            get { return _AdGroupID; }
        }

        public string AdGroupTitle
        {
            set
            {
                value = CommonHelper.TrimSpace(value);

                if (Service != null)
                {
                    if (this._AdGroupTitle != value)
                    {
                        Service.AddChange(this, "AdGroupTitle", this._AdGroupTitle, value);
                    }
                }
                SetProperty(ref this._AdGroupTitle, value);
            }
            get { return _AdGroupTitle; }
        }

        public decimal? AdGroupPrice
        {
            set { SetProperty(ref this._AdGroupPrice, value); }
            get { return _AdGroupPrice; }
        }

        public string Keyword
        {
            set
            {
                value = CommonHelper.TrimSpace(value);
                // PriceMask is cleared whenever the keyword text changes, even with no Service
                // set, and before the keyword itself is stored. That clear is not recorded as an
                // undo step.
                if (value != this._Keyword)
                {
                    PriceMask = null;
                }

                if (Service != null)
                {
                    if (this._Keyword != value)
                    {
                        Service.AddChange(this, "Keyword", this._Keyword, value);
                    }
                }
                SetProperty(ref this._Keyword, value);
            }
            get { return _Keyword; }
        }
        public string MatchTypeStr
        {
            set
            {
                value = CommonHelper.TrimNull(value);

                if (Service != null)
                {
                    if (this._MatchTypeStr != value)
                    {
                        Service.AddChange(this, "MatchTypeStr", this._MatchTypeStr, value);
                    }
                }

                SetProperty(ref this._MatchTypeStr, value);
            }
            get { return _MatchTypeStr; }
        }

        public decimal? Price
        {
            set
            {
                //限制出价最高限额
                decimal maxPrice = 999.99m;

                // Clamps the same way as Price elsewhere: 1000 becomes 999.99, -0.5 becomes 0, and
                // null stays null because lifted comparisons with null are false.
                if (value > maxPrice)
                {
                    value = maxPrice;
                }

                //出价为负数时改写为0
                if (value < 0m)
                {
                    value = 0;
                }

                if (Service != null)
                {
                    if (this._Price != value)
                    {
                        Service.AddChange(this, "Price", this._Price, value);
                    }
                }
                SetProperty(ref this._Price, value);
            }
            get { return _Price; }
        }
        public string Url
        {
            set
            {
                value = CommonHelper.TrimNull(value);
                // The prefix is added after TrimNull, so the value that is compared, recorded and
                // stored is the prefixed one.
                value = CommonHelper.AddHttpPrefix(value);

                if (Service != null)
                {
                    if (this._Url != value)
                    {
                        // The old value is recorded before SetProperty overwrites the field.
                        Service.AddChange(this, "Url", this._Url, value);
                    }
                }
                SetProperty(ref this._Url, value);
            }
            get { return _Url; }
        }
        public string MUrl
        {
            set
            {
                value = CommonHelper.TrimNull(value);
                value = CommonHelper.AddHttpPrefix(value);

                if (Service != null)
                {
                    if (this._MUrl != value)
                    {
                        Service.AddChange(this, "MUrl", this._MUrl, value);
                    }
                }

                SetProperty(ref this._MUrl, value);
            }
            get { return _MUrl; }
        }

        public string DeepLinkUrl
        {
            set
            {
                value = CommonHelper.TrimNull(value);

                if (Service != null)
                {
                    if (this._DeepLinkUrl != value)
                    {
                        Service.AddChange(this, "DeepLinkUrl", this._DeepLinkUrl, value);
                    }
                }

                SetProperty(ref this._DeepLinkUrl, value);
            }
            get { return _DeepLinkUrl; }
        }
        public string DisplayStatusStr
        {
            set
            {
                value = CommonHelper.TrimNull(value);

                if (Service != null)
                {
                    if (this._DisplayStatusStr != value)
                    {
                        Service.AddChange(this, "DisplayStatusStr", this._DisplayStatusStr, value);
                    }
                }

                SetProperty(ref this._DisplayStatusStr, value);
            }
            get { return _DisplayStatusStr; }
        }

        /// <summary>
        /// Set directly without undo tracking; the Keyword setter resets it to null.
        /// </summary>
        public string PriceMask
        {
            set { SetProperty(ref this._PriceMask, value); }
            get { return _PriceMask; }
        }

        /// <summary>
        /// Clears eight fields through their setters. Clearing Keyword can also reset PriceMask
        /// through the Keyword setter. DeepLinkUrl, AdGroupPrice and the IDs keep their values.
        /// </summary>
        public void Empty()
        {
            this.AdPlanTitle = null;
            this.AdGroupTitle = null;
            this.Keyword = null;
            this.MatchTypeStr = null;
            this.DisplayStatusStr = null;
            this.Price = null;
            this.Url = null;
            this.MUrl = null;
        }
    }

}

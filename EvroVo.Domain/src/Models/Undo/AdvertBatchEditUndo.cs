/*
 * Holds one row of the advert batch-edit grid: its plan, group, advert and user IDs plus the
 * editable texts and links. Each edit is reported to a shared CollectionChangeService for undo.
 * Each editable setter normalizes the incoming value and compares it with the stored one. When a
 * Service is set and the values differ, it calls AddChange with the old and new values, then
 * stores the new value with SetProperty. Titles, caption and descriptions pass through TrimSpace,
 * while the URL fields and the status string pass through TrimNull. ID properties only raise
 * change notification and are never recorded.
 */
using EvroVo.Common.Undo;
using EvroVo.Common.Utils;
using Prism.Mvvm;
using System;

namespace EvroVo.Domain.Models.Undo
{
    public class AdvertBatchEditUndo : BindableBase, IUndoModel
    {
        /// <summary>
        /// Assigned by the owning ObservableCollectionUndo on insert; the same instance is shared
        /// by every row in that collection.
        /// </summary>
        private CollectionChangeService _Service;
        private long _AdPlanLocalID;
        private string _GroupTitle;
        private string _PlanTitle;
        private long _AdGroupLocalID;
        private long _AdPlanID;
        private long _AdGroupID;
        private long _AdAdvertID;
        private long _AdUserID;
        private String _Caption;
        private String _Description1;
        private String _Description2;
        private String _TargetUrl;
        private String _DisplayUrl;
        private String _MTargetUrl;
        private String _MDisplayUrl;
        private String _DeepLinkUrl;
        private String _DisplayStatusStr;

        public CollectionChangeService Service
        {
            get { return this._Service; }
            set { this._Service = value; }
        }
        /// <summary>
        /// ID properties skip the Service, so changing them cannot be undone through it.
        /// </summary>
        public long AdPlanLocalID
        {
            set { SetProperty(ref this._AdPlanLocalID, value); }
            get { return _AdPlanLocalID; }
        }


        public string GroupTitle
        {
            set
            {
                // Comparison and recording both use the trimmed value, so the undo record holds
                // what was stored, not what was typed.
                value = CommonHelper.TrimSpace(value);

                if (Service != null)
                {
                    if (this._GroupTitle != value)
                    {
                        // Recorded before SetProperty, while the field still has the old value.
                        // Reversing the order would log the new value as both old and new.
                        Service.AddChange(this, "GroupTitle", this._GroupTitle, value);
                    }
                }
                SetProperty(ref this._GroupTitle, value);
            }
            get { return _GroupTitle; }
        }

        public string PlanTitle
        {
            set
            {
                value = CommonHelper.TrimSpace(value);

                if (Service != null)
                {
                    if (this._PlanTitle != value)
                    {
                        Service.AddChange(this, "PlanTitle", this._PlanTitle, value);
                    }
                }
                SetProperty(ref this._PlanTitle, value);
            }
            get { return _PlanTitle; }
        }

        public long AdGroupLocalID
        {
            set { SetProperty(ref this._AdGroupLocalID, value); }
            get { return _AdGroupLocalID; }
        }

        public long AdPlanID
        {
            set { SetProperty(ref this._AdPlanID, value); }
            get { return _AdPlanID; }
        }


        public long AdGroupID
        {
            set { SetProperty(ref this._AdGroupID, value); }
            get { return _AdGroupID; }
        }

        public long AdAdvertID
        {
            set { SetProperty(ref this._AdAdvertID, value); }
            get { return _AdAdvertID; }
        }

        public long AdUserID
        {
            set { SetProperty(ref this._AdUserID, value); }
            get { return _AdUserID; }
        }
        public String Caption
        {
            set
            {
                value = CommonHelper.TrimSpace(value);

                if (Service != null)
                {
                    if (this._Caption != value)
                    {
                        Service.AddChange(this, "Caption", this._Caption, value);
                    }
                }
                SetProperty(ref this._Caption, value);
            }
            get { return _Caption; }
        }
        public String Description1
        {
            set
            {
                value = CommonHelper.TrimSpace(value);

                if (Service != null)
                {
                    if (this._Description1 != value)
                    {
                        Service.AddChange(this, "Description1", this._Description1, value);
                    }
                }
                SetProperty(ref this._Description1, value);
            }
            get { return _Description1; }
        }
        public String Description2
        {
            set
            {
                value = CommonHelper.TrimSpace(value);

                if (Service != null)
                {
                    if (this._Description2 != value)
                    {
                        Service.AddChange(this, "Description2", this._Description2, value);
                    }
                }
                SetProperty(ref this._Description2, value);
            }
            get { return _Description2; }
        }
        public String TargetUrl
        {
            set
            {
                // URL fields use TrimNull rather than TrimSpace, so they are normalized
                // differently from the text fields.
                value = CommonHelper.TrimNull(value);

                if (Service != null)
                {
                    if (this._TargetUrl != value)
                    {
                        // Records only when a Service is present and the normalized value actually
                        // changes, so re-entering the same link adds no undo step.
                        Service.AddChange(this, "TargetUrl", this._TargetUrl, value);
                    }
                }
                SetProperty(ref this._TargetUrl, value);
            }
            get { return _TargetUrl; }
        }
        public String DisplayUrl
        {
            set
            {
                value = CommonHelper.TrimNull(value);

                if (Service != null)
                {
                    if (this._DisplayUrl != value)
                    {
                        Service.AddChange(this, "DisplayUrl", this._DisplayUrl, value);
                    }
                }
                SetProperty(ref this._DisplayUrl, value);
            }
            get { return _DisplayUrl; }
        }
        public String MTargetUrl
        {
            set
            {
                value = CommonHelper.TrimNull(value);

                if (Service != null)
                {
                    if (this._MTargetUrl != value)
                    {
                        Service.AddChange(this, "MTargetUrl", this._MTargetUrl, value);
                    }
                }
                SetProperty(ref this._MTargetUrl, value);
            }
            get { return _MTargetUrl; }
        }
        public String MDisplayUrl
        {
            set
            {
                value = CommonHelper.TrimNull(value);

                if (Service != null)
                {
                    if (this._MDisplayUrl != value)
                    {
                        Service.AddChange(this, "MDisplayUrl", this._MDisplayUrl, value);
                    }
                }
                SetProperty(ref this._MDisplayUrl, value);
            }
            get { return _MDisplayUrl; }
        }
        public String DeepLinkUrl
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
        public String DisplayStatusStr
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
        /// Clears ten editable fields through their setters, so each clear becomes an undo step
        /// when a Service is set. DeepLinkUrl and the ID properties keep their values.
        /// </summary>
        public void Empty()
        {
            this.PlanTitle = null;
            this.GroupTitle = null;
            this.Caption = null;
            this.Description1 = null;
            this.Description2 = null;
            this.DisplayStatusStr = null;
            this.TargetUrl = null;
            this.DisplayUrl = null;
            this.MTargetUrl = null;
            this.MDisplayUrl = null;
        }
    }
}

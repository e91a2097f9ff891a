/*
 * Holds one row of the ad group batch-edit grid and reports each edit of its editable fields to a
 * shared CollectionChangeService so the edit can be undone. Editable setters normalize the value
 * first. They call AddChange with the old and new values only when a Service is set and the
 * normalized value differs, then store it through SetProperty, which raises change notification.
 * The ID properties are plain bindable values and are never recorded.
 */
using EvroVo.Common.Undo;
using EvroVo.Common.Utils;
using Prism.Mvvm;

namespace EvroVo.Domain.Models.Undo
{
    public class AdGroupBatchEditUndo : BindableBase, IUndoModel
    {
        /// <summary>
        /// Set by ObservableCollectionUndo when the row is inserted. While it is null, edits are
        /// stored but not recorded.
        /// </summary>
        private CollectionChangeService _Service;
        private long _AdPlanLocalID;
        private long _AdPlanID;
        private string _AdPlanTitle;
        private string _Title;
        private decimal? _Price;
        private string _DisplayStatusStr;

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
                        // Called before SetProperty, so the field still holds the old value being
                        // recorded.
                        Service.AddChange(this, "AdPlanTitle", this._AdPlanTitle, value);
                    }
                }
                SetProperty(ref this._AdPlanTitle, value);
            }
            get { return _AdPlanTitle; }
        }

        public string Title
        {
            set
            {
                value = CommonHelper.TrimSpace(value);

                if (Service != null)
                {
                    if (this._Title != value)
                    {
                        Service.AddChange(this, "Title", this._Title, value);
                    }
                }
                SetProperty(ref this._Title, value);
            }
            get { return _Title; }
        }

        public decimal? Price
        {
            set
            {
                //限制出价最高限额
                decimal maxPrice = 999.99m;

                // Clamps the price into 0..999.99, so 1500 becomes 999.99 and -3 becomes 0. A null
                // price makes both comparisons false and stays null.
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
        /// Clears the four editable fields through their setters, so with a Service set each
        /// non-empty value is recorded as a change. The IDs are left unchanged.
        /// </summary>
        public void Empty()
        {
            this.AdPlanTitle = null;
            this.Title = null;
            this.DisplayStatusStr = null;
            this.Price = null;
        }

    }
}

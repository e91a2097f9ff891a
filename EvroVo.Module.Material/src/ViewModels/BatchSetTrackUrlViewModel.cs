/*
 * Backs a dialog that builds a tracking-link parameter string for ads in batch. Five boolean flags
 * and a list of up to ten custom name/value rows feed CombineParameters. CombineParameters
 * rebuilds the RealUrlParams preview whenever a flag setter runs, a row is added or removed, or a
 * row's name or value changes, since CustomParam calls back into this view model. The constructor
 * sets the visit-URL labels by material type, creates the collection and commands, and adds one
 * starting row. The confirm and cancel commands record Result and close the window passed as their
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Ad;
using System.Windows;
using EvroVo.Common;
using System.Collections.ObjectModel;

namespace EvroVo.Module.Material.ViewModels
{
    public class BatchSetTrackUrlViewModel : BaseViewModel
    {
        /// <summary>
        /// Upper bound on custom rows. Both AddCustomParam and CanAddCustomParam compare Count
        /// against it, so adding the tenth row disables the add command.
        /// </summary>
        private const int MaxCustomParams = 10;

        private Prism.Commands.DelegateCommand<object> cancelCommand;

        private Prism.Commands.DelegateCommand<object> confirmCommand;

        private bool isVisitUrl;

        /// <summary>
        /// 访问地址
        /// </summary>
        public bool IsVisitUrl
        {
            get
            {
                return isVisitUrl;
            }
            set
            {
                base.SetProperty(ref isVisitUrl, value);
            }
        }

        private bool isMobileVisitUrl;

        /// <summary>
        /// 移动访问地址
        /// </summary>
        public bool IsMobileVisitUrl
        {
            get
            {
                return isMobileVisitUrl;
            }
            set
            {
                base.SetProperty(ref isMobileVisitUrl, value);
            }
        }

        private string visitUrlContent;

        public string VisitUrlContent
        {
            get
            {
                return visitUrlContent;
            }
            set
            {
                base.SetProperty(ref visitUrlContent, value);
            }
        }

        private string mobileVisitUrlContent;

        public string MobileVisitUrlContent
        {
            get
            {
                return mobileVisitUrlContent;
            }
            set
            {
                base.SetProperty(ref mobileVisitUrlContent, value);
            }
        }

        private bool isMobileVisitUrlVisible;
        public bool IsMobileVisitUrlVisible
        {
            get
            {
                return isMobileVisitUrlVisible;
            }
            set
            {
                base.SetProperty(ref isMobileVisitUrlVisible, value);
            }
        }

        /// <summary>
        /// Despite the name, this is a flag: when true, CombineParameters adds the planid
        /// placeholder pair. GroupId, KeyWordsId, CreativeId and DeliveryDevice work the same way
        /// for their own keys.
        /// </summary>
        private bool planId;
        /// <summary>
        /// 计划Id
        /// </summary>
        public bool PlanId
        {
            get
            {
                return planId;
            }
            set
            {
                base.SetProperty(ref planId, value);

                // The preview is rebuilt on every set, even when SetProperty found no change.
                this.CombineParameters();
            }
        }

        private bool groupId;

        /// <summary>
        /// 组Id
        /// </summary>
        public bool GroupId
        {
            get
            {
                return groupId;
            }
            set
            {
                base.SetProperty(ref groupId, value);

                this.CombineParameters();
            }
        }

        private bool keyWordsId;
        /// <summary>
        /// 关键词Id
        /// </summary>
        public bool KeyWordsId
        {
            get
            {
                return keyWordsId;
            }
            set
            {
                base.SetProperty(ref keyWordsId, value);

                this.CombineParameters();
            }
        }

        private bool creativeId;

        /// <summary>
        /// 创意Id
        /// </summary>
        public bool CreativeId
        {
            get
            {
                return creativeId;
            }
            set
            {
                base.SetProperty(ref creativeId, value);

                this.CombineParameters();
            }
        }

        private bool deliveryDevice;
        /// <summary>
        /// 投放设备
        /// </summary>
        public bool DeliveryDevice
        {
            get
            {
                return deliveryDevice;
            }
            set
            {
                base.SetProperty(ref deliveryDevice, value);

                this.CombineParameters();
            }
        }

        /// <summary>
        /// 获取对话框结果
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        /// <summary>
        /// 自定义追踪连接参数集合
        /// </summary>
        public ObservableCollection<CustomParam> CustomParams { get; set; }

        /// <summary>
        /// True when exactly one row exists; UpdateIsSingleItem keeps it in step with the
        /// collection.
        /// </summary>
        private bool isSingleItem;

        public bool IsSingleItem
        {
            get
            {
                return isSingleItem;
            }
            set
            {
                base.SetProperty(ref isSingleItem, value);
            }
        }

        private int itemsCount;

        /// <summary>
        /// 自定义追踪连接参数集合个数
        /// </summary>
        public int ItemsCount
        {
            get
            {
                return this.itemsCount;
            }
            set
            {
                base.SetProperty(ref itemsCount, value);
            }
        }

        /// <summary>
        /// 添加命令
        /// </summary>
        public System.Windows.Input.ICommand AddCommand { get; private set; }

        /// <summary>
        /// 移除命令
        /// </summary>
        public System.Windows.Input.ICommand RemoveCommand { get; private set; }

        /// <summary>
        /// Holds the full preview link and is written only by CombineParameters.
        /// </summary>
        private string realUrlParams;

        /// <summary>
        /// 生效推广链接参数
        /// </summary>
        public string RealUrlParams
        {
            get
            {
                return realUrlParams;
            }
            set
            {
                base.SetProperty(ref realUrlParams, value);
            }
        }

        public BatchSetTrackUrlViewModel(MaterialType adType)
        {
            // Both visit-URL flags start checked. The fields are set directly, so no change
            // notification is raised during construction.
            this.isVisitUrl = true;
            this.isMobileVisitUrl = true;
            // Keyword and Creativity use different label text, but both show the mobile option.
            // The third branch shows a single link field. Any other material type leaves the
            // labels null and the mobile option hidden.
            if (adType == MaterialType.Keyword)
            {
                this.VisitUrlContent = "访问网址";
                this.MobileVisitUrlContent = "移动访问网址";
                this.IsMobileVisitUrlVisible = true;
            }
            else if (adType == MaterialType.Creativity)
            {
                this.VisitUrlContent = "链接网址";
                this.MobileVisitUrlContent = "移动链接网址";
                this.IsMobileVisitUrlVisible = true;
            }
            else if (adType == MaterialType.Zenmenia ||
                     adType == MaterialType.Zenmenia)
            {
                this.VisitUrlContent = "链接网址";
                this.IsMobileVisitUrlVisible = false;
            }
            // This runs before CustomParams exists, which is why CombineParameters checks the
            // collection for null. Every flag is still false here, so the preview holds only the
            // base address and its question mark.
            this.CombineParameters();

            this.CustomParams = new ObservableCollection<CustomParam>();
            // Every add or remove also reaches UpdateIsSingleItem through this handler, on top of
            // the direct calls in AddCustomParam and RemoveCustomParam.
            this.CustomParams.CollectionChanged += CustomParams_CollectionChanged;

            // ObservesProperty re-queries CanAddCustomParam when the collection reports a Count
            // change, so the add command is disabled at MaxCustomParams rows.
            this.AddCommand = new Prism.Commands.DelegateCommand(this.AddCustomParam, this.CanAddCustomParam)
                                                .ObservesProperty(() => this.CustomParams.Count);

            this.RemoveCommand = new Prism.Commands.DelegateCommand<CustomParam>(this.RemoveCustomParam);

            this.CancelCommand = new Prism.Commands.DelegateCommand<object>(this.OnCancel);
            this.ConfirmCommand = new Prism.Commands.DelegateCommand<object>(this.OnConfirm);

            // The dialog starts with one empty row, and RemoveCustomParam never lets the count
            // drop below one.
            AddCustomParam();
        }

        private void CustomParams_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateIsSingleItem();
        }

        private void UpdateIsSingleItem()
        {
            this.IsSingleItem = this.CustomParams.Count == 1;
            this.ItemsCount = CustomParams.Count;
        }

        private void AddCustomParam()
        {
            // At the limit nothing is added, but the single-item state is still refreshed.
            if (this.CustomParams.Count < MaxCustomParams)
            {
                // The new row is marked last up front, and UpdateIsLastItem then clears the flag
                // on the row that was last before it.
                this.CustomParams.Add(new CustomParam(this) { IsLastItem = true });
                this.UpdateIsLastItem();
                CombineParameters();
                base.RaisePropertyChanged("CustomParams");
            }
            this.UpdateIsSingleItem();
        }

        private bool CanAddCustomParam()
        {
            return this.CustomParams.Count < MaxCustomParams;
        }

        private void RemoveCustomParam(CustomParam param)
        {
            // A null argument, or an attempt to remove the only row, does nothing, so at least one
            // row is always left for the user to edit.
            if (param != null &&
                this.CustomParams.Count > 1)
            {
                this.CustomParams.Remove(param);
                this.UpdateIsLastItem();
                CombineParameters();
                base.RaisePropertyChanged("CustomParams");
                ((Prism.Commands.DelegateCommand)this.AddCommand).RaiseCanExecuteChanged();
            }
            this.UpdateIsSingleItem();
        }

        private void UpdateIsLastItem()
        {
            for (int i = 0; i < this.CustomParams.Count; i++)
            {
                // Only the final index gets true. For example, with three rows, indexes 0 and 1
                // become false and index 2 becomes true.
                this.CustomParams[i].IsLastItem = i == this.CustomParams.Count - 1;
            }
        }

        /// <summary>
        /// Builds the preview from scratch on each call. Checked flags come first, in the fixed
        /// order planid, groupid, keywordid, creativeid, device, each mapped to its brace
        /// placeholder; custom rows follow in list order. A custom row is skipped when its name or
        /// value is null or empty, or when its trimmed name is already a key, so built-in keys and
        /// earlier rows win over later duplicates.
        /// </summary>
        public void CombineParameters()
        {
            // OrderedDictionary keeps insertion order, so parameters appear in the output in the
            // order they were added, and Contains can reject repeated names.
            OrderedDictionary concatParameterPairs = new OrderedDictionary();

            if (this.PlanId)
            {
                concatParameterPairs.Add("planid", "{planid}");
            }

            if (this.GroupId)
            {
                concatParameterPairs.Add("groupid", "{groupid}");
            }

            if (this.KeyWordsId)
            {
                concatParameterPairs.Add("keywordid", "{keywordid}");
            }

            if (this.CreativeId)
            {
                concatParameterPairs.Add("creativeid", "{creativeid}");
            }

            if (this.DeliveryDevice)
            {
                concatParameterPairs.Add("device", "{device}");
            }

            var customParams = this.CustomParams;

            if (customParams != null && customParams.Count > 0)
            {
                foreach (var item in customParams)
                {
                    if (!String.IsNullOrEmpty(item.ParamName) && !String.IsNullOrEmpty(item.ParamValue) &&
                        !concatParameterPairs.Contains(item.ParamName.Trim()))
                    {
                        concatParameterPairs.Add(item.ParamName.Trim(), item.ParamValue.Trim());
                    }
                }
            }

            // Example: PlanId and GroupId checked plus a row src=a gives
            // "?planid={planid}&groupid={groupid}&src=a". Substring(1) then drops the leading
            // question mark before the fixed base address and its own question mark are prepended.
            var realRrlParams = this.BuildQueryString(concatParameterPairs);
            // BuildQueryString always returns at least "?", so this test always passes. Even an
            // empty set yields the bare base address followed by a question mark.
            if (!String.IsNullOrEmpty(realRrlParams))
            {
                realRrlParams = "http://e.360.cn?" + realRrlParams.Substring(1);
            }
            this.RealUrlParams = realRrlParams;
        }

        /// <summary>
        /// Concatenate the key-value pair to parameter string format
        /// </summary>
        /// <param name="keyValuePairs"></param>
        /// <returns></returns>
        private string BuildQueryString(OrderedDictionary keyValuePairs)
        {
            // Joins entries as key=value pairs, adding the & separator only before the second and
            // later pairs. Keys and values are written as they are, which keeps the brace
            // placeholders intact.
            StringBuilder stringParameters = new StringBuilder();

            foreach (System.Collections.DictionaryEntry entry in keyValuePairs)
            {
                if (stringParameters.Length > 0)
                {
                    stringParameters.Append("&");
                }

                stringParameters.Append(String.Format("{0}={1}", entry.Key, entry.Value));
            }

            // CombineParameters strips this leading question mark again.
            return "?" + stringParameters.ToString();
        }

        #region ConfirmCommand

        /// <summary>
        /// 确认命令
        /// </summary>
        public Prism.Commands.DelegateCommand<object> ConfirmCommand
        {
            get
            {
                return this.confirmCommand;
            }
            set
            {
                this.confirmCommand = value;
            }
        }

        #endregion

        #region CancelCommand

        /// <summary>
        /// 取消命令
        /// </summary>
        public Prism.Commands.DelegateCommand<object> CancelCommand
        {
            get
            {
                return this.cancelCommand;
            }
            set
            {
                this.cancelCommand = value;
            }
        }

        #endregion

        #region OnConfirm & OnCancel

        private void OnConfirm(object win)
        {
            // If the window is closed without either command, Result stays at its default,
            // MessageBoxResult.None.
            Result = MessageBoxResult.OK;

            // The command parameter is expected to be the owning window; any other value only
            // records Result and closes nothing.
            var window = win as Window;

            if (window != null)
            {
                window.Close();
            }
        }

        private void OnCancel(object win)
        {
            // Mirrors OnConfirm except for the recorded result.
            Result = MessageBoxResult.Cancel;

            var window = win as Window;

            if (window != null)
            {
                window.Close();
            }
        }
        #endregion

    }
}

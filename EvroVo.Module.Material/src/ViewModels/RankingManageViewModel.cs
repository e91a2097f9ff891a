using Dapper.FastCrud;
using NewLife;
using Dapper.FastCrud.Configuration.StatementOptions.Builders;
using Newtonsoft.Json;
using EvroVo.Common.Utils;
using EvroVo.Common.Validation;
using EvroVo.Controls;
using EvroVo.Controls.Interfaces;
using EvroVo.Controls.Presentation;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto;
using EvroVo.Domain.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// View model for the keyword ranking view: loads rankings for the selected region, edits price
    /// and status for one or many selected keywords, and writes changes to the local database
    /// before notifying other views.
    /// </summary>
    public class RankingManageViewModel : BaseViewModel
    {
        #region 主界面相关

        public List<ColumnSelectModel> ColumnSelectSource
        {
            get
            {
                return _ColumnSelectSource ?? (_ColumnSelectSource = new List<ColumnSelectModel> {
                    new ColumnSelectModel { IsChecked = true, ColumnDisplayTitle = "推广组", ColumnMemberPath = "AdGroupTitle"},
                    new ColumnSelectModel { IsChecked = true, ColumnDisplayTitle = "推广计划", ColumnMemberPath = "AdPlanTitle"},
                    new ColumnSelectModel { IsChecked = true, ColumnDisplayTitle = "计算机排名", ColumnMemberPath = "PCRanking"},
                    new ColumnSelectModel { IsChecked = true, ColumnDisplayTitle = "移动排名", ColumnMemberPath = "MRanking"},
                    new ColumnSelectModel { IsChecked = true, ColumnDisplayTitle = "出价", ColumnMemberPath = "SortPrice"},
                    new ColumnSelectModel { IsChecked = true, ColumnDisplayTitle = "移动出价比例", ColumnMemberPath = "AdPlanMPercentDisplay"},
                    new ColumnSelectModel { IsChecked = true, ColumnDisplayTitle = "启用/暂停", ColumnMemberPath = "Status"},
                    new ColumnSelectModel { IsChecked = true, ColumnDisplayTitle = "状态", ColumnMemberPath = "DisplayStatus"},
                    new ColumnSelectModel { IsChecked = true, ColumnDisplayTitle = "昨日点击次数", ColumnMemberPath = "Clicks"},
                    new ColumnSelectModel { IsChecked = true, ColumnDisplayTitle = "昨日总费用", ColumnMemberPath = "TotalCost"},
                });
            }
            set
            {
                _ColumnSelectSource = value;
            }
        }

        public ObservableCollectionEx<RankingModel> Keywords
        {
            get { return _Keywords; }
            set { SetProperty(ref _Keywords, value); }
        }

        public BatchEditModel EditModel
        {
            get { return _EditModel; }
            set { SetProperty(ref _EditModel, value); }
        }

        public bool IsEditEnable
        {
            get { return _IsEditEnable; }
            set { SetProperty(ref _IsEditEnable, value); }
        }

        public IEnumerable<object> KeywordsSelected
        {
            get { return _KeywordsSelected; }
            set { _KeywordsSelected = value; }
        }

        public Node SelectedNode
        {
            get { return _SelectedNode; }
            set { SetProperty(ref _SelectedNode, value); }
        }

        public DateTime LastUpdateDate
        {
            get { return _LastUpdateDate; }
            set
            {
                _LastUpdateDate = value;
                ShowTip = value.ToString("yyyy-MM-dd HH:mm");
            }
        }

        public bool IsShowTip
        {
            get { return _IsShowTip; }
            set { SetProperty(ref _IsShowTip, value); }
        }

        public string ShowTip
        {
            get { return _ShowTip; }
            set { SetProperty(ref _ShowTip, value); }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        public string BusyIndicateMsg
        {
            get { return busyIndicateMsg; }
            set { SetProperty(ref busyIndicateMsg, value); }
        }

        /// <summary>
        /// Edit form for one keyword or for a batch. A price of 0 means the keyword uses its
        /// group's price, shown as "&lt;group price&gt;".
        /// </summary>
        public class BatchEditModel : ValidatableBindableBase
        {
            private string _AdPlanTitle;
            private string _AdGroupTitle;
            private string _Keyword;
            public decimal? _Price;
            private bool _IsAcceptGoupPrice;
            private string _DisplayPrice;
            public EnableState? _Status;
            private int _ErrorCount;
            private List<string> _ErrorMessages;

            public RankingModel InnerModel { get; set; }
            public bool IsBatch { get; set; }
            public string AdPlanTitle
            {
                get { return _AdPlanTitle; }
                set { SetProperty(ref _AdPlanTitle, value); }
            }
            public string AdGroupTitle
            {
                get { return _AdGroupTitle; }
                set { SetProperty(ref _AdGroupTitle, value); }
            }
            public string Keyword
            {
                get { return _Keyword; }
                set
                {
                    value = CommonHelper.TrimNull(value);
                    _Keyword = value;
                    this.ValidateProperty(value);
                    RaisePropertyChanged();
                }
            }
            public decimal? AdGroupPrice
            {
                get { return InnerModel.AdGroupPrice; }
                set
                {
                    InnerModel.AdGroupPrice = value;
                    this.ValidateProperty(value);
                    RaisePropertyChanged();
                }
            }
            public decimal? Price
            {
                get { return _Price; }
                set
                {
                    if (value != null)
                    {
                        // Prices are kept to two decimals, with halves rounded away from zero; for
                        // example 1.005 becomes 1.01.
                        value = Math.Round(value.Value, 2, MidpointRounding.AwayFromZero);
                    }
                    _Price = value;
                    this.ValidateProperty(value);
                    RaisePropertyChanged();
                }
            }

            /// <summary>
            /// Checking this sets the price to 0. For a single keyword the group price is shown,
            /// and for a batch the display is blank because the group prices may differ.
            /// </summary>
            public bool IsAcceptGoupPrice
            {
                get { return _IsAcceptGoupPrice; }
                set
                {
                    SetProperty(ref _IsAcceptGoupPrice, value);
                    if (value)
                    {
                        // A single keyword that already has a price of 0 is not set again, so no
                        // extra save is triggered.
                        if (IsBatch || (Price.HasValue && Price.Value != 0))
                        {
                            Price = new decimal?(0);
                        }
                        var displayPrice = IsBatch ? null : string.Format("<{0}>", AdGroupPrice);
                        SetProperty(ref _DisplayPrice, displayPrice, "DisplayPrice");
                    }
                    else
                    {
                        SetProperty(ref _DisplayPrice, null, "DisplayPrice");
                    }
                }
            }

            public string DisplayPrice
            {
                get { return _DisplayPrice; }
                set { _DisplayPrice = value; }
            }

            public EnableState? Status
            {
                get { return _Status; }
                set { SetProperty(ref _Status, value); }
            }

            public bool HasError => ErrorCount > 0;

            public int ErrorCount
            {
                get { return _ErrorCount; }
                set
                {
                    SetProperty(ref _ErrorCount, value);
                    RaisePropertyChanged("HasError");
                }
            }

            public List<string> ErrorMessages
            {
                get { return _ErrorMessages; }
                set
                {
                    SetProperty(ref _ErrorMessages, value);
                }
            }

            public string KeywordMask { get; set; }
            public string PriceMask { get; set; }
            public string StatusMask { get; set; }

            public BatchEditModel(RankingModel model, bool isBatch = false, int errorCount = 0)
            {
                InnerModel = model;
                Init();
                IsBatch = isBatch;
                SetDislpayPrice();
                ErrorCount = errorCount;
                AddRules();

                CheckBoxIsAcceptGoupPriceCmd = new DelegateCommand<object>(OnCheckBoxIsAcceptGoupPrice);
                PriceLostFocusCmd = new DelegateCommand<object>(OnPriceLostFocus);
            }

            public BatchEditModel()
            {
                IsBatch = false;
                InnerModel = new RankingModel();
                Init();
            }

            /// <summary>
            /// For a single keyword, validation errors are copied into the visible list and count;
            /// a batch keeps the summary it was given.
            /// </summary>
            protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
            {
                base.OnPropertyChanged(args);
                if (args.PropertyName == "Errors")
                {
                    var errors = Errors;
                    if (!IsBatch)
                    {
                        ErrorMessages = errors.ToList();
                        ErrorCount = errors.Count();
                    }
                }
            }

            private void Init()
            {
                _Keyword = InnerModel.Keyword;
                _Price = InnerModel.Price;
                _Status = InnerModel.Status;
                _AdPlanTitle = InnerModel.AdPlanTitle;
                _AdGroupTitle = InnerModel.AdGroupTitle;
            }

            private void AddRules()
            {
            }

            /// <summary>
            /// Sets the backing fields directly so that building the model raises no change events
            /// and triggers no save.
            /// </summary>
            private void SetDislpayPrice()
            {
                if (IsBatch)
                {
                    if (Price.GetValueOrDefault() > 0)
                    {
                        _DisplayPrice = Price.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        _IsAcceptGoupPrice = false;
                    }
                    else if (Price.HasValue && Price.Value == 0)
                    {
                        _IsAcceptGoupPrice = true;
                        // In a batch, a missing group price means the groups differ, shown as
                        // "<各异>".
                        _DisplayPrice = string.Format("<{0}>", AdGroupPrice == null ? "各异" : AdGroupPrice.ToString());
                    }
                    return;
                }
                _IsAcceptGoupPrice = (Price == null || Price.Value == 0);
                if (Price != null && Price.Value > 0)
                {
                    _DisplayPrice = Price.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    _IsAcceptGoupPrice = false;
                }
                else
                {
                    _DisplayPrice = string.Format("<{0}>", AdGroupPrice);
                    _IsAcceptGoupPrice = true;
                }
            }

            public DelegateCommand<object> PriceLostFocusCmd { get; private set; }
            /// <summary>
            /// Ignored while the checkbox has focus. A blank entry restores the current value; an
            /// entry of 0 switches to the group price; any other value becomes the price.
            /// </summary>
            private void OnPriceLostFocus(object obj)
            {
                if (((CheckBox)obj).IsKeyboardFocused)
                {
                    return;
                }
                if(string.IsNullOrWhiteSpace(_DisplayPrice))
                {
                    if (Price != null && Price.Value > 0)
                    {
                        SetProperty(ref _DisplayPrice, Price.Value.ToString(System.Globalization.CultureInfo.InvariantCulture), "DisplayPrice");
                        return;
                    }
                    if (!IsBatch)
                    {
                        if (Price != null && Price.Value == 0)
                        {
                            string displayPrice = string.Format("<{0}>", AdGroupPrice.GetValueOrDefault());
                            SetProperty(ref _DisplayPrice, displayPrice, "DisplayPrice");
                            SetProperty(ref _IsAcceptGoupPrice, true, "IsAcceptGoupPrice");
                        }
                        return;
                    }
                    return;
                }

                // Text that cannot be read as a number counts as 0 and so switches to the group
                // price.
                var displayPriceVal = _DisplayPrice.ToDecimal(0);
                if (displayPriceVal == 0)
                {
                    if (Price != null && Price.Value != displayPriceVal)
                    {
                        Price = new decimal?(displayPriceVal);
                    }
                    var displayPrice = IsBatch ? null : string.Format("<{0}>", AdGroupPrice.GetValueOrDefault());
                    SetProperty(ref _DisplayPrice, displayPrice, "DisplayPrice");
                    SetProperty(ref _IsAcceptGoupPrice, true, "IsAcceptGoupPrice");
                    return;
                }
                Price = new decimal?(displayPriceVal);
            }

            public DelegateCommand<object> CheckBoxIsAcceptGoupPriceCmd { get; private set; }
            /// <summary>
            /// Unchecking moves focus to the price box so the user can type a price.
            /// </summary>
            private void OnCheckBoxIsAcceptGoupPrice(object text)
            {
                if (_IsAcceptGoupPrice)
                {
                    return;
                }
                Keyboard.Focus((NumericTextBox)text);
            }
        }

        public RankingManageViewModel(IEventAggregator ea, IMenuManager menuManager)
        {
            _ea = ea;
            _menuManager = menuManager;
            _ea.GetEvent<CurrentUseChangeEvent>().Subscribe(NotifyCurrentUserChanged);
            _ea.GetEvent<UserMaterialUpdateEvent>().Subscribe(OnDownloadComplete, ThreadOption.UIThread);
            // Reacts only to plan and group changes, and to creative changes not flagged
            // SkipBySource; the filter runs on the publisher's thread.
            _ea.GetEvent<MaterialItemsSourceChangedEvent>().Subscribe(OnMaterialSourceShowChange, ThreadOption.PublisherThread, true, filter =>
            {
                return filter != null &&
                (filter.MaterialType.Has(MaterialNotifyType.Plan)
                || filter.MaterialType.Has(MaterialNotifyType.Group)
                || (filter.MaterialType.Has(MaterialNotifyType.Idea) && !filter.SkipBySource)
                );
            });
            Service = ServiceFactory.GetService<IDianjingService>();
            LoadedCmd = new DelegateCommand(OnLoaded);
            UnloadedCmd = new DelegateCommand(OnUnloaded);
            SelectionChangeCmd = new DelegateCommand<object>(OnSelectionChange);
            ManageKeywordsCmd = new DelegateCommand(OnManageKeywords);
            BatchPriceEditCmd = new DelegateCommand(OnBatchPriceEdit);
            AreaSelectCmd = new DelegateCommand(OnAreaSelect);
            // Manual refresh is allowed only one minute or more after the last load; the timer
            // below re-checks this every 30 seconds.
            UpdateCmd = new DelegateCommand(OnUpdate, () => (DateTime.Now - LastUpdateDate).TotalMinutes >= 1);

            timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(30);
            timer.Tick += (s, e) =>
            {
                UpdateCmd.RaiseCanExecuteChanged();
            };
            timer.Start();
        }

        public DelegateCommand LoadedCmd { get; set; }

        /// <summary>
        /// Without a current user, switches to menu (1, 0) and stays inactive, so events from other
        /// views are ignored.
        /// </summary>
        private void OnLoaded()
        {
            _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.Ranking));

            if (Global.CurrentUser == null)
            {
                DialogMessageBox.Show("请先添加并设置一个常用账户", "提示信息", MessageBoxButton.OK, 300);
                _menuManager.SetCurrentMenu(1, 0);
                return;
            }

            isActive = true;

            if (!Global.Auth())
            {
                IsShowTip = false;
                Keywords = null;
                return;
            }

            // The region is taken from the account only on first load, after a user change, or
            // when no region has been chosen.
            if (isChangeUser || SelectedNode == null || SelectedNode.ID == 0)
            {
                SetSelectedNode();
            }
            BindData();
        }

        public DelegateCommand UnloadedCmd { get; set; }

        private void OnUnloaded()
        {
            isActive = false;
        }

        public DelegateCommand<object> SelectionChangeCmd { get; set; }

        /// <summary>
        /// One row edits that row directly; several rows build a combined model in which every
        /// differing field is cleared and marked "&lt;各异&gt;".
        /// </summary>
        private void UpdateEditModel()
        {
            if (KeywordsSelected == null || KeywordsSelected.Count() == 0)
            {
                IsEditEnable = false;
                EditModel = new BatchEditModel();
                return;
            }
            IsEditEnable = true;
            var selected = KeywordsSelected.ToList();

            if (selected.Count == 1)
            {
                var row = selected[0] as RankingModel;
                EditModel = new BatchEditModel(row)
                {
                    AdPlanTitle = row.AdPlanTitle,
                    AdGroupTitle = row.AdGroupTitle,
                };
                EditModel.PropertyChanged += EditModel_PropertyChanged;
                return;
            }
            // Detaches the handler from the old model so that building the new model fires no
            // saves.
            if (EditModel != null)
            {
                EditModel.PropertyChanged -= EditModel_PropertyChanged;
            }
            var errorCount = 0;
            var firstRow = selected[0] as RankingModel;

            long firstPlanID = firstRow.AdPlanID;
            long firstGroupID = firstRow.AdGroupID;
            string firstAdPlanTitle = firstRow.AdPlanTitle;
            string firstAdGroupTitle = firstRow.AdGroupTitle;

            var defaultModel = new RankingModel
            {
                Keyword = firstRow.Keyword,
                Status = firstRow.Status,
                Price = firstRow.Price,
                AdGroupPrice = firstRow.AdGroupPrice
            };

            string wordMask = null;
            string priceMask = null;
            string statusMask = null;

            if (defaultModel.IsError.HasValue)
            {
                if (defaultModel.IsError.Value)
                {
                    errorCount++;
                }
            }

            for (int i = 1; i < selected.Count; i++)
            {
                var otherRow = selected[i] as RankingModel;

                if (defaultModel.Keyword != null && defaultModel.Keyword != otherRow.Keyword)
                {
                    defaultModel.Keyword = null;
                    wordMask = NotEqualsMask;
                }
                if (defaultModel.Status != null && defaultModel.Status != otherRow.Status)
                {
                    defaultModel.Status = null;
                    statusMask = NotEqualsMask;
                }
                // A shared price of 0 means the group price is used; the group price shown is
                // cleared if the groups' prices differ.
                if (defaultModel.Price != null && defaultModel.Price != otherRow.Price)
                {
                    defaultModel.Price = null;
                    priceMask = NotEqualsMask;
                }
                else if (defaultModel.Price == 0 && defaultModel.AdGroupPrice != otherRow.AdGroupPrice)
                {
                    defaultModel.AdGroupPrice = null;
                }
                if (firstPlanID != otherRow.AdPlanID)
                {
                    firstAdPlanTitle = NotEqualsMask;
                }
                if (firstGroupID != otherRow.AdGroupID)
                {
                    firstAdGroupTitle = NotEqualsMask;
                }

                if (otherRow.IsError.HasValue)
                {
                    if (otherRow.IsError.Value)
                    {
                        errorCount++;
                    }
                }
            }
            EditModel = new BatchEditModel(defaultModel, true, errorCount)
            {
                KeywordMask = wordMask,
                StatusMask = statusMask,
                PriceMask = priceMask,
                AdPlanTitle = firstAdPlanTitle,
                AdGroupTitle = firstAdGroupTitle
            };
            // For a batch, the error list holds just a count of the rows with errors, because
            // per-field validation does not apply.
            EditModel.ErrorMessages = new List<string> { string.Format("包含{0}个有错误的本地物料", errorCount) };
            EditModel.PropertyChanged += EditModel_PropertyChanged;
        }

        private void OnSelectionChange(object arg)
        {
            KeywordsSelected = arg as IEnumerable<object>;
            UpdateEditModel();
        }

        /// <summary>
        /// Only Status and Price edits are saved; every selected row that differs gets the new
        /// value, is validated and is written, and then the edit model is rebuilt.
        /// </summary>
        private void EditModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var checkArgs = new List<string> { "Status", "Price" };
            if (!checkArgs.Contains(e.PropertyName))
            {
                return;
            }

            var progressBar = new CommonProgressBar(KeywordsSelected.Count(), true, "正在处理中...");
            progressBar.BeginProcess(() =>
            {
                var updateModels = new List<MaterialUpdateModel>();
                using (var unitOfWork = DBContext.CreateUnitOfWork())
                {
                    var keywordRepository = unitOfWork.GetRepository<IAdSearchKeywordsRepository>();
                    foreach (RankingModel keyword in KeywordsSelected)
                    {
                        var uploadEntity = new AdSearchKeywords();
                        var jsonEntity = keyword.ToEntity();

                        uploadEntity.ID = keyword.ID;
                        uploadEntity.AdGroupID = keyword.AdGroupID;
                        uploadEntity.AdGroupLocalID = keyword.AdGroupLocalID;
                        uploadEntity.AdUserID = keyword.AdUserID;
                        uploadEntity.AdSearchKeywordsID = keyword.AdSearchKeywordsID;

                        switch (e.PropertyName)
                        {
                            case "Status":
                                // Unchanged rows are skipped, so they are neither written nor
                                // announced.
                                if (keyword.Status == EditModel.Status)
                                {
                                    continue;
                                }
                                keyword.Status = EditModel.Status;
                                uploadEntity.Status = jsonEntity.Status = EditModel.Status == null ? (int?)null : (int)EditModel.Status.Value;
                                break;
                            case "Price":
                                if (keyword.Price == EditModel.Price)
                                {
                                    continue;
                                }
                                uploadEntity.Price = jsonEntity.Price = keyword.Price = EditModel.Price;
                                break;
                        }

                        keyword.UpdateLocalStatus();
                        // Only rows that have local changes are revalidated.
                        if (keyword.LocalStatus != LocalOperateState.Default)
                        {
                            AdModel.ValidateKeywords(jsonEntity, keyword.AdPlanExpAmt, (int?)keyword.AdPlanDevice);
                            keyword.IsError = uploadEntity.IsError = jsonEntity.IsError;
                            keyword.Errors = uploadEntity.Errors = jsonEntity.Errors;
                        }
                        uploadEntity.LocalStatus = keyword.LocalStatus == null ? (int?)null : (int)keyword.LocalStatus.Value;
                        keyword.LocalStatus2 = uploadEntity.LocalStatus == null ? (LocalOperateState2?)null : (LocalOperateState2)uploadEntity.LocalStatus.Value;

                        //输出
                        keywordRepository.UpdatePart(uploadEntity);
                        keyword.LocalUpdateTime = uploadEntity.LocalUpdateTime;

                        //用于通知
                        progressBar.Value++;
                        updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Keyword, MaterialOperateType.Modify, uploadEntity.ID));
                    }
                    unitOfWork.Commit();
                    keywordRepository.Dispose();
                }
                if (updateModels.Count > 0)
                {
                    _ea.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(MaterialNotifyType.Keyword, updateModels));
                }
                UpdateEditModel();
            }, true);
            progressBar.ShowDialog();
        }

        public DelegateCommand BatchPriceEditCmd { get; private set; }

        /// <summary>
        /// Raising needs an amount; lowering needs an amount unless a suggested price is chosen.
        /// </summary>
        private void OnBatchPriceEdit()
        {
            if (KeywordsSelected == null || KeywordsSelected.Count() == 0)
            {
                DialogMessageBox.Show("请勾选需要修改的关键词", "提示信息", MessageBoxButton.OK, 300);
                return;
            }

            RankingBatchPriceEditViewModel viewModel =
                ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.RankingBatchPriceEdit, null) as RankingBatchPriceEditViewModel;

            if (viewModel.Result != System.Windows.MessageBoxResult.OK)
            {
                return;
            }

            if (viewModel.OptWay == BatchPriceOptWay.Raise)
            {
                if (viewModel.RaisePrice == null)
                {
                    return;
                }
            }

            if (viewModel.OptWay == BatchPriceOptWay.Lower && !viewModel.IsSuggest)
            {
                if (viewModel.LowerPrice == null)
                {
                    return;
                }
            }

            var progressBar = new CommonProgressBar(KeywordsSelected.Count(), true, "正在处理中...");
            progressBar.BeginProcess(() =>
            {
                var updateModels = new List<MaterialUpdateModel>();
                using (var unitOfWork = DBContext.CreateUnitOfWork())
                {
                    var keywordRepository = unitOfWork.GetRepository<IAdSearchKeywordsRepository>();
                    foreach (RankingModel keyword in KeywordsSelected)
                    {
                        progressBar.Value++;
                        var jsonEntity = keyword.ToEntity();
                        var uploadEntity = new AdSearchKeywords { ID = keyword.ID, AdSearchKeywordsID = jsonEntity.AdSearchKeywordsID };
                        // Starts from the sort price, with an empty one treated as 0.
                        var price = keyword.SortPrice.GetValueOrDefault();
                        var maxPrice = 999.99M;

                        switch (viewModel.OptWay)
                        {
                            case BatchPriceOptWay.Raise:
                                //加价
                                switch (viewModel.RaiseUnitType)
                                {
                                    case BatchPriceUnitType.Rate:
                                        // A percentage is applied to the current price; for
                                        // example 2.00 raised by 10 gives 2.20.
                                        price *= (1 + viewModel.RaisePrice.Value / 100);
                                        break;
                                    case BatchPriceUnitType.Yuan:
                                        price += viewModel.RaisePrice.Value;
                                        break;
                                }
                                // The cap is 999.99 unless the user sets a lower or higher limit;
                                // negative results are set to 0 first.
                                if (viewModel.IsNoMoreThan && viewModel.NoMoreThanPrice != null)
                                {
                                    maxPrice = viewModel.NoMoreThanPrice.Value;
                                }
                                if (price < 0)
                                {
                                    price = 0;
                                }
                                if (price > maxPrice)
                                {
                                    price = maxPrice;
                                }
                                jsonEntity.Price = price;
                                break;
                            case BatchPriceOptWay.Lower:
                                //降价
                                if (viewModel.LowerPrice != null)
                                {
                                    switch (viewModel.LowerUnitType)
                                    {
                                        case BatchPriceUnitType.Rate:
                                            // For example 2.00 lowered by 10% gives 1.80; a floor,
                                            // if set, is then applied.
                                            price *= (1 - viewModel.LowerPrice.Value / 100);
                                            break;
                                        case BatchPriceUnitType.Yuan:
                                            price -= viewModel.LowerPrice.Value;
                                            break;
                                    }

                                    if (viewModel.IsNoLessThan && viewModel.NoLessThanPrice != null)
                                    {
                                        if (price < viewModel.NoLessThanPrice.Value)
                                        {
                                            price = viewModel.NoLessThanPrice.Value;
                                        }
                                    }
                                }
                                // A suggested price only raises the price up to the suggestion and
                                // never lowers it.
                                if (viewModel.IsSuggest)
                                {
                                    switch (viewModel.BatchPriceSuggest)
                                    {
                                        case BatchPriceSuggest.Left:
                                        case BatchPriceSuggest.Left3:
                                            if (viewModel.BatchPriceSuggest == BatchPriceSuggest.Left)
                                            {
                                                if (keyword.DisplayLeftPrice != null && price < keyword.DisplayLeftPrice.Value)
                                                {
                                                    price = keyword.DisplayLeftPrice.Value;
                                                }
                                            }
                                            else
                                            {
                                                if (keyword.DisplayLeft3Price != null && price < keyword.DisplayLeft3Price.Value)
                                                {
                                                    price = keyword.DisplayLeft3Price.Value;
                                                }
                                            }
                                            break;
                                        case BatchPriceSuggest.Min:
                                            if (keyword.DisplayMinPrice != null && price < keyword.DisplayMinPrice.Value)
                                            {
                                                price = keyword.DisplayMinPrice.Value;
                                            }
                                            break;
                                    }
                                }
                                // A cut larger than the price would give a negative value, so it
                                // is set to 0.
                                if (price < 0)
                                {
                                    price = 0;
                                }
                                jsonEntity.Price = price;
                                break;
                        }

                        AdModel.ValidateKeywords(jsonEntity, keyword.AdPlanExpAmt, (int?)keyword.AdPlanDevice);
                        uploadEntity.IsError = keyword.IsError = jsonEntity.IsError;
                        uploadEntity.Errors = keyword.Errors = jsonEntity.Errors;
                        uploadEntity.Price = keyword.Price = jsonEntity.Price;
                        keyword.UpdateLocalStatus();
                        uploadEntity.LocalStatus = keyword.LocalStatus == null ? (int?)null : (int)keyword.LocalStatus.Value;
                        keyword.LocalStatus2 = uploadEntity.LocalStatus == null ? (LocalOperateState2?)null : (LocalOperateState2)uploadEntity.LocalStatus.Value;

                        //输出
                        keywordRepository.UpdatePart(uploadEntity);
                        keyword.LocalUpdateTime = uploadEntity.LocalUpdateTime;

                        //用于通知
                        updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Keyword, MaterialOperateType.Modify, uploadEntity.ID));
                    }
                    unitOfWork.Commit();
                    keywordRepository.Dispose();
                }
                if (updateModels.Count > 0)
                {
                    _ea.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(MaterialNotifyType.Keyword, updateModels));
                }
                UpdateEditModel();
            }, true);
            progressBar.ShowDialog();
        }

        public DelegateCommand ManageKeywordsCmd { get; private set; }
        /// <summary>
        /// If the user was not logged in before, data is reloaded first and the dialog opens after
        /// the load finishes.
        /// </summary>
        private void OnManageKeywords()
        {
            bool beforeLoggedIn = Global.IsLogin();
            if (!Global.Auth())
            {
                return;
            }
            //如果之前就是登入状态，那么账户和计划的数据是同步了，直接显示窗口
            //否则，需要先拉取下最新的账户信息
            if (!beforeLoggedIn)
            {
                if (isChangeUser || SelectedNode == null || SelectedNode.ID == 0)
                {
                    SetSelectedNode();
                }
                BindData(ProcessManageKeywords);
                return;
            }
            ProcessManageKeywords();
        }

        private void ProcessManageKeywords()
        {
            ManageKeywordsViewModel viewModel = ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.ManageKeywords, Keywords) as ManageKeywordsViewModel;
            if (viewModel.Result == System.Windows.MessageBoxResult.OK)
            {
                BindData();
            }
        }

        public DelegateCommand AreaSelectCmd { get; private set; }

        private void OnAreaSelect()
        {
            AreaSelectViewModel viewModel =
                ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.AreaSelect, new AreaSelectViewModel(SelectedNode != null ? SelectedNode.ID : 0))
                as AreaSelectViewModel;
            if (viewModel.Result != System.Windows.MessageBoxResult.OK)
            {
                return;
            }
            // Choosing the same region again does not reload.
            if (SelectedNode != null && viewModel.SelectedNode != null && SelectedNode.ID == viewModel.SelectedNode.ID)
            {
                return;
            }
            SelectedNode = viewModel.SelectedNode;
            BindData();
        }

        public DelegateCommand UpdateCmd { get; private set; }

        private void OnUpdate()
        {
            BindData();
        }

        #endregion

        #region 业务方法部分

        /// <summary>
        /// Marks the user as changed so the next load resets the region; an active view reloads
        /// right away.
        /// </summary>
        public void NotifyCurrentUserChanged()
        {
            isChangeUser = true;
            if (Global.CurrentUser != null && isActive)
            {
                if (!Global.Auth())
                {
                    IsShowTip = false;
                    Keywords = null;
                    return;
                }
                SetSelectedNode();
                BindData();
            }
        }

        /// <summary>
        /// An empty download switches to menu (2, 0) instead of reloading.
        /// </summary>
        private void OnDownloadComplete(DownloadChangedParameter para)
        {
            if (!isActive || Keywords == null)
            {
                return;
            }
            if (para.IsEmpty)
            {
                _menuManager.SetCurrentMenu(2, 0);
                return;
            }
            BindData();
        }

        private CancellationTokenSource innerCancellationTokenSource = new CancellationTokenSource();
        private Task innerOperateTask;

        /// <summary>
        /// Reloads only if a changed plan, group or creative belongs to a row currently shown; the
        /// local IDs of the rows are matched against the changed items' IDs.
        /// </summary>
        private void OnMaterialSourceShowChange(MaterialItemsSourceChangedParameter materialItemsSourceChangedParameter)
        {
            if (!isActive || Keywords == null)
            {
                return;
            }
            Dictionary<long, MaterialUpdateModel> hasKeyworkds = new Dictionary<long, MaterialUpdateModel>();
            Dictionary<long, MaterialUpdateModel> plans = new Dictionary<long, MaterialUpdateModel>();
            Dictionary<long, MaterialUpdateModel> groups = new Dictionary<long, MaterialUpdateModel>();

            foreach (var m in materialItemsSourceChangedParameter.MaterialUpdateModels)
            {
                switch (m.MaterialType)
                {
                    case MaterialNotifyType.Plan:
                        // Despite the dictionary names, plan IDs go in hasKeyworkds, group IDs in
                        // plans and creative IDs in groups; the match below relies on that
                        // pairing.
                        if (!hasKeyworkds.ContainsKey(m.MaterialID))
                        {
                            if (m.IsModifySubItems)
                            {
                                if (m.MaterialOperate == MaterialOperateType.Modify || m.MaterialOperate == MaterialOperateType.Delete)
                                {
                                    hasKeyworkds.Add(m.MaterialID, m);
                                }
                            }
                        }
                        break;
                    case MaterialNotifyType.Group:
                        if (!plans.ContainsKey(m.MaterialID))
                        {
                            if (m.IsModifySubItems)
                            {
                                if (m.MaterialOperate == MaterialOperateType.Modify || m.MaterialOperate == MaterialOperateType.Delete)
                                {
                                    plans.Add(m.MaterialID, m);
                                }
                            }
                        }
                        break;
                    case MaterialNotifyType.Idea:
                        if (!groups.ContainsKey(m.MaterialID))
                        {
                            if (m.MaterialOperate == MaterialOperateType.Modify || m.MaterialOperate == MaterialOperateType.Delete)
                            {
                                groups.Add(m.MaterialID, m);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            foreach (var kv in Keywords)
            {
                // One match is enough to reload the whole list, so the loop stops there.
                if (hasKeyworkds.ContainsKey(kv.AdPlanLocalID) || plans.ContainsKey(kv.AdGroupLocalID) || groups.ContainsKey(kv.ID))
                {
                    BindData();
                    return;
                }
            }
        }

        /// <summary>
        /// Regions that are resolved here, with their parent, instead of through the area table.
        /// </summary>
        private Dictionary<long, Node> specialArea = new Dictionary<long, Node> {
            { 200000, new Node { ID = 200000, Name = "美国", Parent = new Node { ID = 100000, Name = "国外" } } },
            { 200001, new Node { ID = 200001, Name = "欧洲", Parent = new Node { ID = 100000, Name = "国外" } } },
            { 200002, new Node { ID = 200002, Name = "澳洲", Parent = new Node { ID = 100000, Name = "国外" } } },
            { 200011, new Node { ID = 200011, Name = "亚太", Parent = new Node { ID = 100000, Name = "国外" } } },
            { 200012, new Node { ID = 200012, Name = "新加坡", Parent = new Node { ID = 100000, Name = "国外" } } },
            { 200003, new Node { ID = 200003, Name = "三沙", Parent = new Node { ID = 22, Name = "海南省" } } },
            { 200004, new Node { ID = 200004, Name = "白沙县", Parent = new Node { ID = 22, Name = "海南省" } } },
            { 200005, new Node { ID = 200005, Name = "昌江县", Parent = new Node { ID = 22, Name = "海南省" } } },
            { 200006, new Node { ID = 200006, Name = "乐东县", Parent = new Node { ID = 22, Name = "海南省" } } },
            { 200007, new Node { ID = 200007, Name = "陵水县", Parent = new Node { ID = 22, Name = "海南省" } } },
            { 200008, new Node { ID = 200008, Name = "保亭县", Parent = new Node { ID = 22, Name = "海南省" } } },
            { 200009, new Node { ID = 200009, Name = "琼中县", Parent = new Node { ID = 22, Name = "海南省" } } },
            { 200010, new Node { ID = 200010, Name = "洋浦经济开发区", Parent = new Node { ID = 22, Name = "海南省" } } }
        };
        /// <summary>
        /// Starts true so the first load takes the region from the account.
        /// </summary>
        private bool isChangeUser = true;
        /// <summary>
        /// 设置区域为现账户的第一行地域
        /// </summary>
        private void SetSelectedNode()
        {
            isChangeUser = false;
            var areaID = Global.CurrentUser.AreaID;
            if (areaID == 0)
            {
                SelectedNode = new Node { ID = 0, Name = "全部" };
                return;
            }

            if (specialArea.ContainsKey(areaID))
            {
                SelectedNode = specialArea[areaID];
                return;
            }

            var areaRepo = DBContext.GetRepository<IAreaRepository>();
            var nowRow = areaRepo.GetItemByKey(new Area { AreaCode = areaID });
            if (nowRow == null)
            {
                return;
            }

            var parentRow = areaRepo.GetItemByKey(new Area { AreaCode = nowRow.ParentAreaCode });
            if (parentRow == null)
            {
                return;
            }

            SelectedNode = new Node { ID = nowRow.AreaCode, Name = nowRow.AreaName };
            SelectedNode.Parent = new Node { ID = parentRow.AreaCode, Name = parentRow.AreaName };
            areaRepo.Dispose();
        }

        /// <summary>
        /// Clears the grid, then fetches rankings on a background task; a newer call cancels the
        /// previous token, and only the task whose token is still current clears the busy state,
        /// restarts the timer and runs the callback.
        /// </summary>
        private void BindData(Action callback = null)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                Keywords = null;
            });

            if (!Global.Auth())
            {
                IsShowTip = false;
                return;
            }

            // A region needs both an ID and a parent ID because the ranking query takes both; "全部"
            // (ID 0) and nodes without a parent leave the grid empty.
            if (SelectedNode == null || SelectedNode.ID == 0 || SelectedNode.Parent == null || SelectedNode.Parent.ID == 0)
            {
                IsShowTip = false;
                return;
            }

            // The timer stays stopped while a load runs, so the update command cannot be
            // re-enabled mid-load; only the current task restarts it.
            timer.Stop();
            if (innerOperateTask != null)
            {
                if (innerOperateTask.Status == TaskStatus.Running || innerOperateTask.Status == TaskStatus.WaitingToRun)
                {
                    innerCancellationTokenSource.Cancel();
                }
            }

            innerCancellationTokenSource = new CancellationTokenSource();
            innerOperateTask = Task.Factory.StartNew(new Action<object>(token =>
            {
                AspectF.Define.ErrorHandle(error =>
                {
                    CommonHelper.Logger.LogException(error);
                    IsBusy = false;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Keywords = null;
                        DialogMessageBox.Show(error.Message, "提示信息", MessageBoxButton.OK, 300);
                    });
                }).Do(() =>
                {
                    var cancellationToken = (CancellationToken)token;
                    IsBusy = true;
                    BusyIndicateMsg = "数据更新中...";
                    ObservableCollectionEx<RankingModel> keywordItems = null;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Keywords = null;
                    });
                    // The region's ID and its parent's ID are sent together; the guard above
                    // ensures that neither is null.
                    ResultData<List<RankingDto>> onLineKeywordsResult = Service.GetRanking(SelectedNode.ID, SelectedNode.Parent.ID);
                    if (onLineKeywordsResult.Errno != 0)
                    {
                        // An error from the service shows a message; the grid then stays empty,
                        // but the tip and the timer are still reset below.
                        DialogMessageBox.Show(onLineKeywordsResult.GetErrorMsg(), "提示信息", MessageBoxButton.OK, 300);
                    }
                    else if (onLineKeywordsResult.Data != null && onLineKeywordsResult.Data.Count > 0)
                    {
                        long usedUserID = Global.CurrentUser.UserId;
                        var kwds = onLineKeywordsResult.Data;
                        var localKeywordsPath = DBContext.GetRepository<IAdSearchKeywordsRepository>(usedUserID);
                        var localKeywordsEntities = localKeywordsPath.FindRankingsByIds(kwds.Select(d => d.kid)).ToList();
                        localKeywordsPath.Dispose();
                        var updateModels = new List<MaterialUpdateModel>();
                        var updateModelType = MaterialNotifyType.None;
                        using (var unit = DBContext.CreateUnitOfWork())
                        {
                            var keywordRepo = unit.GetRepository<IAdSearchKeywordsRepository>(usedUserID);
                            //更新下线数据
                            foreach (var localK in localKeywordsEntities)
                            {
                                // Matched online rows are removed from the list, so whatever
                                // remains afterwards is exactly the set of keywords not yet stored
                                // locally.
                                for (int i = 0; i < kwds.Count; i++)
                                {
                                    var onlineK = kwds[i];
                                    if (localK.AdSearchKeywordsID == onlineK.kid)
                                    {
                                        localK.SetOnline(onlineK);
                                        // Only a changed display status is written and announced,
                                        // so unchanged rows raise no notifications.
                                        if (localK.DisplayStatus != localK.OnlineDisplayStatus)
                                        {
                                            updateModelType |= MaterialNotifyType.Keyword;
                                            localK.DisplayStatus = localK.OnlineDisplayStatus;
                                            keywordRepo.UpdateDisplayStatus(localK.ID, onlineK.kw_status);
                                            updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Keyword,
                                                MaterialOperateType.Modify, localK.ID));
                                        }
                                        // Removing at i and breaking at once keeps the loop index
                                        // valid; each online row matches at most one local row.
                                        kwds.RemoveAt(i);
                                        break;
                                    }
                                }
                            }
                            unit.Commit();
                            keywordRepo.Dispose();
                        }

                        //更新有差别的部分，这里就代表需要添加新的数据到本地
                        if (kwds.Count > 0)
                        {
                            var planIDs = new SortedSet<long>();
                            var groupIDs = new SortedSet<long>();
                            var wordIDs = new SortedSet<long>();
                            var planMap = new Dictionary<long, AdPlan>();
                            var groupMap = new Dictionary<long, AdGroup>();
                            var kwDtoMap = new Dictionary<long, RankingDto>();
                            using (var unit = DBContext.CreateUnitOfWork())
                            {
                                var keywordRepo = unit.GetRepository<IAdSearchKeywordsRepository>(usedUserID);
                                var planRepo = unit.GetRepository<IAdPlanRepository>(usedUserID);
                                var groupRepo = unit.GetRepository<IAdGroupRepository>(usedUserID);
                                var pictureReposiotry = unit.GetRepository<IPictureRepository>(usedUserID);
                                foreach (var k in kwds)
                                {
                                    wordIDs.Add(k.kid);
                                    kwDtoMap.Add(k.kid, k);
                                    // When the group is already local, continue skips the plan
                                    // lookup, because a stored group already links to its stored
                                    // plan.
                                    if (!groupMap.ContainsKey(k.gid))
                                    {
                                        var groupRow = groupRepo.FindByAdGroupID(k.gid);
                                        if (groupRow != null)
                                        {
                                            groupMap.Add(k.gid, groupRow);
                                            continue;
                                        }
                                        // An unknown group goes to the download set, and its plan
                                        // is still looked up so that inserting the group can
                                        // resolve planMap.
                                        groupIDs.Add(k.gid);
                                    }

                                    if (!planMap.ContainsKey(k.pid))
                                    {
                                        var planRow = planRepo.FindByAdPlanID(k.pid);
                                        if (planRow != null)
                                        {
                                            planMap.Add(k.pid, planRow);
                                        }
                                        else
                                        {
                                            planIDs.Add(k.pid);
                                        }
                                    }
                                }

                                //获取标签数据
                                var tagResult = Service.GetKeywordTagList(Global.CurrentUser).Result;
                                if (tagResult.Errno == 0)
                                {
                                    using (var tagRepo = DBContext.GetRepository<ITagRepository>(usedUserID))
                                    {
                                        tagRepo.BulkInsertOrUpdate(tagResult.Data);
                                    }

                                    // Downloads in batches of at most 500 IDs per kind; each pass
                                    // removes the IDs it sent, so the loop ends once all three
                                    // sets are empty or a request fails.
                                    while (planIDs.Count > 0 || groupIDs.Count > 0 || wordIDs.Count > 0)
                                    {
                                        // SortedSet.Take returns the lowest IDs first; for example
                                        // 1200 keyword IDs are sent as 500, 500 and 200 across
                                        // three passes.
                                        var batchPlanIDs = planIDs.Take(500).ToList();
                                        var batchGroupIDs = groupIDs.Take(500).ToList();
                                        var batchWordIDs = wordIDs.Take(500).ToList();

                                        //调用SDK的一次性全量查询返回
                                        var batchDownload = Service.BatchDownload(batchPlanIDs, batchGroupIDs, batchWordIDs);
                                        if (batchDownload.Errno != 0)
                                        {
                                            DialogMessageBox.Show(batchDownload.GetErrorMsg(), "提示信息", MessageBoxButton.OK, 300);
                                            break;
                                        }

                                        var campaigns = batchDownload.Data.campaignList;
                                        var groups = batchDownload.Data.groupList;
                                        var keywords = batchDownload.Data.keywordList;

                                        //处理计划ID
                                        if (campaigns != null && campaigns.Count > 0)
                                        {
                                            foreach (var c in campaigns)
                                            {
                                                var uploadEntity = c.ToEntity();
                                                uploadEntity.LocalUpdateTime = DateTime.Now;
                                                planRepo.Insert(uploadEntity);
                                                // Plans are inserted before groups, because each
                                                // group below looks up its plan's local ID in
                                                // planMap by AdPlanID.
                                                planMap.Add(uploadEntity.AdPlanID, uploadEntity);
                                                updateModelType |= MaterialNotifyType.Plan;
                                                updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Plan,
                                                    MaterialOperateType.Insert, uploadEntity.ID));
                                            }
                                        }

                                        //处理推广组
                                        if (groups != null && groups.Count > 0)
                                        {
                                            var imgIDs = new HashSet<long>();
                                            foreach (var g in groups)
                                            {
                                                var uploadEntity = g.ToEntity();
                                                // The indexer throws if the plan is neither stored
                                                // locally nor in this batch; the error handler then
                                                // logs it and clears the grid.
                                                var plan = planMap[uploadEntity.AdPlanID];
                                                uploadEntity.AdPlanLocalID = plan.ID;

                                                if (g.picture != null && g.picture.Count > 0)
                                                {
                                                    uploadEntity.Picture = uploadEntity.PictureBackup = JsonConvert.SerializeObject(g.picture,
                                                        new JsonSerializerSettings { ContractResolver = new CustomTypeContractResolver<IAdPictureGroupBindModel>() });
                                                    // Packs three counts into one number: total × 10000
                                                    // + general × 100 + mobile; for example 3 pictures
                                                    // with 2 general and 1 mobile give 30201. This only
                                                    // stays unambiguous while each count is below 100.
                                                    uploadEntity.PicAmount = uploadEntity.PicAmountBackup =
                                                        g.picture.Count * 10000 + g.picture.Count(b => b.Type == PicType.PC) * 100 + g.picture.Count(b => b.Type == PicType.Mobile);
                                                    uploadEntity.PicStatusCode = uploadEntity.PicStatusCodeBackup = AdPictureGroupBindDataSourceModel.GetPicStatuesCode(g.picture);
                                                    foreach (var pic in g.picture)
                                                    {
                                                        // Pictures shared by several groups in the same
                                                        // batch are written only once.
                                                        if (imgIDs.Contains(pic.PicID))
                                                        {
                                                            continue;
                                                        }
                                                        var picEntity = pic.ToPictrueEntity();
                                                        picEntity.AdUserID = usedUserID;
                                                        pictureReposiotry.InsertOrUpdate(picEntity);
                                                        imgIDs.Add(pic.PicID);
                                                    }
                                                }

                                                uploadEntity.LocalUpdateTime = DateTime.Now;
                                                groupRepo.Insert(uploadEntity);
                                                groupMap.Add(uploadEntity.AdGroupID, uploadEntity);
                                                updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Group,
                                                    MaterialOperateType.Insert, uploadEntity.ID, false, uploadEntity.AdPlanLocalID));
                                                updateModelType |= MaterialNotifyType.Group;
                                            }
                                        }

                                        //处理关键词
                                        if (keywords != null && keywords.Count > 0)
                                        {
                                            foreach (var k in keywords)
                                            {
                                                // Tags are stored wrapped in commas, for example
                                                // "a,b" becomes ",a,b,", so that a whole tag can be
                                                // matched by searching for ",tag,".
                                                if (!string.IsNullOrEmpty(k.Tag) && !k.Tag.StartsWith(","))
                                                {
                                                    k.Tag = string.Format(",{0},", k.Tag);
                                                }
                                                var uploadEntity = k.ToEntity();
                                                // Groups are inserted before keywords, so each
                                                // keyword resolves its local plan and group IDs
                                                // through groupMap.
                                                var group = groupMap[uploadEntity.AdGroupID];
                                                uploadEntity.AdPlanLocalID = group.AdPlanLocalID;
                                                uploadEntity.AdPlanID = group.AdPlanID;
                                                uploadEntity.AdGroupLocalID = group.ID;
                                                uploadEntity.AdGroupID = group.AdGroupID;
                                                uploadEntity.TagStatus = (int)TagStatus.Default;
                                                uploadEntity.KeywordByteLength = CommonHelper.GetUnicodeLength(uploadEntity.Keyword);
                                                uploadEntity.LocalUpdateTime = DateTime.Now;

                                                keywordRepo.Insert(uploadEntity);
                                                updateModels.Add(new MaterialUpdateModel(MaterialNotifyType.Keyword,
                                                    MaterialOperateType.Insert, uploadEntity.ID, false, uploadEntity.AdGroupLocalID, uploadEntity.AdPlanLocalID));
                                                updateModelType |= MaterialNotifyType.Keyword;
                                            }

                                            //本地这次更新可能会有重叠的数据  需要再次查询并且覆盖掉
                                            var taskKeywordModels = keywordRepo.FindRankingsByIds(wordIDs);
                                            foreach (var kModel in taskKeywordModels)
                                            {
                                                var kDto = kwDtoMap[kModel.AdSearchKeywordsID];
                                                kModel.SetOnline(kDto);
                                            }
                                            localKeywordsEntities.AddRange(taskKeywordModels);
                                        }
                                        //每次处理完及时移除
                                        batchPlanIDs.ForEach(p => planIDs.Remove(p));
                                        batchGroupIDs.ForEach(g => groupIDs.Remove(g));
                                        batchWordIDs.ForEach(w => wordIDs.Remove(w));
                                    }
                                    // New plans or groups may have changed the account data, so
                                    // the account views are told to refresh.
                                    _ea.GetEvent<CurrentUserAccountInfoChangeEvent>().Publish();
                                }
                                else
                                {
                                    DialogMessageBox.Show(tagResult.GetErrorMsg(), "提示信息", MessageBoxButton.OK, 300);
                                }
                                unit.Commit();
                                keywordRepo.Dispose();
                                planRepo.Dispose();
                                groupRepo.Dispose();
                                pictureReposiotry.Dispose();
                            }
                        }

                        keywordItems = CommonHelper.ToObservableCollectionEx(localKeywordsEntities);
                        if (updateModels.Count > 0)
                        {
                            _ea.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(updateModelType, updateModels));
                        }
                    }

                    // A cancelled task still runs to the end but does not overwrite the grid, so
                    // stale results never replace newer ones.
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Keywords = keywordItems;
                        });
                    }

                    // Comparing against the current source's token means a superseded task never
                    // resets IsBusy, the update time or the timer that belong to the newer task.
                    if (cancellationToken == innerCancellationTokenSource.Token)
                    {
                        IsBusy = false;
                        LastUpdateDate = DateTime.Now;
                        IsShowTip = true;
                        UpdateCmd.RaiseCanExecuteChanged();
                        timer.Start();
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            callback?.Invoke();
                        });
                    }
                });
            }), innerCancellationTokenSource.Token);
        }

        #endregion

        #region 界面绑定属性部分

        /// <summary>
        /// Marker shown when the selected rows have different values.
        /// </summary>
        private const string NotEqualsMask = "<各异>";
        private BatchEditModel _EditModel = new BatchEditModel();
        private DateTime _LastUpdateDate = DateTime.Now;
        private DispatcherTimer timer;
        private IMenuManager _menuManager;
        private IEventAggregator _ea;
        private bool isActive;
        private List<ColumnSelectModel> _ColumnSelectSource;
        private ObservableCollectionEx<RankingModel> _Keywords;
        private bool _IsEditEnable;
        private IEnumerable<object> _KeywordsSelected;
        private Node _SelectedNode;
        private bool _IsShowTip;
        private string _ShowTip;
        private bool isBusy;
        private string busyIndicateMsg;
        private IDianjingService Service;

        #endregion
    }
}

/*
 * Loads the stored advertising users into AccountOverviewInfo rows and shows them through a
 * grouped, sorted ICollectionView. The view's Filter combines a chosen customer-service group with
 * a text search on account or company name. The view selection arrives through SelectionChangeCmd
 * and is kept in SelectedAccountItems, which the copy, remove and frequently-used commands all
 * read. Refreshing, removing and adding accounts run off the UI thread and report through IsBusy,
 * BusyIndicateMsg, IndicateProgressValue or a progress dialog, with login prompts and message
 * boxes sent to the application dispatcher. The constructor creates accoutSearchSource before
 * RefreshListView, which clears and refills it, and assigns the commands only afterwards.
 */
using EvroVo.Common.Extensions;
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Prism.Events;
using Prism.Mvvm;
using System.ComponentModel;
using System.Linq;
using Prism.Commands;
using EvroVo.Domain.Models;
using System.Threading.Tasks;
using EvroVo.Controls;
using EvroVo.Controls.Presentation;
using EvroVo.Domain.Events;
using EvroVo.Common.Utils;
using System.Windows;
using EvroVo.Domain.Services;
using EvroVo.Domain.Data;
using System.Windows.Data;
using EvroVo.Common.Extensions;
using NewLife;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Common;
using System.Windows.Threading;
using Dapper.FastCrud;

namespace EvroVo.Module.Account.ViewModels
{
    /// <summary>
    /// 账户总览 视图模型
    /// </summary>
    public class AccountOverviewViewModel : BindableBase
    {
        #region 通用属性
        /// <summary>
        /// 页面加载中状态切换属性
        /// </summary>
        private bool isBusy = false;

        /// <summary>
        /// 页面加载中状态切换属性
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            // IsBusy is assigned both on the UI thread and from the background tasks in
            // OnBatchRefresh, RemoveAccount and FreshAccountCmd; SetProperty raises
            // PropertyChanged only when the value actually changes.
            set { this.SetProperty(ref this.isBusy, value); }
        }

        /// <summary>
        /// 页面加载中指示文本
        /// </summary>
        private string busyIndicateMsg;

        /// <summary>
        /// 页面加载中指示文本
        /// </summary>
        public string BusyIndicateMsg
        {
            get { return busyIndicateMsg; }
            // During a batch refresh this text is rewritten once per account, so the indicator
            // names the account currently being refreshed.
            set { this.SetProperty(ref this.busyIndicateMsg, value); }
        }

        /// <summary>
        /// 加载进度指示属性
        /// </summary>
        private double indicateProgressValue;

        /// <summary>
        /// 加载进度指示属性
        /// </summary>
        public double IndicateProgressValue
        {
            get { return indicateProgressValue; }
            // Holds a fraction between 0 and 1, not a percentage: batch refresh sets it to the
            // number of accounts done divided by the number in the group, so 3 of 4 accounts gives
            // 0.75.
            set { this.SetProperty(ref this.indicateProgressValue, value); }
        }

        /// <summary>
        /// 事件聚合器
        /// </summary>
        private IEventAggregator eventAggregator;
        #endregion

        #region 属性

        /// <summary>
        /// 账户名  查询条件
        /// </summary>
        private string searctAccountName;
        /// <summary>
        /// 账户名  查询条件
        /// </summary>

        public string SearctAccountName
        {
            get { return searctAccountName; }
            set
            {
                // Assigns and notifies with no equality check, so writing back an identical string
                // still raises the notification; SearchAccount writes the trimmed text back
                // through this setter.
                this.searctAccountName = value;
                this.RaisePropertyChanged("SearctAccountName");
            }
        }

        /// <summary>
        /// 账户分组查询条件
        /// </summary>
        private string searctAccountType;
        /// <summary>
        /// 账户分组查询条件
        /// </summary>
        public string SearctAccountType
        {
            get
            {
                return this.searctAccountType;
            }
            set
            {
                // Choosing a group first clears the text search and then re-runs the filter, so
                // the whole group is shown regardless of text typed earlier. The ?. skips the
                // search while the command is still unassigned, which is the case when
                // RefreshListView sets the group during construction.
                this.searctAccountType = value;
                this.RaisePropertyChanged("SearctAccountType");
                this.SearctAccountName = string.Empty;
                this.SearchAccountCmd?.Execute();
            }
        }

        /// <summary>
        /// 账户总览集合
        /// </summary>
        private ObservableCollection<AccountOverviewInfo> accountOverviewInfos;
        /// <summary>
        /// 账户总览集合
        /// </summary>
        public ObservableCollection<AccountOverviewInfo> AccountOverviewInfos
        {
            get { return accountOverviewInfos; }
            set { this.SetProperty(ref this.accountOverviewInfos, value); }
        }

        /// <summary>
        /// 账户查询 账户分组集合
        /// </summary>
        private ObservableCollection<string> accoutSearchSource;

        /// <summary>
        /// 账户查询 账户分组集合
        /// </summary>
        public ObservableCollection<string> AccoutSearchSource
        {
            get { return accoutSearchSource; }
            // Raises no change notification. The constructor creates the instance once, and later
            // code changes it in place with Clear, Add, AddRange and Remove, so bindings follow it
            // through the ObservableCollection events.
            set { this.accoutSearchSource = value; }
        }


        /// <summary>
        /// ListView数据视图
        /// </summary>
        private ICollectionView dataView;
        /// <summary>
        /// ListView数据视图
        /// </summary>
        public ICollectionView DataView
        {
            get { return dataView; }
            set
            {
                // Every assignment reattaches Filter, so a view freshly taken from
                // CollectionViewSource is filtered by the current group and text at once. A null
                // value is stored and announced without a filter.
                dataView = value;
                if (dataView != null)
                {
                    dataView.Filter = Filter;
                }
                this.RaisePropertyChanged("DataView");
            }
        }

        /// <summary>
        /// 选中的列表项
        /// </summary>
        public IEnumerable<object> SelectedAccountItems;

        /// <summary>
        /// 账户总览列表显示列选择来源
        /// </summary>
        private List<ColumnSelectModel> columnSelectSource;

        /// <summary>
        /// 账户总览列表显示列选择来源
        /// </summary>
        public List<ColumnSelectModel> ColumnSelectSource
        {
            get { return columnSelectSource; }
            // CopyToExcel writes each optional column only when the entry with the matching
            // ColumnDisplayTitle has IsChecked set.
            set { this.SetProperty(ref this.columnSelectSource, value); }
        }
        #endregion

        #region 命令

        #region 添加账户,账户选择切换，账户全选
        /// <summary>
        /// 添加推广账户命令
        /// </summary>
        private DelegateCommand addAccountCmd;

        /// <summary>
        /// 添加推广账户命令
        /// </summary>
        public DelegateCommand AddAccountCmd
        {
            get { return addAccountCmd; }
            set { this.addAccountCmd = value; }
        }

        /// <summary>
        /// 账户选择变更命令
        /// </summary>
        public DelegateCommand<object> SelectionChangeCmd { get; set; }

        /// <summary>
        /// 账户列表全选命令
        /// </summary>
        private DelegateCommand<object> selectAllCmd;
        /// <summary>
        /// 账户列表全选命令
        /// </summary>
        public DelegateCommand<object> SelectAllCmd
        {
            get { return selectAllCmd; }
            set
            {
                // The command setters below raise change notification under their property name,
                // so a binding picks up a command assigned after the view is bound.
                this.selectAllCmd = value;
                this.RaisePropertyChanged("SelectAllCmd");
            }
        }

        /// <summary>
        /// 添加客服账户命令
        /// </summary>
        private DelegateCommand addCustomerServiceCmd;

        /// <summary>
        /// 添加客服账户命令
        /// </summary>
        public DelegateCommand AddCustomerServiceCmd
        {
            get { return addCustomerServiceCmd; }
            set
            {
                this.addCustomerServiceCmd = value;
                this.RaisePropertyChanged("AddCustomerServiceCmd");
            }
        }

        /// <summary>
        /// 移除账户命令
        /// </summary>
        private DelegateCommand removeAccountCmd;

        /// <summary>
        /// 移除账户命令
        /// </summary>
        public DelegateCommand RemoveAccountCmd
        {
            get { return removeAccountCmd; }
            set
            {
                this.removeAccountCmd = value;
                this.RaisePropertyChanged("RemoveAccountCmd");
            }
        }
        #endregion

        #region 设置常用账户，岀掉常用账户
        /// <summary>
        /// 设置常用账户命令
        /// </summary>
        private DelegateCommand setCommonUsedAccountCmd;

        /// <summary>
        /// 设置常用账户命令
        /// </summary>
        public DelegateCommand SetCommonUsedAccountCmd
        {
            get { return setCommonUsedAccountCmd; }
            set
            {
                this.setCommonUsedAccountCmd = value;
                this.RaisePropertyChanged("SetCommonUsedAccountCmd");
            }
        }

        /// <summary>
        /// 取消常用账户命令
        /// </summary>
        private DelegateCommand cancelCommonUsedAccountCmd;

        /// <summary>
        /// 取消常用账户命令
        /// </summary>
        public DelegateCommand CancelCommonUsedAccountCmd
        {
            get { return cancelCommonUsedAccountCmd; }
            set
            {
                this.cancelCommonUsedAccountCmd = value;
                this.RaisePropertyChanged("CancelCommonUsedAccountCmd");
            }
        }
        #endregion

        #region 账户刷新，账户搜索

        /// <summary>
        /// 刷新账户命令
        /// </summary>
        public DelegateCommand<AccountOverviewInfo> FreshAccountCmd { get; private set; }

        /// <summary>
        /// 账户搜索命令
        /// </summary>
        private DelegateCommand searchAccountCmd;

        /// <summary>
        /// 账户搜索命令
        /// </summary>
        public DelegateCommand SearchAccountCmd
        {
            get { return searchAccountCmd; }
            set
            {
                this.searchAccountCmd = value;
                this.RaisePropertyChanged("SearchAccountCmd");
            }
        }
        #endregion

        /// <summary>
        /// 加载页面命令
        /// </summary>
        public DelegateCommand OnLoadCmd { get; set; }

        /// <summary>
        /// 批量刷新账户命令
        /// </summary>
        public DelegateCommand<object> BatchRefreshCmd { get; set; }

        /// <summary>
        /// 复制账户命令
        /// </summary>
        public DelegateCommand CopyToExcelCmd { get; set; }
        #endregion

        #region 方法

        /// <summary>
        /// 复制选中账户到Excel
        /// </summary>
        private void CopyToExcel()
        {
            // SelectedAccountItems stays null until the first selection event. A null or empty
            // selection only shows a prompt, and no progress bar is created.
            if (SelectedAccountItems == null || SelectedAccountItems.Count() == 0)
            {
                DialogMessageBox.Show("请选择要操作的账户");
                return;
            }
            // The bar's maximum is the number of selected items, and each written row adds one to
            // Value, so copying 5 visible selected rows ends at 5.
            CommonProgressBar progressBar = new CommonProgressBar(SelectedAccountItems.Count(), true, "正在复制账户信息...");

            // The delegate builds the whole text first and touches the clipboard only at the end,
            // through the application dispatcher. ShowDialog below displays the bar.
            progressBar.BeginProcess(() =>
            {
                try
                {
                    StringBuilder sb = new StringBuilder();

                    //选择的列
                    var intersectCols = new HashSet<string> { "账户名称", "是否常用" };
                    // Adds the display titles of the checked columns. The Contains checks below
                    // compare against these exact titles, so a title changed in the constructor's
                    // column list must also change here or that column is dropped from the copy.
                    intersectCols.UnionWith(ColumnSelectSource.Where(b => b.IsChecked).Select(b => b.ColumnDisplayTitle));

                    //生成表头                    
                    sb.Append("账户名称\t");
                    if (intersectCols.Contains("账户余额"))
                    {
                        sb.Append("账户余额\t");
                    }
                    if (intersectCols.Contains("搜索预算"))
                    {
                        sb.Append("搜索预算\t");
                    }
                    sb.Append("是否常用\t");
                    if (intersectCols.Contains("所属客服"))
                    {
                        sb.Append("所属客服\t");
                    }
                    if (intersectCols.Contains("公司名称"))
                    {
                        sb.Append("公司名称\t");
                    }
                    if (intersectCols.Contains("日期"))
                    {
                        sb.Append("日期\t");
                    }
                    if (intersectCols.Contains("设备类型"))
                    {
                        sb.Append("设备类型\t");
                    }
                    if (intersectCols.Contains("展现次数"))
                    {
                        sb.Append("展现次数\t");
                    }
                    if (intersectCols.Contains("点击次数"))
                    {
                        sb.Append("点击次数\t");
                    }
                    if (intersectCols.Contains("点击率"))
                    {
                        sb.Append("点击率\t");
                    }
                    if (intersectCols.Contains("总费用"))
                    {
                        sb.Append("总费用\t");
                    }
                    if (intersectCols.Contains("平均点击费用"))
                    {
                        sb.Append("平均点击费用\t");
                    }
                    // Drops the trailing tab left by the last header column before the line break.
                    // The two fixed columns guarantee there is a tab to remove, so "账户名称\t是否常用\t"
                    // becomes "账户名称\t是否常用".
                    sb.Remove(sb.Length - 1, 1);
                    sb.AppendLine();
                    // Iterates the view rather than the selection, so rows come out in the view's
                    // current group and sort order. Items the filter hides are not enumerated.
                    // Each item is matched against the selection by a linear Contains.
                    foreach (var item in DataView)
                    {
                        if (SelectedAccountItems.Contains(item))
                        {
                            AccountOverviewInfo eachAccount = item as AccountOverviewInfo;
                            sb.Append(eachAccount.AccountName);
                            sb.Append("\t");
                            if (intersectCols.Contains("账户余额"))
                            {
                                // The "f" format gives two decimals in the current culture, so
                                // 1234.5 is written as 1234.50.
                                sb.Append($"{eachAccount.RemainingBalance:f}\t");
                            }
                            if (intersectCols.Contains("搜索预算"))
                            {
                                sb.Append(eachAccount.QuotaDisplay);
                                sb.Append("\t");
                            }

                            sb.Append(eachAccount.IsFrequentlyUsedDisplay);
                            sb.Append("\t");
                            if (intersectCols.Contains("所属客服"))
                            {
                                sb.Append(eachAccount.DisplayBelongsCustomerServiceName);
                                sb.Append("\t");
                            }
                            if (intersectCols.Contains("公司名称"))
                            {
                                sb.Append(eachAccount.CompanyName);
                                sb.Append("\t");
                            }
                            if (intersectCols.Contains("日期"))
                            {
                                // Every report column uses DatePeriod as its marker. An account
                                // whose consumption was never refreshed has an empty DatePeriod,
                                // and it gets "--" in each report column instead of zero values.
                                sb.Append(string.IsNullOrEmpty(eachAccount.DatePeriod) ? "--" : eachAccount.DatePeriod);
                                sb.Append("\t");
                            }
                            if (intersectCols.Contains("设备类型"))
                            {
                                sb.Append(string.IsNullOrEmpty(eachAccount.DatePeriod) ? "--" : eachAccount.ReportDevice.GetDescription());
                                sb.Append("\t");
                            }
                            if (intersectCols.Contains("展现次数"))
                            {
                                sb.Append(string.IsNullOrEmpty(eachAccount.DatePeriod) ? "--" : eachAccount.Views.ToString());
                                sb.Append("\t");
                            }
                            if (intersectCols.Contains("点击次数"))
                            {
                                sb.Append(string.IsNullOrEmpty(eachAccount.DatePeriod) ? "--" : eachAccount.Clicks.ToString());
                                sb.Append("\t");
                            }
                            if (intersectCols.Contains("点击率"))
                            {
                                // P2 writes the ratio as a percentage with two decimals, so a Ctr
                                // of 0.0345 becomes 3.45% in cultures such as en-US. The last
                                // three columns fold the tab into the ternary instead of appending
                                // it separately.
                                sb.Append(string.IsNullOrEmpty(eachAccount.DatePeriod) ? "--\t" : $"{eachAccount.Ctr:P2}\t");
                            }
                            if (intersectCols.Contains("总费用"))
                            {
                                sb.Append(string.IsNullOrEmpty(eachAccount.DatePeriod) ? "--\t" : $"{eachAccount.Costs:f}\t");
                            }
                            if (intersectCols.Contains("平均点击费用"))
                            {
                                sb.Append(string.IsNullOrEmpty(eachAccount.DatePeriod) ? "--\t" : $"{eachAccount.CPC:f}\t");
                            }
                            // Removes the row's trailing tab, just as was done for the header.
                            sb.Remove(sb.Length - 1, 1);
                            sb.AppendLine();
                            // Value advances only for selected rows found while enumerating
                            // DataView.
                            progressBar.Value = progressBar.Value + 1;
                        }
                    }
                    // Clipboard access runs on the application dispatcher. If SetData reports
                    // failure, the thrown exception propagates out of Invoke into the catch below,
                    // where it is logged and its message is shown.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (!ClipboardHelper.SetData(DataFormats.Text, sb.ToString()))
                        {
                            throw new Exception("复制到剪贴板失败！");
                        }
                        
                    }));
                }
                catch (Exception ex)
                {
                    CommonHelper.Logger.LogException(ex);
                    DialogMessageBox.Show("复制过程发生错误：" + ex.Message);
                }
            });
            progressBar.ShowDialog();
        }

        /// <summary>
        /// 搜索账户
        /// </summary>
        private void SearchAccount()
        {
            // Writes the trimmed text back through the property, so the search box shows it and
            // Filter compares against it.
            if (this.SearctAccountName != null)
            {
                this.SearctAccountName = this.SearctAccountName.Trim();
            }
            // Filter is reattached before Refresh. Refresh itself sits outside the null check and
            // needs a view to exist, which the constructor and RefreshListView provide.
            if (DataView != null)
            {
                DataView.Filter = Filter;
            }

            this.DataView.Refresh();

        }

        /// <summary>
        /// 数据过滤器
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        private bool Filter(object o)
        {
            var item = o as AccountOverviewInfo;
            bool isPassFilter = false;
            // "全部账户" is the group option that RefreshListView puts first in AccoutSearchSource,
            // and choosing it removes the customer-service condition. For example, "全部账户" with
            // text "abc" keeps rows whose account or company name contains "abc", while group "X"
            // with empty text keeps rows whose BelongsCustomerServiceName equals "X".
            if (string.Equals(SearctAccountType, "全部账户"))
            {
                if (string.IsNullOrEmpty(SearctAccountName))
                {
                    isPassFilter = true;
                }
                else
                {
                    // string.Contains is ordinal and case-sensitive. A null account or company
                    // name counts as no match through ?? false.
                    isPassFilter = (item.AccountName?.Contains(SearctAccountName) ?? false) || (item.CompanyName?.Contains(SearctAccountName) ?? false);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(SearctAccountName))
                {
                    // When SearctAccountType is still null, execution reaches this branch, and
                    // only rows whose BelongsCustomerServiceName is also null pass.
                    isPassFilter = item.BelongsCustomerServiceName == SearctAccountType;
                }
                else
                {
                    // Both conditions must hold: the row's customer-service name equals the chosen
                    // group, and its account name or company name contains the text.
                    isPassFilter = item.BelongsCustomerServiceName == SearctAccountType && ((item.AccountName?.Contains(SearctAccountName) ?? false) || (item.CompanyName?.Contains(SearctAccountName) ?? false));
                }

            }

            return isPassFilter;
        }

        /// <summary>
        /// 账户选择变更
        /// </summary>
        /// <param name="selections"></param>
        private void AccountSelectionChange(object selections)
        {
            // Keeps the very reference passed by the view, not a copy, so the stored selection
            // changes with the view. The as cast leaves null for any parameter that is not an
            // IEnumerable<object>.
            var selectItems = selections as IEnumerable<object>;
            this.SelectedAccountItems = selectItems;
            // CanExecute for the copy command is true only when the stored selection has at least
            // one item, so it is re-queried on every selection change.
            this.CopyToExcelCmd.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// 刷新账户信息
        /// </summary>
        /// <param name="account">账户对象</param>
        /// /// <param name="deviceType">报告数据设备类型</param>
        /// <param name="reportStartDate">报告数据开始日期</param>
        ///  <param name="reportEndDate">报告数据结束日期</param>
        private async Task FreshAccount(AccountOverviewInfo account, int deviceType, DateTime reportStartDate, DateTime reportEndDate)
        {
            // Stays null unless this refresh itself covers exactly yesterday for all devices. A
            // null value triggers the separate yesterday query further down.
            decimal? yesterdayConsum = null;
            ResultData result;

            DateTime today = DateTime.Today;
            DateTime yesterday = today.AddDays(-1);
            AccountOverviewInfo accountInfo = account;
            //如果账户没有活跃则提示登录先
            if (!Global.ActiveUsers.ContainsKey(accountInfo.AccountId))
            {
                // The login modal is shown on the UI thread, because this method is called from
                // background tasks.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.Login, accountInfo.AccountId);
                });
            }
            //登录不成功不进行刷新
            if (!Global.ActiveUsers.ContainsKey(accountInfo.AccountId))
            {
                return;
            }
            // The updater fetches the account's general information online. Its User is the AdUser
            // that receives the report figures and is saved to the repository below.
            var updater = AccountInfoUpdater.Create();
            //刷新账户真实信息
            AdUser user = (await updater.GetAccountGeneralInfoFromOnline(Global.ActiveUsers[accountInfo.AccountId])).User;
            account.UpdateFromAdUser(user);
            var dianjingService = ServiceFactory.GetService<IDianjingService>();
            //获取账户消费数据
            result = await dianjingService.GetAccountConsum(Global.ActiveUsers[accountInfo.AccountId], reportStartDate, reportEndDate, false, deviceType) as ResultData;
            if (result != null && result.Errno == 0)
            {
                // The chained assignments write each value both to the list row and to the AdUser
                // that is persisted later, so the display and the store agree.
                accountInfo.ReportDevice = user.ViewConsumDeviceType = (ReportDeviceType)deviceType;
                // Start and end dates are formatted as yyyy/MM/dd and joined by a hyphen. Because
                // this string is non-empty, CopyToExcel then writes real report values instead of
                // "--".
                accountInfo.DatePeriod = user.LastViewConsumDatePeriod = $"{reportStartDate:yyyy/MM/dd}-{reportEndDate:yyyy/MM/dd}";
                // Only the first element of the result is read. If the data is not a sequence, or
                // its first element is not a dictionary, the metrics keep their previous values
                // even though ReportDevice and DatePeriod were already updated.
                if (result.Data is IEnumerable<object> resultItems && resultItems.FirstOrDefault() is IDictionary<string, object> accountConsumData)
                {
                    // A null value becomes 0. The indexer requires the "costs", "views", "clicks",
                    // "avg_cost" and "click_rate" keys to be present.
                    accountInfo.Costs = user.TotalCost = accountConsumData["costs"] == null ? 0 : Convert.ToDecimal(accountConsumData["costs"]);
                    accountInfo.Views = user.Views = accountConsumData["views"] == null ? 0 : Convert.ToInt64(accountConsumData["views"]);
                    accountInfo.Clicks = user.Clicks = accountConsumData["clicks"] == null ? 0 : Convert.ToInt64(accountConsumData["clicks"]);
                    accountInfo.CPC = user.CPC = accountConsumData["avg_cost"] == null ? 0 : Convert.ToDecimal(accountConsumData["avg_cost"]);
                    accountInfo.Ctr = user.Ctr = accountConsumData["click_rate"] == null ? 0 : Convert.ToDecimal(accountConsumData["click_rate"]);
                    //记录下昨天花费
                    if (reportStartDate == reportEndDate && reportStartDate == yesterday && deviceType == (int)ReportDeviceType.All)
                    {
                        yesterdayConsum = accountInfo.Costs;
                        user.YesterdayCost = yesterdayConsum.Value;
                    }
                }
            }
            else
            {
                throw new Exception($"更新账户消费数据失败:{(result.Errno != 0 ? result.GetErrorMsg() : string.Empty)}");
            }

            //如果存储昨天消费数据尚不存在，则获取昨天的花费
            if (!yesterdayConsum.HasValue)
            {
                // This second query is fixed to yesterday and all devices. A missing row or a null
                // "costs" value records 0.
                result = await ServiceFactory.GetService<IDianjingService>().GetAccountConsum(Global.ActiveUsers[accountInfo.AccountId], yesterday, yesterday, false, (int)ReportDeviceType.All) as ResultData;
                if (result == null || result.Errno != 0)
                {
                    throw new Exception($"更新账户消费数据失败:{(result.Errno != 0 ? result.GetErrorMsg() : string.Empty)}");
                }
                var resultItems = result.Data as IEnumerable<object>;
                var yesterdayConsumeData = resultItems?.FirstOrDefault() as IDictionary<string, object>;
                yesterdayConsum = yesterdayConsumeData != null && yesterdayConsumeData["costs"] != null ? Convert.ToDecimal(yesterdayConsumeData["costs"]) : 0;
                //存储昨天消费
                user.YesterdayCost = yesterdayConsum.Value;

            }
            //更新账户缓存
            Global.ActiveUsers[accountInfo.AccountId].YestodayConsume = Convert.ToDecimal(yesterdayConsum);
            // When the refreshed account is the current user, the same cost is mirrored there so
            // both cached objects agree.
            if (Global.CurrentUser != null && Global.CurrentUser.UserId == accountInfo.AccountId)
            {
                Global.CurrentUser.YestodayConsume = Global.ActiveUsers[accountInfo.AccountId].YestodayConsume;
            }
            //保存到数据库
            DBContext.GetRepository<IUserRepository>()
                .Update(user);


            //获取账户标签
            var accountTagsResult = await dianjingService.GetKeywordTagList(Global.ActiveUsers[accountInfo.AccountId]);
            if (accountTagsResult.Errno == 0)
            {
                DBContext.GetRepository<ITagRepository>(accountInfo.AccountId).BulkInsertOrUpdate(accountTagsResult.Data);
            }
            else
            {
                throw new Exception($"更新账户标签失败:{accountTagsResult.GetErrorMsg()}");
            }
            // Reached only when every step above succeeded, so the account-changed broadcast
            // follows a complete refresh.
            updater.UpdateCurrentUserAndBroadCastAccountInfoChangedEvent();
        }

        /// <summary>
        /// 页面加载
        /// </summary>
        private void OnLoad()
        {
            // Records a page view for the account tab through the event aggregator.
            eventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.AccountTab));
        }

        /// <summary>
        /// 批量刷新账户
        /// </summary>
        /// <param name="customName"></param>
        private void OnBatchRefresh(object customName)
        {
            // The page view is published before any check, so it is counted even when the user
            // cancels.
            eventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.AccountData));
            var strCustomName = customName as String;
            // customName is the customer-service group to refresh. The refresh proceeds only when
            // the name is non-empty and the group has at least one row.
            if (!string.IsNullOrEmpty(strCustomName) && AccountOverviewInfos?.Where(b => b.BelongsCustomerServiceName == strCustomName).Count() != 0)
            {
                if (DialogMessageBox.Show("刷新全部账户可能需要较长时间，是否确定刷新", "提示信息", MessageBoxButton.YesNo) != MessageBoxResult.OK)
                    return;
                // The query dialog supplies the device type and the date range. Any exit other
                // than Confirm aborts the refresh.
                var queryUserConsumOption = ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.QueryUserConsum) as QueryUserConsumViewModel;
                if (queryUserConsumOption.ExitMode != DialogExitMode.Confirm) return;
                // The refresh runs on a worker task. The handler given to ErrorHandle logs the
                // error, clears IsBusy and shows the inner exception's message on the dispatcher.
                Task.Factory.StartNew(() =>
                    {
                        AspectF.Define.ErrorHandle((error) =>
                        {
                            CommonHelper.Logger.LogException(error);
                            IsBusy = false;
                            if (error.InnerException != null)
                                Application.Current.Dispatcher.Invoke(() =>
                                 {
                                     DialogMessageBox.Show(error.InnerException.Message);
                                 });
                        }).Do(() =>
                        {
                            // This is a deferred query over the live collection. It is
                            // re-evaluated by each First, Count and foreach below.
                            var accounts = AccountOverviewInfos?.Where(b => b.BelongsCustomerServiceName == strCustomName);
                            //有账户未登录则先登录 ，要求全部账户登录
                            bool isActive = false;
                            // Login state is checked for the first account of the group. If it is
                            // not active, a login modal for that account is shown on the UI
                            // thread.
                            if (!Global.ActiveUsers.ContainsKey(accounts.First().AccountId))
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.Login, accounts.First().AccountId);
                                });
                                isActive = true;
                            }
                            //登录不成功不进行刷新
                            if (!Global.ActiveUsers.ContainsKey(accounts.First().AccountId))
                            {
                                return;
                            }
                            if (isActive)
                            {
                                // After a login prompt the query is rebuilt, so the loop sees the
                                // collection as it stands after login.
                                accounts = AccountOverviewInfos?.Where(b => b.BelongsCustomerServiceName == strCustomName);
                            }
                            BusyIndicateMsg = "正在更新账户信息...";
                            IsBusy = true;
                            if (accounts != null && accounts.Count() > 0)
                            {
                                int updateCount = 0;
                                foreach (var account in accounts)
                                {
                                    BusyIndicateMsg = $"正在更新账户{account.AccountName}";
                                    // Accounts are refreshed one at a time. Wait blocks this
                                    // worker until each finishes and rethrows a failure wrapped in
                                    // an AggregateException, which ends the loop for the remaining
                                    // accounts and reaches the error handler.
                                    FreshAccount(account, queryUserConsumOption.SelectReportDeviceType,
                                           queryUserConsumOption.ReportStartDate, queryUserConsumOption.ReportEndDate).Wait();
                                    // The increment happens before the division, so with 4
                                    // accounts the value is 0.25 after the first and 1.0 after the
                                    // last.
                                    IndicateProgressValue = (double)(++updateCount) / accounts.Count();
                                }
                            }
                            IsBusy = false;
                        });
                    });
            }
        }

        /// <summary>
        /// 取消常用账户
        /// </summary>
        private void CancelCommonUsedAccount()
        {
            IEnumerable<object> selectedAccounts = this.SelectedAccountItems;
            // The change is refused while any background upload or download worker is running.
            int workerCount = BackGroundWorkManager.Instance.GetBackGroundWorkerCount();
            if (workerCount > 0)
            {
                DialogMessageBox.Show("有账户正在上传或下载物料，请稍后操作");
            }
            else if (selectedAccounts == null || selectedAccounts.Count() == 0)
            {
                DialogMessageBox.Show("请选择要操作的账户");
            }
            else
            {
                var userRepository = DBContext.GetRepository<IUserRepository>();
                // Each selected row is changed in memory and in the repository. OperateTime is one
                // of the view's sort keys.
                foreach (var item in selectedAccounts)
                {
                    var account = item as AccountOverviewInfo;
                    account.IsFrequentlyUsed = false;
                    account.OperateTime = DateTime.Now;
                    userRepository.SetCommon(account.AccountId, false);
                }
                // The view is refreshed so that the new IsFrequentlyUsedDisplay and OperateTime
                // values re-sort the rows.
                dataView.Refresh();
                // The common users are re-read and broadcast, and the current user is replaced if
                // it is no longer a common user.
                OnCommonUsedUserChanged();
            }
        }
        /// <summary>
        /// 设置常用账户
        /// </summary>
        private void SetCommonUsedAccount()
        {
            IEnumerable<object> selectedAccounts = this.SelectedAccountItems;
            if (selectedAccounts == null || selectedAccounts.Count() == 0)
            {
                DialogMessageBox.Show("请选择要操作的账户");
            }
            else
            {
                var userRepository = DBContext.GetRepository<IUserRepository>();
                foreach (var item in selectedAccounts)
                {

                    var account = item as AccountOverviewInfo;
                    account.IsFrequentlyUsed = true;
                    account.OperateTime = DateTime.Now;
                    userRepository.SetCommon(account.AccountId, true);
                }
                // The refresh re-sorts the rows, which moves the newly marked ones up within their
                // group.
                dataView.Refresh();
                OnCommonUsedUserChanged();
                //如果没有当前账户同时有选中的账则设置第一个为当前账户
                if (Global.CurrentUser == null)
                {
                    var firstAccountInfo = selectedAccounts.First() as AccountOverviewInfo;
                    var firstAccount = userRepository.GetItemByKey(new AdUser
                    {
                        ID = firstAccountInfo.AccountId
                    });
                    var cuurentUser = new EvroVo.Domain.Models.Account();
                    cuurentUser.UpdateFromAdUser(firstAccount);
                    Global.CurrentUser = cuurentUser;
                }
            }
        }

        /// <summary>
        /// 常用账户修改后执行的逻辑
        /// </summary>
        private void OnCommonUsedUserChanged()
        {
            // Reads every user flagged IsCommon. The :C format specifier of Dapper.FastCrud turns
            // the property name into its mapped column name.
            var commonUsers = DBContext.GetRepository<IUserRepository>()
                  .FindItems(
                      statement => statement.Where($"{nameof(AdUser.IsCommon):C}=@IsCommon")
                   .WithParameters(new
                   {
                       IsCommon = true
                   }));
            // Subscribers receive the full list of common users after each change.
            eventAggregator.GetEvent<CommonUseUsersChangeEvent>().Publish(commonUsers);
            if (Global.CurrentUser != null)
            {
                // If the current user is no longer common, the first common user takes its place,
                // or null if none remain. For example, with common users A and B, unmarking the
                // current user C makes A current.
                if (commonUsers.Count(b => b.ID == Global.CurrentUser.UserId) == 0)
                {
                    if (commonUsers.Count() > 0)
                    {
                        var cuurentUser = new EvroVo.Domain.Models.Account();
                        cuurentUser.UpdateFromAdUser(commonUsers.First());
                        Global.CurrentUser = cuurentUser;
                    }
                    else
                        Global.CurrentUser = null;
                }
            }
        }

        /// <summary>
        /// 批量移除账户
        /// </summary>
        private void RemoveAccount()
        {
            // ToList takes a snapshot, so the background task works on a fixed list even though
            // the view's selection changes as rows are removed.
            List<object> selectedAccounts = this.SelectedAccountItems?.ToList();
            int workerCount = BackGroundWorkManager.Instance.GetBackGroundWorkerCount();
            if (workerCount > 0)
            {
                DialogMessageBox.Show("有账户正在上传或下载物料，请稍后操作");
            }
            else if (selectedAccounts == null || selectedAccounts.Count() == 0)
            {
                DialogMessageBox.Show("请选择要操作的账户");
            }
            else
            {
                // The user must confirm with the warning that all data of the account is cleared.
                if (selectedAccounts != null && selectedAccounts.Count() > 0
                    && DialogMessageBox.Show("删除账户会清除全部账户数据，是否继续操作？", "提示", MessageBoxButton.YesNo) != MessageBoxResult.OK)
                    return;
                Task.Run(() =>
                {
                    var returnValue = new List<AccountOverviewInfo>();
                    // IsBusy is set from inside the task. The continuation clears it in both of
                    // its branches.
                    BusyIndicateMsg = "正在删除账户信息...";
                    IsBusy = true;
                    // The user and report-tracking repositories come from one unit of work, and
                    // the single Commit after the loop applies their deletions together.
                    using (var unitWork = DBContext.CreateUnitOfWork(false))
                    {
                        using (var userRepository = unitWork.GetRepository<IUserRepository>())
                        using (var bookReportRepository = unitWork.GetRepository<IBookReportRepository>())
                        {
                            foreach (var selectedAccount in selectedAccounts)
                            {
                                var user = selectedAccount as AccountOverviewInfo;
                                //删除账户对应数据库
                                DBContext.DeleteUserMaterialDb(user.AccountId);
                                //从本账户中删除账户
                                userRepository.DeleteItemByKey(new AdUser
                                {
                                    ID = user.AccountId
                                });
                                //从报告追踪表中删除账户
                                bookReportRepository.BulkDelete(statement => statement.Where($"{nameof(BookReport.AdUserID):C}=@AccountId").WithParameters(user));
                                returnValue.Add(user);
                            }
                            unitWork.Commit();
                        }
                    }
                    // The deleted rows are handed to the continuation, which removes them from the
                    // list.
                    return returnValue;
                }).ContinueWith(t =>
                {

                    // The continuation runs on Global.UITaskScheduler, so it changes the bound
                    // collections there. On failure only the inner exception's message is shown,
                    // and the list is left as it was.
                    if (t.IsFaulted)
                    {
                        DialogMessageBox.Show(t.Exception.InnerException.Message);
                    }
                    else
                    {
                        var userList = t.Result;
                        foreach (var user in userList)
                        {
                            // Rows are removed by reference. The selection items come from the
                            // view over this same collection.
                            this.AccountOverviewInfos.Remove(user);

                        }
                        //账户改变包含常用账户修改
                        if (userList.Any(b => b.IsFrequentlyUsed))
                        {
                            this.OnCommonUsedUserChanged();
                        }
                        // Group names that no longer have any row are dropped from the search
                        // options, while "全部账户" is kept. For example, removing the last account of
                        // group "X" removes "X".
                        var currentBelongsCrmNames = AccountOverviewInfos.Select(b => b.BelongsCustomerServiceName).Where(b => !string.IsNullOrWhiteSpace(b)).Distinct();
                        var deleteBelongsCrmNames = AccoutSearchSource.Except(currentBelongsCrmNames).ToList();
                        deleteBelongsCrmNames.Remove("全部账户");
                        foreach (var name in deleteBelongsCrmNames)
                        {
                            AccoutSearchSource.Remove(name);
                        }
                        // A null group is reset to "全部账户". Its setter then clears the text and
                        // re-runs the search.
                        if (SearctAccountType == null)
                        {
                            SearctAccountType = "全部账户";
                        }
                    }
                    // Clears the busy state after both success and failure.
                    IsBusy = false;
                }, Global.UITaskScheduler);
            }
        }

        /// <summary>
        /// 全选账户
        /// </summary>
        /// <param name="isSelect"></param>
        private void SelectAll(object isSelect)
        {
            // The parameter must be a boxed bool, because the unboxing cast accepts nothing else.
            // The loop walks the collection rather than the view, so rows the filter hides are
            // checked or unchecked too.
            var yes = (bool)isSelect;
            if (this.AccountOverviewInfos != null)
            {
                foreach (var account in this.AccountOverviewInfos)
                {
                    account.IsChecked = yes;
                }
            }
        }

        /// <summary>
        /// 刷新列表
        /// </summary>
        private void RefreshListView()
        {
            // A new collection instance is created each time, and DataView is rebuilt from it
            // below.
            AccountOverviewInfos = new ObservableCollection<AccountOverviewInfo>();
            // Clear leaves the same instance, so bindings to AccoutSearchSource keep working.
            // "全部账户" is always the first option.
            AccoutSearchSource.Clear();
            AccoutSearchSource.Add("全部账户");

            // Rows are added newest LocalUpdateTime first, but the view's sort descriptions below
            // decide the displayed order.
            var dbRecords = DBContext.GetRepository<IUserRepository>().FindItems().OrderByDescending(b => b.LocalUpdateTime);
            // Distinct, non-blank CrmName values become the group options that follow "全部账户".
            var customServicesName = dbRecords.Select(b => b.CrmName).Where(b => !string.IsNullOrWhiteSpace(b)).Distinct();
            foreach (var item in dbRecords)
            {
                var accountOverviewInfo = new AccountOverviewInfo();
                accountOverviewInfo.UpdateFromAdUser(item);
                this.AccountOverviewInfos.Add(accountOverviewInfo);

            }
            AccoutSearchSource.AddRange(customServicesName);
            // The default view for the new collection is assigned through the DataView setter,
            // which attaches Filter.
            DataView = CollectionViewSource.GetDefaultView(AccountOverviewInfos);
            // The Count checks keep the grouping and sorting from being added twice on a view that
            // already has them.
            if (DataView.GroupDescriptions.Count == 0)
            {
                DataView.GroupDescriptions.Add(new PropertyGroupDescription("BelongsCustomerServiceName"));            
            }
            if (DataView.SortDescriptions.Count == 0)
            {
                // Rows are sorted by group name ascending, then by IsFrequentlyUsedDisplay
                // descending so frequently used accounts come first, then by most recent
                // OperateTime.
                SortDescription frequentlyUsedSD = new SortDescription("IsFrequentlyUsedDisplay", ListSortDirection.Descending);
                SortDescription timeSD = new SortDescription("OperateTime", ListSortDirection.Descending);
                DataView.SortDescriptions.Add(new SortDescription("BelongsCustomerServiceName", ListSortDirection.Ascending));
                DataView.SortDescriptions.Add(frequentlyUsedSD);
                DataView.SortDescriptions.Add(timeSD);
                
            }
            // The group is set only when none is chosen yet, so a reload keeps the user's current
            // group.
            if (string.IsNullOrEmpty(SearctAccountType))
            {
                SearctAccountType = "全部账户";
            }
        }
        /// <summary>
        /// 新增账户
        /// </summary>
        private void AddDianjingAccount()
        {
            // The login modal returns its view model, which carries the status, the account type
            // and the accounts the login produced.
            LoginViewModel loginVm = ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.Login) as LoginViewModel;
            if (loginVm.LoginResult.LoginStatus == LoginState.LoginSuccess)
            {
                // A Dianjing login whose name matches an existing row is rejected, so the same
                // account is not managed twice.
                if (loginVm.SelectedAccountType == AccountType.Dianjing && AccountOverviewInfos != null && AccountOverviewInfos.SingleOrDefault(b => b.AccountName == loginVm.UserName) != null)
                {
                    DialogMessageBox.Show($"账户{loginVm.UserName}已在本地客户端进行管理，不能重复添加。", "提示信息", MessageBoxButton.OK, 380);
                    return;
                }
                // A successful login without accounts ends here silently, and the list is not
                // reloaded.
                if (loginVm.LoginResult.Accounts == null || loginVm.LoginResult.Accounts.Count == 0)
                {
                    return;
                }
                // The bar's maximum is the number of accounts from the login, and each saved
                // account adds one.
                CommonProgressBar progressBar = new CommonProgressBar(loginVm.LoginResult.Accounts.Count, true, "正在获取账户信息...");

                progressBar.BeginProcess(() =>
                {

                    // This handler shows the inner exception's message and then rethrows, so the
                    // error leaves the progress delegate.
                    AspectF.Define.ErrorHandle((error) =>
                    {

                        if (error.InnerException != null)
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                DialogMessageBox.Show(error.InnerException.Message);
                            });
                        throw error;

                    }).Do(() =>
                    {
                        if (loginVm.LoginResult.Accounts.Count > 0)
                        {
                            // The region list is fetched with the first account. On success, all
                            // Area rows are deleted and re-inserted in one unit of work, so the
                            // Commit replaces them together.
                            var dianjingSrv = ServiceFactory.GetService<IDianjingService>();
                            //刷新区域
                            var result = dianjingSrv.GetRegionList(loginVm.LoginResult.Accounts.First())
                            .Result;
                            if (result != null && result.Errno == 0)
                            {
                                using (var unitOfWork = DBContext.CreateUnitOfWork(false))
                                {
                                    var areaRepository = unitOfWork.GetRepository<IAreaRepository>();
                                    areaRepository.BulkDelete();
                                    var areaList = result.Data as IEnumerable<object>;
                                    foreach (var area in areaList)
                                    {
                                        var areaDict = area as IDictionary<string, object>;
                                        areaRepository.Insert(new Area
                                        {
                                            AreaCode = Convert.ToInt32(areaDict["areacode"]),
                                            AreaName = Convert.ToString(areaDict["areaname"]),
                                            AreaLevel = Convert.ToInt32(areaDict["arealevel"]),
                                            ParentAreaCode = Convert.ToInt32(areaDict["parentareacode"])
                                        });
                                    }
                                    unitOfWork.Commit();
                                }
                            }
                        }
                        var usersRepository = DBContext.GetRepository<IUserRepository>();
                        var dianjingService = ServiceFactory.GetService<IDianjingService>();
                        foreach (var user in loginVm.LoginResult.Accounts)
                        {
                            // Global.ActiveUsers must hold an entry for each account the login
                            // returned, because the indexer requires the key. .Result blocks this
                            // delegate until the online fetch completes.
                            var updater = AccountInfoUpdater.Create().GetAccountGeneralInfoFromOnline(Global.ActiveUsers[user.UserId]).Result;

                            updater.User.CrmIDs = user.CRMID;
                            updater.User.LocalCreateTime = DateTime.Now;
                            updater.User.LocalUpdateTime = DateTime.Now;
                            updater.User.OptUserType = user.UserType;
                            // The CRM name is the login name for accounts of type CRM and empty
                            // otherwise, and the list groups rows by it.
                            updater.User.CrmName = (user.UserType == OptUserType.CRM || user.UserType == OptUserType.CRM) ? loginVm.UserName : string.Empty;
                            // The account is saved first and then broadcast, so listeners see
                            // stored data.
                            updater.SaveToDB()
                            .UpdateCurrentUserAndBroadCastAccountInfoChangedEvent();
                            var accountTagsResult = dianjingService.GetKeywordTagList(Global.ActiveUsers[user.UserId])
                                .Result;
                            if (accountTagsResult.Errno == 0)
                            {
                                DBContext.GetRepository<ITagRepository>(user.UserId).BulkInsertOrUpdate(accountTagsResult.Data);
                            }
                            else
                            {
                                // A tag failure throws and stops the loop. Accounts processed
                                // earlier stay saved.
                                throw new Exception($"更新账户标签失败:{accountTagsResult.GetErrorMsg()}");
                            }

                            progressBar.Value = progressBar.Value + 1;
                        }

                    });
                });
                // The list is rebuilt only after the progress dialog closes, so it includes every
                // account saved before any failure.
                progressBar.ShowDialog();
                this.RefreshListView();
                DataView.Refresh();
            }
        }
        #endregion

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="ea"></param>
        public AccountOverviewViewModel(IEventAggregator ea)
        {
            eventAggregator = ea;
            // Any publisher of AccountSourceChangedEvent triggers a full reload of the list and
            // the group options.
            eventAggregator.GetEvent<AccountSourceChangedEvent>()
                      .Subscribe(() => this.RefreshListView());

            // This must come before RefreshListView, which clears and adds to this collection.
            accoutSearchSource = new ObservableCollection<string>();

            // The first load happens before the commands exist, so the search that setting the
            // group would start is skipped.
            this.RefreshListView();

            AddAccountCmd = new DelegateCommand(AddDianjingAccount);
            SelectAllCmd = new DelegateCommand<object>((o) => { SelectAll(o); });
            RemoveAccountCmd = new DelegateCommand(RemoveAccount);
            SetCommonUsedAccountCmd = new DelegateCommand(SetCommonUsedAccount);
            CancelCommonUsedAccountCmd = new DelegateCommand(CancelCommonUsedAccount);
            // Refreshes one row: it records a page view, asks for the device type and date range,
            // and then runs FreshAccount on a worker task.
            FreshAccountCmd = new DelegateCommand<AccountOverviewInfo>((o) =>
            {
                //埋PV
                eventAggregator.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.AccountData));
                var queryUserConsumOption = ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.QueryUserConsum) as QueryUserConsumViewModel;
                if (queryUserConsumOption.ExitMode != DialogExitMode.Confirm) return;
                Task.Run(() =>
                    {
                        AspectF.Define.ErrorHandle((error) =>
                        {
                            CommonHelper.Logger.LogException(error);
                            IsBusy = false;
                            if (error.InnerException != null)
                                Application.Current.Dispatcher.Invoke(() =>
                                 {
                                     DialogMessageBox.Show(error.InnerException.Message);
                                 });
                        }).Do(() =>
                        {
                            // A null row returns silently, after the query dialog has already been
                            // answered.
                            if (o == null) return;
                            //如果账户没有活跃则提示登录先
                            if (!Global.ActiveUsers.ContainsKey(o.AccountId))
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.Login, o.AccountId);
                                });
                            }
                            //登录不成功不进行刷新
                            if (!Global.ActiveUsers.ContainsKey(o.AccountId))
                            {
                                return;
                            }
                            IsBusy = true;
                            BusyIndicateMsg = $"正在刷新账户{o.AccountName}";
                            // Wait blocks the worker until the refresh finishes. A failure skips
                            // the IsBusy reset below, and the error handler clears it instead.
                            FreshAccount(o, queryUserConsumOption.SelectReportDeviceType,
                                  queryUserConsumOption.ReportStartDate, queryUserConsumOption.ReportEndDate).Wait();
                            IsBusy = false;

                        });
                    });
            });
            SearchAccountCmd = new DelegateCommand(SearchAccount);
            SelectionChangeCmd = new DelegateCommand<object>(AccountSelectionChange);
            OnLoadCmd = new DelegateCommand(OnLoad);
            BatchRefreshCmd = new DelegateCommand<object>(OnBatchRefresh);
            // CanExecute requires a non-empty selection. AccountSelectionChange re-queries it on
            // each selection change.
            CopyToExcelCmd = new DelegateCommand(CopyToExcel, () => { return SelectedAccountItems != null && SelectedAccountItems.Count() > 0; });
            // The default view of the same collection is assigned again, which reattaches Filter
            // and raises DataView now that SearchAccountCmd exists.
            DataView = CollectionViewSource.GetDefaultView(AccountOverviewInfos);
            // Each ColumnDisplayTitle must match a title tested in CopyToExcel, and each
            // ColumnMemberPath names an AccountOverviewInfo property. Customer-service name and
            // company name start unchecked, and all other columns start checked.
            ColumnSelectSource = new List<ColumnSelectModel>
            {
                new ColumnSelectModel() {
                    IsChecked=true,
                    ColumnDisplayTitle ="账户余额",
                    ColumnMemberPath = "RemainingBalance"
                },
                new ColumnSelectModel() {
                    IsChecked=true,
                    ColumnDisplayTitle ="搜索预算",
                    ColumnMemberPath = "QuotaDisplay"
                },
                new ColumnSelectModel() {
                    IsChecked=false,
                    ColumnDisplayTitle ="所属客服",
                    ColumnMemberPath = "DisplayBelongsCustomerServiceName"
                },
                new ColumnSelectModel() {
                    IsChecked=false,
                    ColumnDisplayTitle ="公司名称",
                    ColumnMemberPath = "CompanyName"
                },
                new ColumnSelectModel() {
                    IsChecked=true,
                    ColumnDisplayTitle = "日期",
                    ColumnMemberPath = "DatePeriod"
                },
                new ColumnSelectModel() {
                    IsChecked=true,
                    ColumnDisplayTitle ="设备类型",
                    ColumnMemberPath = "ReportDevice"
                },
                new ColumnSelectModel() {
                    IsChecked=true,
                    ColumnDisplayTitle ="展现次数",
                    ColumnMemberPath = "Views"
                },
                new ColumnSelectModel() {
                    IsChecked=true,
                    ColumnDisplayTitle ="点击次数",
                    ColumnMemberPath = "Clicks"
                },
                new ColumnSelectModel() {
                    IsChecked=true,
                    ColumnDisplayTitle ="点击率",
                    ColumnMemberPath = "Ctr"
                },
                new ColumnSelectModel() {
                    IsChecked=true,
                    ColumnDisplayTitle ="总费用",
                    ColumnMemberPath = "Costs"
                },
                new ColumnSelectModel() {
                    IsChecked=true,
                    ColumnDisplayTitle ="平均点击费用",
                    ColumnMemberPath = "CPC"
                }                
            };
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using AutoMapper;
using EvroVo.Common.Constants;
using EvroVo.Common.Helpers;
using EvroVo.Common.Interfaces;
using EvroVo.Common.Utils;
using EvroVo.Controls;
using EvroVo.Controls.Filters;
using EvroVo.Controls.Presentation;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Services;
using EvroVo.Module.Material.FastFilters;
using EvroVo.Module.Material.Helpers;
using NewLife;
using Prism.Commands;
using Prism.Events;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// 关键词管理视图模型: the keywords of the plan or group chosen in the delivery tree, paged from
    /// the local database, with their batch edits and report columns.
    /// </summary>
    public partial class KeywordsManageViewModel : BaseViewModel, INevigate, IExport
    {
        /// <summary>
        /// When the report figures of the keywords last loaded in full.
        /// </summary>
        private class ReportSetting
        {
            public DateTime ReportLastSuccessTime { get; set; }
        }

        private static readonly ReportSetting dianjingSetting = new ReportSetting();
        /// <summary>
        /// Told how many keywords the report load has asked for so far.
        /// </summary>
        private static Action<long> reportLoadStepCallBack;

        private readonly IEventAggregator _ea;
        private IList<int> selectedIndexs = new List<int>();
        private ProgressBarState progressBar;
        private KeywordsTagEditViewModel vm;
        private KeywordsBatchPriceEditViewModel viewModel;
        private MaterialReportChangeModel materialReportSelectModel;
        private bool materialReportSelected;
        private bool isActive;
        private bool isNeedReload = true;
        private AdModel scope = new AdModel();
        private IEnumerable<string> sqlFilters;
        private System.Windows.Input.ICommand clearFiltersCmd;
        private bool isBusy;
        private string busyIndicateMsg;

        public KeywordsManageViewModel(IEventAggregator ea)
        {
            _ea = ea;
            _ea.GetEvent<MaterialReportShowEvent>().Subscribe(OnMaterialReportShowChange);
            // Changes other views make reload the list; the view that made a change and says so
            // (SkipBySource) has already updated it.
            _ea.GetEvent<MaterialItemsSourceChangedEvent>().Subscribe(p => MarkNeedReloadData(), ThreadOption.PublisherThread, true, filter =>
            {
                return filter != null && filter.MaterialType.Has(MaterialNotifyType.Keyword) && !filter.SkipBySource;
            });
            ColumnSelectSource = new List<ColumnSelectModel>
            {
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="推广计划",ColumnMemberPath="AdPlanTitle" },
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="推广组",ColumnMemberPath="AdGroupTitle" },
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="出价",ColumnMemberPath="SortPrice" },
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="匹配方式",ColumnMemberPath="MatchType" },
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="访问网址",ColumnMemberPath="Url" },
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="移动访问网址",ColumnMemberPath="MUrl" },
                new ColumnSelectModel() {IsChecked=IsDeepLink,ColumnDisplayTitle="应用调起网址",ColumnMemberPath="DeepLinkUrl",IsShow=IsDeepLink },
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="启用/暂停",ColumnMemberPath="Status" },
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="状态",ColumnMemberPath="DisplayStatus" },
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="移动状态",ColumnMemberPath="MDisplayStatus" },
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="标签",ColumnMemberPath="Tag" },
                new ColumnSelectModel() {IsChecked=true,ColumnDisplayTitle="质量度",ColumnMemberPath="Score" },
                new ColumnSelectModel() {IsChecked=false,ColumnDisplayTitle="首页价格",ColumnMemberPath="LeftPrice" },
                new ColumnSelectModel() {IsChecked=false,ColumnDisplayTitle="页首前三价格",ColumnMemberPath="Left3Price" },
                new ColumnSelectModel() {IsChecked=false,ColumnDisplayTitle="保底价格",ColumnMemberPath="MinPrice" },
                new ColumnSelectModel() {IsChecked=false,ColumnDisplayTitle="修改时间",ColumnMemberPath="LocalUpdateTime" },
                new ColumnSelectModel() {IsChecked=false,ColumnDisplayTitle="展示次数",ColumnMemberPath="Views" ,IsShow=false},
                new ColumnSelectModel() {IsChecked=false,ColumnDisplayTitle="点击次数",ColumnMemberPath="Clicks" ,IsShow=false},
                new ColumnSelectModel() {IsChecked=false,ColumnDisplayTitle="点击率",ColumnMemberPath="Ctr",IsShow=false },
                new ColumnSelectModel() {IsChecked=false,ColumnDisplayTitle="平均点击费用",ColumnMemberPath="CPC",IsShow =false},
                new ColumnSelectModel() {IsChecked=false,ColumnDisplayTitle="总费用",ColumnMemberPath="TotalCost",IsShow=false},
            };
            reportLoadStepCallBack = c => BusyIndicateMsg = $"正在加载数据报告（已请求{c}个关键词）...";

            RestoreCmd = new DelegateCommand(() => OnSelected(SaveItems));
            DeleteReCreateCmd = new DelegateCommand(() => OnSelected(AddItems));
            BatchTextEditCmd = new DelegateCommand(() => OnSelected(BatchEditKeywords));
            BatchPriceEditCmd = new DelegateCommand(() => OnSelected(BatchPriceEdit));
            TagEditCmd = new DelegateCommand(() => OnSelected(EditTags));
            FilterNotifyCmd = new DelegateCommand<object>(FilterNotify);

            DataProvider.FetchingData += (s, e) =>
            {
                BusyIndicateMsg = "正在加载数据...";
                IsBusy = true;
            };
            DataProvider.FetchDataComplete += (s, e) =>
            {
                IsBusy = false;
            };
        }

        #region Properties

        public KeywordDataSourceProvider DataProvider { get; set; } = new KeywordDataSourceProvider();

        public List<ColumnSelectModel> ColumnSelectSource { get; }

        /// <summary>
        /// Positions of the selected rows in DataProvider.IDs, as the grid reports them.
        /// </summary>
        public IEnumerable<int> SelectedIndexs
        {
            get { return selectedIndexs; }
            set
            {
                selectedIndexs = value?.ToList() ?? new List<int>();
                RaisePropertyChanged(nameof(SelectedIndexs));
                RaisePropertyChanged(nameof(SelectItemsCount));
            }
        }

        public int SelectItemsCount => selectedIndexs.Count;

        public bool IsDeepLink => Global.CurrentUser != null && Global.CurrentUser.IsDeepLink;

        public bool IsBusy { get { return isBusy; } set { SetProperty(ref isBusy, value); } }

        public string BusyIndicateMsg { get { return busyIndicateMsg; } set { SetProperty(ref busyIndicateMsg, value); } }

        /// <summary>
        /// The window the keyword dialogs are shown over.
        /// </summary>
        private Window ParentWindow => Application.Current.MainWindow;

        /// <summary>
        /// 还原: selected keywords back to their values at the last download or upload.
        /// </summary>
        public DelegateCommand RestoreCmd { get; }

        /// <summary>
        /// 删除并重建: each selected keyword marked deleted and added anew as a copy.
        /// </summary>
        public DelegateCommand DeleteReCreateCmd { get; }

        public DelegateCommand BatchTextEditCmd { get; }

        public DelegateCommand BatchPriceEditCmd { get; }

        public DelegateCommand TagEditCmd { get; }

        /// <summary>
        /// Given the grid's filter indicator once it loads.
        /// </summary>
        public DelegateCommand<object> FilterNotifyCmd { get; }

        #endregion

        #region Delivery tree and tabs

        /// <summary>
        /// The tree chose an account (no plan), a plan or a group: its keywords are listed.
        /// </summary>
        public void NotifyCurrentUserChanged(AdModel adModel)
        {
            scope = adModel ?? new AdModel();
            MarkNeedReloadData();
        }

        /// <summary>
        /// The list loads again when it is next shown, or now when it is shown.
        /// </summary>
        public void MarkNeedReloadData()
        {
            isNeedReload = true;
            if (isActive)
            {
                ReloadData();
            }
        }

        public void ClearAllFilters()
        {
            sqlFilters = null;
            clearFiltersCmd?.Execute(null);
        }

        public void OnNevigateFrom()
        {
            isActive = false;
        }

        public void OnNevigateTo()
        {
            isActive = true;
            if (isNeedReload)
            {
                ReloadData();
            }
        }

        private void ReloadData()
        {
            isNeedReload = false;
            if (Global.CurrentUser == null)
            {
                return;
            }
            var userId = Global.CurrentUser.UserId;
            long? planId = scope.AdPlanLocalID == 0 ? (long?)null : scope.AdPlanLocalID;
            long? groupId = scope.AdGroupLocalID == 0 ? (long?)null : scope.AdGroupLocalID;
            Task.Run(() =>
            {
                // Tag IDs are shown as their titles, so the map is read before the rows.
                using (var tagRepository = DBContext.GetRepository<ITagRepository>(userId))
                {
                    DataProvider.UpdateTagMap(tagRepository.FindItems(null));
                }
                // The plan and group are joined, as p and g, for the filters on their columns.
                DataProvider.QueryMaterialIds(userId, planId, groupId, new[] { "P", "G" }, null, sqlFilters);
                RaisePropertyChanged(nameof(SelectItemsCount));
            }).ContinueWith(t => CommonHelper.Logger.LogException(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        private void FilterNotify(object filterIndicator)
        {
            var indicator = filterIndicator as FilterIndicator;
            // The view gives its indicator each time it loads; it is joined once.
            if (indicator == null || indicator.ClearFilterCmd == clearFiltersCmd)
            {
                return;
            }
            clearFiltersCmd = indicator.ClearFilterCmd;
            FastFilterManager.Config((int)MaterialType.Keyword, DataProvider, indicator.OnFilterCmd);
            MaterialDataGridPVHelper.Instance.RegistColumnFilterPVCount(indicator);
            indicator.FilterStateChangedHandler += (s, e) =>
            {
                sqlFilters = indicator.Filters.OfType<ISqlFilter>().Select(f => f.SqlFilter).Where(f => !string.IsNullOrEmpty(f)).ToList();
                Task.Run(() => DataProvider.Filter(sqlFilters));
            };
        }

        #endregion

        #region Batch edits

        /// <summary>
        /// Runs a batch edit on the selected keywords, or tells the user to select some.
        /// </summary>
        private void OnSelected(Action edit)
        {
            if (selectedIndexs.Count == 0)
            {
                ShowNoneSelectedTip();
                return;
            }
            edit();
        }

        private static void ShowNoneSelectedTip()
        {
            DialogMessageBox.Show("请勾选需要操作的关键词", "提示信息");
        }

        /// <summary>
        /// Appends, replaces or removes the tags of the selected keywords.
        /// </summary>
        private void EditTags()
        {
            string tag = null;
            if (selectedIndexs.Count == 1)
            {
                tag = DBContext.GetRepository<IAdSearchKeywordsRepository>().FindItemsByIds(new[] { DataProvider.IDs.ElementAt(selectedIndexs[0]) }).FirstOrDefault()?.Tag;
            }
            vm = new KeywordsTagEditViewModel(selectedIndexs.Count > 1, tag);
            if (!DialogHost.Share.ShowWindow(vm))
            {
                return;
            }
            progressBar = UIHelper.ShowProgress();
            progressBar.ImageSource = ImageConstants.ConfirmImageSource;
            ThreadPoolUtil.Share.QueueUserWorkItem(o =>
            {
                try
                {
                    UpdateTagBatch();
                }
                catch (Exception ex)
                {
                    CommonHelper.Logger.LogException(ex);
                }
                progressBar.Close();
            });
        }

        /// <summary>
        /// Called with the keyword before its text changes or it stops being live (isAddError
        /// false), or when it is live again (true): the one other keyword of its group with the
        /// same text gets or loses its duplicate error.
        /// </summary>
        private void ProcessExists(AdSearchKeywordsModel model, bool isAddError = false)
        {
            var entity = new AdSearchKeywords { ID = model.ID, AdGroupLocalID = model.AdGroupLocalID, Keyword = model.Keyword };
            var changed = DBContext.GetRepository<IAdSearchKeywordsRepository>(model.AdUserID == 0 ? (long?)null : model.AdUserID).UpdateExist(entity, isAddError);
            if (changed != null)
            {
                _ea.GetEvent<MaterialItemsSourceChangedEvent>().Publish(new MaterialItemsSourceChangedParameter(MaterialNotifyType.Keyword,
                    new[] { new MaterialUpdateModel(MaterialNotifyType.Keyword, MaterialOperateType.Modify, changed.ID, true, changed.AdGroupLocalID, changed.AdPlanLocalID) }, true));
            }
        }

        /// <summary>
        /// The text after the batch text edit, as the other batch text edits make it: the target
        /// replaced (in the whole field or anywhere, with or without case), the modification added
        /// before or after, or the whole text replaced.
        /// </summary>
        private string GetEditText(string origin, KeywordBatchTextEditViewModel editViewModel)
        {
            origin = origin ?? string.Empty;
            var target = editViewModel.TargetContent ?? string.Empty;
            var modify = editViewModel.ModifyContent ?? string.Empty;
            switch (editViewModel.SelectEditType)
            {
                case KeywordEditType.Replace:
                    if (editViewModel.IsFullFieldMatch)
                    {
                        var isMatch = editViewModel.IsCaseSensitive ? origin == target : origin.ToLower() == target.ToLower();
                        return isMatch ? modify : origin;
                    }
                    return editViewModel.IsCaseSensitive ? origin.Replace(target, modify)
                        : Regex.Replace(origin, Regex.Escape(target), modify.Replace("$", "$$"), RegexOptions.IgnoreCase);
                case KeywordEditType.Append:
                    return editViewModel.AppendType == BatchEditAppendType.Start ? origin.Insert(0, modify) : origin.Insert(origin.Length, modify);
                case KeywordEditType.AllReplace:
                    return modify;
            }
            return origin;
        }

        /// <summary>
        /// Asked before the selected keywords are deleted and added anew: the copies are new
        /// keywords to upload, the originals are deleted online on upload.
        /// </summary>
        private bool BusinessCheck()
        {
            return DialogMessageBox.Show("所选关键词将被标记删除，并以相同内容新建，确认继续吗？", "提示信息", MessageBoxButton.YesNo) == MessageBoxResult.OK;
        }

        #endregion

        #region Report columns

        /// <summary>
        /// The report span or device changed: the report columns hide, or show the keywords'
        /// figures for the span, loaded in the background into the keyword report table.
        /// </summary>
        private void OnMaterialReportShowChange(MaterialReportChangeModel reportChange)
        {
            materialReportSelectModel = reportChange;
            materialReportSelected = reportChange != null && reportChange.ReportSpanSelect != DataReportSpanSelect.NotDisplayed;
            foreach (var column in ColumnSelectSource.Where(c => ReportColumns.Contains(c.ColumnMemberPath)))
            {
                column.IsShow = column.IsChecked = materialReportSelected;
            }
            if (!materialReportSelected || Global.CurrentUser == null)
            {
                return;
            }
            var userId = Global.CurrentUser.UserId;
            Task.Run(() =>
            {
                IsBusy = true;
                try
                {
                    using (var rptRepository = DBContext.GetRepository<IAdSearchKeywordsRptRepository>(userId))
                    {
                        rptRepository.Clear();
                    }
                    LoadDataReport();
                }
                catch (Exception ex)
                {
                    CommonHelper.Logger.LogException(ex);
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        private static readonly string[] ReportColumns = { "Views", "Clicks", "Ctr", "CPC", "TotalCost" };

        /// <summary>
        /// Every keyword of the current account by local ID, given in slices the report SQL can list.
        /// </summary>
        private static void ForeachIds(Action<IEnumerable<long>> action)
        {
            var ids = DBContext.GetRepository<IAdSearchKeywordsRepository>().FindAllID(Global.CurrentUser.UserId).ToList();
            for (var i = 0; i < ids.Count; i += 500)
            {
                action(ids.Skip(i).Take(500));
            }
        }

        /// <summary>
        /// Writes the report of the listed keywords to a CSV file the user picks: one row per
        /// keyword for the span, or one per keyword and day.
        /// </summary>
        public void DataExport(bool isBySummary)
        {
            if (materialReportSelectModel == null || !materialReportSelected || DataProvider.Count == 0)
            {
                DialogMessageBox.Show("没有可导出的关键词数据报告", "提示信息");
                return;
            }
            var reportSelect = materialReportSelectModel;
            var saveFile = new System.Windows.Forms.SaveFileDialog
            {
                Filter = "CSV file|*.csv",
                Title = "导出数据报告",
                FileName = $"{reportSelect.StartDate:yyyy-MM-dd}至{reportSelect.EndDate:yyyy-MM-dd}关键词数据报告"
            };
            if (saveFile.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            var ids = DataProvider.IDs.ToList();
            var userId = Global.CurrentUser.UserId;
            IsBusy = true;
            BusyIndicateMsg = "正在导出数据报告...";
            Task.Run(() =>
            {
                var keywords = DBContext.GetRepository<IAdSearchKeywordsRepository>(userId).FindItemsByIds(ids, true, true).ToList();
                using (var sw = new StreamWriter(saveFile.FileName, false, Encoding.UTF8))
                {
                    sw.WriteLine(isBySummary ? "推广计划,推广组,关键词,展示次数,点击次数,点击率,总费用,平均点击费用"
                        : "推广计划,推广组,关键词,日期,展示次数,点击次数,点击率,总费用,平均点击费用");
                    if (isBySummary)
                    {
                        foreach (var k in keywords)
                        {
                            WriteReportRow(sw, k, null, k.Views, k.Clicks, k.TotalCost);
                        }
                        return;
                    }
                    var byOnlineId = keywords.Where(k => k.AdSearchKeywordsID != 0).ToDictionary(k => k.AdSearchKeywordsID);
                    var service = ServiceFactory.GetService<IDianjingService>();
                    foreach (var slice in byOnlineId.Keys.Select((id, i) => new { id, i }).GroupBy(b => b.i / 1000, b => b.id))
                    {
                        var rs = service.GetKeyWordsConsumeReport(userId, reportSelect.StartDate, reportSelect.EndDate, slice, reportSelect.DeviceType, true).Result as ResultData;
                        if (rs == null || rs.Errno != 0)
                        {
                            throw new Exception(rs?.GetErrorMsg() ?? "数据报告获取失败");
                        }
                        foreach (var row in (rs.Data as IEnumerable ?? new object[0]).OfType<IDictionary<string, object>>())
                        {
                            var k = byOnlineId[Utility.ToLong(row["ad_keyword_id"])];
                            WriteReportRow(sw, k, Convert.ToString(row["create_date"]), Utility.ToInt(row["views"]), Utility.ToInt(row["clicks"]), row["costs"].ToDecimal());
                        }
                    }
                }
            }).ContinueWith(t =>
            {
                IsBusy = false;
                if (t.Exception != null)
                {
                    CommonHelper.Logger.LogException(t.Exception);
                    Application.Current.Dispatcher.Invoke(() => DialogMessageBox.Show("导出失败：" + t.Exception.InnerException.Message, "提示信息"));
                }
            });
        }

        private static void WriteReportRow(StreamWriter sw, AdSearchKeywordsModel k, string date, long views, long clicks, decimal cost)
        {
            sw.Write(CommonHelper.FormatCsvValue(k.AdPlanTitle));
            sw.Write(",");
            sw.Write(CommonHelper.FormatCsvValue(k.AdGroupTitle));
            sw.Write(",");
            sw.Write(CommonHelper.FormatCsvValue(k.Keyword));
            sw.Write(",");
            if (date != null)
            {
                sw.Write(date);
                sw.Write(",");
            }
            sw.Write(views);
            sw.Write(",");
            sw.Write(clicks);
            sw.Write(",");
            sw.Write($"{(views == 0 ? 0 : (decimal)clicks / views):P2}");
            sw.Write(",");
            sw.Write($"{cost:f}");
            sw.Write(",");
            sw.Write($"{(clicks == 0 ? 0 : cost / clicks):f}");
            sw.WriteLine();
        }

        #endregion
    }
}

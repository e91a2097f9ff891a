/*
 * Drives the search-promotion overview screen: it shows the current account's daily budget,
 * balance, IP exclusion state and star level, and plots daily consumption over a chosen date range
 * with OxyPlot. Picking a report span sets MinDateTime and MaxDateTime, whose setters also move
 * the bottom date axis; RefreshConsum then fetches per-day figures into consumeSource and
 * ShowConsumDataLine rebuilds the series from that dictionary. The metric selection command keeps
 * one or two metrics checked: the first plots on the left axis and the second on a right axis
 * added on demand. Other commands edit the budget and IP exclusions in the local user repository,
 * restore local materials to their backup state, export the loaded days as CSV and pull account
 * data from the online service. Event aggregator subscriptions reload the account fields whenever
 * the current user or its account info changes.
 */
#region

using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Prism.Commands;
using EvroVo.Common.Commands;
using EvroVo.Common.Interfaces;
using EvroVo.Common.Utils;
using EvroVo.Controls;
using EvroVo.Domain;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Models.Dto.Advert;
using EvroVo.Domain.Services;
using NewLife;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using IEventAggregator = Prism.Events.IEventAggregator;
using PVType = EvroVo.Domain.Models.PVType;
#endregion

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    ///     搜索推广综合界面视图模型
    /// </summary>
    public class SearchOverviewViewModel : Prism.Mvvm.BindableBase, INevigate
    {
        /// <summary>
        ///     所有可选择的账户消费数据展示类型
        /// </summary>
        public ObservableCollection<ShowAccountConsumeType> ShowAccountConsumeTypes
        {
            get => showAccountConsumeTypes;

            set => SetProperty(ref showAccountConsumeTypes, value);
        }

        /// <summary>
        ///     可选择的数据汇总时间范围
        /// </summary>
        public ObservableCollection<CommonItem> ReportSpanType
        {
            get => reportSpanType;

            set => SetProperty(ref reportSpanType, value);
        }

        /// <summary>
        ///     当前选择账户数据统计的账户用户名
        /// </summary>
        public string AccountUserName
        {
            get => accountUserName;

            set => SetProperty(ref accountUserName, value);
        }

        /// <summary>
        ///     数据展示的统计图
        /// </summary>
        public PlotModel PlotModel
        {
            get => plotModel;

            set => SetProperty(ref plotModel, value);
        }

        /// <summary>
        ///     统计范围的最小日期(采用DateTimeAxis.ToDouble转换)
        /// </summary>
        public double MinDateTime
        {
            get => minDateTime;

            set
            {
                // Stores the day-based value first, then mirrors it onto the bottom axis; Single
                // throws unless exactly one bottom axis exists, so the constructor builds the axes
                // before the first assignment.
                SetProperty(ref minDateTime, value);
                PlotModel.Axes.Single(b => b.Position == AxisPosition.Bottom).Minimum = value;
            }
        }

        /// <summary>
        ///     统计范围的最大日期(采用DataTimeAxis.ToDouble转换，该时间必须小于今天)
        /// </summary>
        public double MaxDateTime
        {
            get => maxDateTime;

            set
            {
                SetProperty(ref maxDateTime, value);
                // Also the inclusive last day that ShowConsumDataLine steps up to and that
                // RefreshConsum truncates to a date before querying.
                PlotModel.Axes.Single(b => b.Position == AxisPosition.Bottom).Maximum = value;
            }
        }

        /// <summary>
        ///     X轴上的时间主间隔(单位天)
        /// </summary>
        public int MajorStep
        {
            get => majorStep;

            set
            {
                SetProperty(ref majorStep, value);
                // The axis unit is days because DateTimeAxis values are day counts, so a step of 3
                // puts a major gridline every third day.
                PlotModel.Axes.Single(b => b.Position == AxisPosition.Bottom).MajorStep = value;
            }
        }

        /// <summary>
        ///     当前选择的数据统计范围
        /// </summary>
        public int SelectedReportSpan
        {
            get => selectedReportSpan;

            set
            {
                // The old value is captured before every assignment, so
                // OnCustomDateSpanSelectClose can put the previous span back when the custom panel
                // closes without a date choice.
                previousSelectedReportSpan = selectedReportSpan;
                SetProperty(ref selectedReportSpan, value);
                // needUpdatePlot is false only while OnCustomDateSpanSelectClose reverts the
                // selection, so that revert reloads nothing; the int must be one of the
                // DataReportSpanSelect IDs carried by ReportSpanType.
                if (needUpdatePlot) OnSelectedReportSpanTypeChanged((DataReportSpanSelect)value);
            }
        }

        /// <summary>
        ///     是否显示自定义日期面板
        /// </summary>
        public bool IsShowCustomDatePanel
        {
            get => isShowCustomDatePanel;

            set
            {
                SetProperty(ref isShowCustomDatePanel, value);
                // Opening the panel clears isSelectedDate so a close without a pick can be
                // detected; closing always runs the revert check.
                if (value)
                    isSelectedDate = false;
                else OnCustomDateSpanSelectClose();
            }
        }

        /// <summary>
        ///     选择的自定义日期范围
        /// </summary>
        public Tuple<DateTime, DateTime> SelectedCustomDateSpan
        {
            get => selectedCustomDateSpan;

            set
            {
                SetProperty(ref selectedCustomDateSpan, value);
                // Runs on every assignment; OnSelectCustomDateSpan ignores null, so clearing the
                // span changes nothing else.
                OnSelectCustomDateSpan();
            }
        }

        /// <summary>
        ///     当前账户余额
        /// </summary>
        public decimal Balance
        {
            get => balance;

            set => SetProperty(ref balance, value);
        }

        /// <summary>
        ///     日限额的显示内容
        /// </summary>
        public string DayQuotaDisplay => DayQuota == decimal.Zero ? "不限定" : DayQuota.ToString();

        /// <summary>
        ///     当前账户的每日限额
        /// </summary>
        public decimal DayQuota
        {
            get => dayQuota;

            set
            {
                SetProperty(ref dayQuota, value);
                // DayQuotaDisplay is computed from DayQuota, so its change is raised here; a quota
                // of zero shows the fixed no-limit text instead of a number.
                RaisePropertyChanged(nameof(DayQuotaDisplay));
            }
        }

        /// <summary>
        ///     日限额是否变更
        /// </summary>
        public bool IsDayQuotaChanged
        {
            get => isDayQuotaChanged;

            set => SetProperty(ref isDayQuotaChanged, value);
        }

        /// <summary>
        ///     IP排除是否变更
        /// </summary>
        public bool IsIpExcludeChanged
        {
            get => isIpExcludeChanged;

            set => SetProperty(ref isIpExcludeChanged, value);
        }

        /// <summary>
        ///     IP排除的显示状态(set表示排除的JSONString)
        /// </summary>
        public string IpExcludeStateDisplay
        {
            get => ipExcludeStateDisplay;

            set
            {
                // The setter takes the raw JSON array of excluded IPs but stores only a summary,
                // and the getter returns that summary, not the JSON.
                var retValue = "未设置";
                // Null, empty or whitespace input keeps the unset text; a value such as ["a","b"]
                // parses to an array of two and displays the count 2.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // JArray.Parse throws when the text is not a JSON array, so callers must pass
                    // either blank text or an array.
                    var jArray = (Newtonsoft.Json.Linq.JArray) Newtonsoft.Json.Linq.JArray.Parse(value);
                    if (jArray != null) retValue = $"已设置({jArray.Count})";
                }

                SetProperty(ref ipExcludeStateDisplay, retValue);
            }
        }

        /// <summary>
        ///     展示次数类型账户消费数据曲线是否选中
        /// </summary>
        public bool ShowViews
        {
            get => showViews;

            set => SetProperty(ref showViews, value);
        }

        /// <summary>
        ///     点击次数类型账户消费数据曲线是否选中
        /// </summary>
        public bool ShowClicks
        {
            get => showClicks;

            set => SetProperty(ref showClicks, value);
        }

        /// <summary>
        ///     点击率类型账户消费数据曲线是否选中
        /// </summary>
        public bool ShowClickRate
        {
            get => showClickRate;

            set => SetProperty(ref showClickRate, value);
        }

        /// <summary>
        ///     总费用类型账户消费数据曲线是否选中
        /// </summary>
        public bool ShowIsShowCost
        {
            get => showIsShowCost;

            set => SetProperty(ref showIsShowCost, value);
        }

        /// <summary>
        ///     平均点击费用类型账户消费数据曲线是否选中
        /// </summary>
        public bool ShowPricePerClick
        {
            get => showPricePerClick;

            set => SetProperty(ref showPricePerClick, value);
        }

        /// <summary>
        ///     账户星级描述,为-1时显示暂无星级
        /// </summary>
        public int StarLevel
        {
            get => starLevel;

            set => SetProperty(ref starLevel, value);
        }

        /// <summary>
        ///     账户正在联网刷新
        /// </summary>
        public bool IsFreshingAccount
        {
            get => isFreshingAccount;

            set => SetProperty(ref isFreshingAccount, value);
        }

        /// <summary>
        ///     刷新账户消费数据命令
        /// </summary>
        public IAsyncCommand RefreshCmd
        {
            get => refreshCmd;

            set => SetProperty(ref refreshCmd, value);
        }

        /// <summary>
        ///     刷新账户命令
        /// </summary>
        public IAsyncCommand RefreshAccountCmd
        {
            get => refreshAccountCmd;

            set => SetProperty(ref refreshAccountCmd, value);
        }

        /// <summary>
        ///     选择从下拉列表中改变数据报告时间范围命令
        /// </summary>
        public DelegateCommand<object> OnReportSpanSelectionChangeCmd { get; set; }

        /// <summary>
        ///     重选数据显示类型命令
        /// </summary>
        public DelegateCommand<ShowAccountConsumeType> SelectConsumeShowTypeCmd { get; set; }

        /// <summary>
        ///     设置每日限额命令
        /// </summary>
        public DelegateCommand SetAccountDailyBudgetCmd
        {
            get => setAccountDailyBudgetCmd;

            set => SetProperty(ref setAccountDailyBudgetCmd, value);
        }

        /// <summary>
        ///     导出报告命令
        /// </summary>
        public DelegateCommand ExportCmd
        {
            get => exportCmd;

            set => SetProperty(ref exportCmd, value);
        }

        /// <summary>
        ///     还原命令
        /// </summary>
        public DelegateCommand RestoreCmd
        {
            get => restoreCmd;

            set => SetProperty(ref restoreCmd, value);
        }

        /// <summary>
        ///     IP排除列表设置命令
        /// </summary>
        public DelegateCommand IpExcludeSetCmd
        {
            get => ipExcludeSetCmd;

            set => SetProperty(ref ipExcludeSetCmd, value);
        }

        private readonly Dictionary<double, Consume> consumeSource = new Dictionary<double, Consume>();
        /// <summary>
        /// Taken from Global.CurrentUser when the instance is created; OnCurrentUserChanged
        /// overwrites it later.
        /// </summary>
        private string accountUserName = Global.CurrentUser == null ? string.Empty : Global.CurrentUser.UserName;
        private Prism.Events.IEventAggregator _ea;
        private ObservableCollection<ShowAccountConsumeType> showAccountConsumeTypes;

        /// <summary>
        /// Order matters here: the PlotModel and its bottom axis must exist before MinDateTime,
        /// MaxDateTime and MajorStep are assigned, and before OnCurrentUserChanged clears the
        /// series at the end.
        /// </summary>
        public SearchOverviewViewModel(IEventAggregator ea)
        {
            _ea = ea;
            Initializer();
            // A user switch is handled on a background thread and clears the plot; an account-info
            // change runs on the default publisher thread and keeps the plot, and
            // SetAccountDailyBudget publishes that second event itself.
            _ea.GetEvent<CurrentUseChangeEvent>().Subscribe(() => { OnCurrentUserChanged(); },
                Prism.Events.ThreadOption.BackgroundThread);
            _ea.GetEvent<CurrentUserAccountInfoChangeEvent>().Subscribe(() =>
            {
                OnCurrentUserChanged(false);
            });

            // This command calls the span handler directly, so unlike the SelectedReportSpan
            // setter it does not check needUpdatePlot.
            OnReportSpanSelectionChangeCmd =
                new DelegateCommand<object>(o => { OnSelectedReportSpanTypeChanged((DataReportSpanSelect)o); });

            PlotModel = new PlotModel
            {
                IsLegendVisible = false,
                PlotAreaBorderColor = OxyColor.Parse("#cccccc"),
                TextColor = OxyColor.Parse("#3b4045")
            };
            // The one bottom axis that the date property setters look up with Single; no other
            // bottom axis may be added.
            PlotModel.Axes.Add(new DateTimeAxis
            {
                Position = AxisPosition.Bottom,
                IsZoomEnabled = false,
                IsPanEnabled = false,
                TickStyle = TickStyle.None,
                MajorGridlineStyle = LineStyle.Dot,
                MinorGridlineStyle = LineStyle.None
            });
            // Hosts the first checked metric; ShowConsumDataLine resets its Key and range on each
            // redraw.
            PlotModel.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Left,
                IsZoomEnabled = false,
                IsPanEnabled = false,
                MajorGridlineStyle = LineStyle.Dot,
                MinorGridlineStyle = LineStyle.None,
                TickStyle = TickStyle.None
            });
            // The default range is the seven days ending yesterday, one major step per day;
            // nothing is fetched until a span is chosen or RefreshCmd runs.
            MinDateTime = DateTimeAxis.ToDouble(DateTime.Today.AddDays(-7));
            MaxDateTime = DateTimeAxis.ToDouble(DateTime.Today.AddDays(-1));
            MajorStep = 1;

            // Wraps RefreshConsum; the token passed in is not used by the lambda.
            RefreshCmd = AsyncCommand.Create(token =>
            {
                return RefreshConsum();
            });

            RefreshAccountCmd = AsyncCommand.Create(token =>
            {
                return RefreshAccount();
            });

            ExportCmd = new DelegateCommand(ExportReport);

            IpExcludeSetCmd = new DelegateCommand(IpExcludeSet);

            SetAccountDailyBudgetCmd = new DelegateCommand(SetAccountDailyBudget);

            RestoreCmd = new DelegateCommand(RestoreAccount);
            // Fills the account fields from the local user row at startup and leaves the plot
            // empty.
            OnCurrentUserChanged();
        }

        public void OnNevigateTo()
        {
            // Each navigation to this tab publishes one page-view record.
            _ea.GetEvent<PVAddEvent>()
                .Publish(new PVModel(PVType.SearchOverviewTab, 1, null));
        }

        public void OnNevigateFrom()
        {
        }

        /// <summary>重选账户消费数据的展示类型</summary>
        private void OnReSelectConsumeShowType(ShowAccountConsumeType consumeShowType)
        {
            // The item's IsChecked is treated as its new state. When checking it leaves more than
            // two checked, the other checked item with the earliest OperateTime is unchecked; for
            // example, Views checked first, then Clicks, then Cost gives three, so Views is
            // dropped.
            if (consumeShowType.IsChecked)
            {
                if (ShowAccountConsumeTypes.Count(b => b.IsChecked) > 2)
                {
                    ShowAccountConsumeType willRemove = null;
                    foreach (var addItem in ShowAccountConsumeTypes)
                        if (addItem.IsChecked && addItem != consumeShowType)
                        {
                            if (willRemove == null)
                                willRemove = addItem;
                            else if (addItem.OperateTime < willRemove.OperateTime) willRemove = addItem;
                        }

                    // willRemove cannot be null here: more than two are checked, so at least two
                    // others qualify.
                    willRemove.IsChecked = false;
                }
            }
            else if (ShowAccountConsumeTypes.Count(b => b.IsChecked) == 0)
            {
                // Unchecking the last checked metric re-checks it and returns without redrawing,
                // so at least one series always stays selected.
                consumeShowType.IsChecked = true;
                return;
            }

            // Any accepted change rebuilds every series from the already loaded data; nothing is
            // fetched again.
            ShowConsumDataLine();
        }

        /// <summary>展示统计数据的曲线</summary>
        private void ShowConsumDataLine()
        {
            // A lazy query, re-run by each Count and ElementAt, and ordered by the collection's
            // order rather than by check time; with Clicks and Cost checked, Clicks goes on the
            // left axis and Cost on the right.
            var selectedShowTypes = ShowAccountConsumeTypes.Where(b => b.IsChecked);
            // The series are rebuilt from scratch on every call.
            PlotModel.Series.Clear();
            // With one metric left, the right axis is removed so no empty axis stays on the chart.
            if (selectedShowTypes.Count() == 1)
                if (PlotModel.Axes.Count(b => b.Position == AxisPosition.Right) == 1)
                    PlotModel.Axes.Remove(PlotModel.Axes.Single(b => b.Position == AxisPosition.Right));
            for (var i = 0; i < selectedShowTypes.Count(); i++)
            {
                var selectedShowType = selectedShowTypes.ElementAt(i);
                var axisPosition = i == 0 ? AxisPosition.Left : AxisPosition.Right;
                // Reuses the axis at that position; the right axis is created only when a second
                // metric needs it.
                var yAxes = PlotModel.Axes.SingleOrDefault(b => b.Position == axisPosition);

                if (yAxes == null)
                {
                    yAxes = new LinearAxis
                    {
                        Position = axisPosition,
                        MajorGridlineStyle = LineStyle.Dot,
                        MinorGridlineStyle = LineStyle.None,
                        TickStyle = TickStyle.None
                    };
                    PlotModel.Axes.Add(yAxes);
                }

                // The axis Key and the series YAxisKey share the description, which ties each
                // series to its axis; the two checked metrics must therefore have different
                // descriptions.
                yAxes.Key = selectedShowType.Description;
                var itemSeries = new List<DataPoint>();
                var lineSeries = new LineSeries
                {
                    Title = selectedShowType.Description,
                    ItemsSource = itemSeries,
                    YAxisKey = selectedShowType.Description,
                    Color = OxyColor.FromRgb(selectedShowType.Color.Color.R, selectedShowType.Color.Color.G,
                        selectedShowType.Color.Color.B),
                    MarkerType = MarkerType.Circle,
                    CanTrackerInterpolatePoints = false
                };
                // Markers share the line colour, taken from the WPF brush's RGB channels.
                lineSeries.MarkerStroke = lineSeries.Color;
                lineSeries.MarkerFill = lineSeries.Color;
                // When the only loaded day is MinDateTime, the series has one point and no segment
                // to draw, so the marker is enlarged to stay visible.
                if (consumeSource.Count == 1 && consumeSource.ContainsKey(MinDateTime)) lineSeries.MarkerSize = 4;
                // Steps one day at a time from MinDateTime to MaxDateTime inclusive, so a
                // seven-day span gives seven points and days without data plot as 0; a single-day
                // span widened by 0.9 runs the loop once. Only whole-day keys match these values.
                for (var k = MinDateTime; k <= MaxDateTime; k++)
                {
                    double value = 0;
                    if (consumeSource.ContainsKey(k))
                        switch (selectedShowType.ShowType)
                        {
                            case AccountConsumeShowType.Views:
                                value = consumeSource[k].Views;
                                break;
                            case AccountConsumeShowType.Clicks:
                                value = consumeSource[k].Clicks;
                                break;
                            case AccountConsumeShowType.Cost:
                                value = (double)consumeSource[k].Cost;
                                break;
                            case AccountConsumeShowType.PricePerClick:
                                value = (double)consumeSource[k].PricePerClick;
                                break;
                            case AccountConsumeShowType.ClickRate:
                                value = (double)consumeSource[k].ClickRate;
                                break;
                        }

                    itemSeries.Add(new DataPoint(k, value));
                }

                // Click rate is drawn as a fraction on a fixed 0 to 1 axis, which the "0%" format
                // shows as 0% to 100%.
                if (yAxes.Key == AccountConsumeShowType.ClickRate.GetDescription())
                {
                    yAxes.Minimum = 0;
                    yAxes.Maximum = 1;
                    yAxes.StringFormat = "0%";
                }
                else
                {
                    // Other metrics get 10% headroom rounded up to a multiple of ten: a peak of
                    // 123 gives 135.3, then ceil(13.53) is 14, so the maximum is 140; an all-zero
                    // series gives a maximum of 0.
                    var maxValue = itemSeries == null || itemSeries.Count == 0 ? 1 : itemSeries.Max(b => b.Y);
                    yAxes.Minimum = 0;
                    yAxes.Maximum = Math.Ceiling(maxValue * 1.1 / 10) * 10;
                    yAxes.StringFormat = string.Empty;
                }

                PlotModel.Series.Add(lineSeries);
            }

            // Passing true makes OxyPlot reread the new ItemsSource lists, not just repaint.
            PlotModel.InvalidatePlot(true);
        }

        /// <summary>导出数据报告</summary>
        private void ExportReport()
        {
            // The suggested file name is the displayed range's first and last dates joined by a
            // fixed text and followed by a fixed report title.
            var saveFile = new System.Windows.Forms.SaveFileDialog {Filter = "CSV file|*.csv", Title = "导出数据报告"};
            var sbName = new StringBuilder();
            sbName.Append(DateTimeAxis.ToDateTime(MinDateTime).ToString("yyyy-MM-dd"));
            sbName.Append("至");
            sbName.Append(DateTimeAxis.ToDateTime(MaxDateTime).ToString("yyyy-MM-dd"));
            sbName.Append("搜索推广产品线数据报告");
            saveFile.FileName = sbName.ToString();
            if (saveFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // An existing file is deleted first; if that fails, the error is shown and nothing
                // is written.
                if (File.Exists(saveFile.FileName))
                    try
                    {
                        File.Delete(saveFile.FileName);
                    }
                    catch (Exception ex)
                    {
                        DialogMessageBox.Show("错误：" + ex.Message, "提示信息", MessageBoxButton.OK);
                        return;
                    }

                // Only a FileStream result is written to; anything else ends the export silently.
                if (!(saveFile.OpenFile() is FileStream stream)) return;
                // Encoding.UTF8 makes the StreamWriter start the file with a UTF-8 byte order
                // mark.
                using (var sw = new StreamWriter(stream, Encoding.UTF8))
                {
                    sw.WriteLine("账户名称,日期,展示次数,点击次数,点击率,总费用,平均每次点击费用,产品线");
                    // One row per day present in consumeSource, in dictionary order; days with no
                    // data are not written, the user name is CSV-escaped, dates use the invariant
                    // culture, and P2 and f use the current culture.
                    foreach (var consum in consumeSource)
                    {
                        sw.Write(CommonHelper.FormatCsvValue(Global.CurrentUser.UserName));
                        sw.Write(",");
                        sw.Write(DateTimeAxis.ToDateTime(consum.Key).ToString("yyyy/MM/dd",
                            DateTimeFormatInfo.InvariantInfo));
                        sw.Write(",");
                        sw.Write(consum.Value.Views);
                        sw.Write(",");
                        sw.Write(consum.Value.Clicks);
                        sw.Write(",");
                        sw.Write($"{consum.Value.ClickRate:P2}");
                        sw.Write(",");
                        sw.Write($"{consum.Value.Cost:f}");
                        sw.Write(",");
                        sw.Write($"{consum.Value.PricePerClick:f}");
                        sw.Write(",");
                        sw.Write("搜索推广");
                        sw.WriteLine();
                    }

                    sw.WriteLine();
                    sw.WriteLine("总展示次数,总点击次数,平均点击率,总费用,平均点击费用");
                    // Only views, cost and clicks are summed; ClickRate and PricePerClick are not
                    // assigned here, so the totals row prints whatever Consume reports for them on
                    // this summed object.
                    var sumCons = new Consume
                    {
                        Views = consumeSource.Sum(b => b.Value.Views),
                        Cost = consumeSource.Sum(b => b.Value.Cost),
                        Clicks = consumeSource.Sum(b => b.Value.Clicks)
                    };
                    sw.Write(sumCons.Views);
                    sw.Write(",");
                    sw.Write(sumCons.Clicks);
                    sw.Write(",");
                    sw.Write($"{sumCons.ClickRate:P2}");
                    sw.Write(",");
                    sw.Write($"{sumCons.Cost:f}");
                    sw.Write(",");
                    sw.Write($"{sumCons.PricePerClick:f}");
                }
            }
        }

        /// <summary>IP排除设置</summary>
        private void IpExcludeSet()
        {
            // Reads the user row from the repository rather than using the cached fields, and only
            // a confirmed dialog writes anything back.
            var userRepository = DBContext.GetRepository<IUserRepository>();
            var item = userRepository.GetItemByKey(new AdUser {ID = Global.CurrentUser.UserId});
            var viewModel = ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.AccountIpExcludeSet,
                new IpExcludeSetViewModel(item.ExcludeIps, item.IpExcludeLimit)) as IpExcludeSetViewModel;
            if (viewModel.ExitMode == DialogExitMode.Confirm)
            {
                item.ExcludeIps = viewModel.GetJsonResoult();
                // LocalStatus.Update marks the user row as having local changes. The changed flags are
                // recomputed against the backup values, so editing the list back to its original
                // content clears the flag.
                if (item.ExcludeIps != item.ExcludeIpsBackup)
                    item.LocalStatus = (int)LocalStatus.Update;
                // The row is saved on every confirm, even when the list is unchanged.
                userRepository.Update(item);
                // The setter turns the saved JSON into the count summary shown on screen.
                IpExcludeStateDisplay = item.ExcludeIps;
                IsIpExcludeChanged = item.ExcludeIps != item.ExcludeIpsBackup;
            }
        }

        /// <summary>设置账户每日限额</summary>
        private void SetAccountDailyBudget()
        {
            // The dialog starts with limiting on exactly when the current quota is non-zero, and
            // with the current quota as its value.
            var viewModel =
                ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.AccountDailyBudgetSet,
                    new AccountDailyBudgetSetViewModle
                    {
                        LimitDailyBudget = DayQuota != decimal.Zero, DailyBudget = DayQuota
                    }) as AccountDailyBudgetSetViewModle;
            if (viewModel.ExitMode == DialogExitMode.Confirm)
            {
                var userRepository = DBContext.GetRepository<IUserRepository>();
                var item = userRepository.GetItemByKey(new AdUser { ID = Global.CurrentUser.UserId });
                // DailyBudget is nullable; .Value throws if the dialog confirms without a value.
                item.Budget = viewModel.DailyBudget.Value;
                // Both budget and IP list are compared with their backups, so the row is marked as
                // locally changed while either differs.
                if (item.Budget != item.BudgetBackup || item.ExcludeIps != item.ExcludeIpsBackup)
                    item.LocalStatus = (int)LocalStatus.Update;
                userRepository.Update(item);
                // Updates the screen and the cached user; the published event then runs
                // OnCurrentUserChanged(false), which rereads the row and sets IsDayQuotaChanged.
                DayQuota = Global.CurrentUser.Budget = viewModel.DailyBudget.Value;
                _ea.GetEvent<CurrentUserAccountInfoChangeEvent>().Publish();
            }
        }

        /// <summary>还原账户</summary>
        private void RestoreAccount()
        {
            // The page-view record is published before the confirmation, so it counts cancelled
            // attempts too.
            _ea.GetEvent<PVAddEvent>().Publish(new PVModel(PVType.RestoreAccount, 1, null));
            // Any answer other than OK from the confirmation box ends the method with nothing
            // restored.
            if (DialogMessageBox.Show("确定要执行还原操作吗？提醒：还原操作将会撤销所选范围内所有未发布更改，并使物料恢复为上一次与服务器同步后的状态。", "提示信息",
                    MessageBoxButton.YesNo, 414) != MessageBoxResult.OK) return;
            var progressBar = new IndeterminateProgressBar("正在还原账户...");
            // The restore runs inside the progress bar's BeginProcess; every repository shares one
            // unit of work, so the user row reset and the material restores are committed together
            // by the single Commit below.
            progressBar.BeginProcess(() =>
            {
                var watch = Stopwatch.StartNew();
                using (var exportUnitOfWork = DBContext.CreateUnitOfWork(false))
                using (var campaignRepository = exportUnitOfWork.GetRepository<IAdPlanRepository>())
                using (var groupAdRepository = exportUnitOfWork.GetRepository<IAdGroupRepository>())
                using (var keywordRepository = exportUnitOfWork.GetRepository<IAdSearchKeywordsRepository>())
                using (var creativeRepository = exportUnitOfWork.GetRepository<IAdAdvertRepository>())
                using (var sitelinkRepository = exportUnitOfWork.GetRepository<IAdZenmeNiaRepository>())
                using (var userRepository = exportUnitOfWork.GetRepository<IUserRepository>())
                {
                    // With no current user, nothing is restored and only the elapsed time is
                    // written.
                    if (Global.CurrentUser != null)
                    {
                        var item = userRepository.GetItemByKey(new AdUser {ID = Global.CurrentUser.UserId});
                        // Budget and IP list go back to their backups in the row, in the cached
                        // user and on screen, and both changed flags are cleared.
                        Global.CurrentUser.Budget = item.Budget = item.BudgetBackup;
                        DayQuota = item.Budget;
                        IsDayQuotaChanged = false;
                        IpExcludeStateDisplay = item.ExcludeIps = item.ExcludeIpsBackup;
                        IsIpExcludeChanged = false;
                        userRepository.Update(item);
                        // Each material repository restores its rows for the current user before
                        // the shared commit.
                        campaignRepository.Restore(Global.CurrentUser.UserId);
                        groupAdRepository.Restore(Global.CurrentUser.UserId);
                        creativeRepository.Restore(Global.CurrentUser.UserId);
                        sitelinkRepository.Restore(Global.CurrentUser.UserId);
                        keywordRepository.Restore(Global.CurrentUser.UserId);
                        exportUnitOfWork.Commit();
                        // Announces the material change so other views can reload.
                        _ea.GetEvent<UserMaterialUpdateEvent>().Publish(new DownloadChangedParameter(false));
                    }
                }

                watch.Stop();
                // The elapsed time goes only to the console.
                Console.WriteLine("还原账户耗时:" + watch.Elapsed);
            }, true);
            progressBar.ShowDialog();
        }

        /// <summary>当前正在使用账户发生状态变更</summary>
        private void OnCurrentUserChanged(bool isClearPlot = true)
        {
            // Reloads account fields from the local user row. If the row is missing, only the user
            // name changes and the other fields keep their previous values.
            if (Global.CurrentUser != null)
            {
                AccountUserName = Global.CurrentUser.UserName;
                var userRepository = DBContext.GetRepository<IUserRepository>();
                var item = userRepository.GetItemByKey(new AdUser {ID = Global.CurrentUser.UserId});
                if (item != null)
                {
                    // The cached user's budget is resynced from the stored row, so an in-memory
                    // value is replaced by the saved one.
                    Global.CurrentUser.Budget = item.Budget;
                    DayQuota = item.Budget;
                    IsDayQuotaChanged = item.Budget != item.BudgetBackup;
                    Balance = item.Balance;
                    IpExcludeStateDisplay = item.ExcludeIps;
                    IsIpExcludeChanged = item.ExcludeIps != item.ExcludeIpsBackup;
                    // A null star level is stored as -1, the no-rating value.
                    StarLevel = !item.StarLevel.HasValue ? -1 : item.StarLevel.Value;
                }
            }
            else
            {
                // With no current user, the visible fields are zeroed; the IP text becomes the
                // unset label through its setter, while both changed flags keep their last values.
                AccountUserName = string.Empty;
                DayQuota = decimal.Zero;
                Balance = decimal.Zero;
                IpExcludeStateDisplay = null;
                StarLevel = -1;
            }

            // Only the drawn series are cleared; consumeSource keeps its data until the next
            // RefreshConsum.
            if (isClearPlot)
            {
                PlotModel.Series.Clear();
                PlotModel.InvalidatePlot(true);
            }
        }

        /// <summary>自定义日期范围面板关闭</summary>
        private void OnCustomDateSpanSelectClose()
        {
            // Reverts when the panel closes with Custom still selected and no date picked: for
            // example LastMonth, then Custom, then close returns to LastMonth without another
            // fetch.
            if (!isSelectedDate && SelectedReportSpan == (int)DataReportSpanSelect.Custom)
            {
                needUpdatePlot = false;
                SelectedReportSpan = previousSelectedReportSpan;
                needUpdatePlot = true;
            }
        }

        /// <summary>选择自定义日期范围</summary>
        private void OnSelectCustomDateSpan()
        {
            // A non-null span marks a date as picked, so the coming panel close does not revert
            // the selection.
            if (SelectedCustomDateSpan == null) return;
            isSelectedDate = true;

            // The Specified entry is created on first use and renamed afterwards, so the list
            // never holds more than one such item; its text has the form yyyy/MM/dd-yyyy/MM/dd.
            var dateSpanCommonItem =
                ReportSpanType.SingleOrDefault(b => b.ID == (int) DataReportSpanSelect.Specified);
            var dateSpanText = SelectedCustomDateSpan.Item1.ToString("yyyy/MM/dd", DateTimeFormatInfo.InvariantInfo) +
                               "-" +
                               SelectedCustomDateSpan.Item2.ToString("yyyy/MM/dd", DateTimeFormatInfo.InvariantInfo);
            if (dateSpanCommonItem == null)
                ReportSpanType.Add(new CommonItem
                {
                    ID = (int) DataReportSpanSelect.Specified,
                    Name = dateSpanText
                });
            else if (dateSpanCommonItem.Name != dateSpanText) dateSpanCommonItem.Name = dateSpanText;
            // Setting this while needUpdatePlot is true runs the span handler, which applies the
            // picked dates and fetches data.
            SelectedReportSpan = (int) DataReportSpanSelect.Specified;
        }

        /// <summary>刷新账户信息</summary>
        private async Task RefreshAccount()
        {
            // Without authorization, nothing runs and the busy flag is never set. Steps run in a
            // fixed order: regions, creative industries, yesterday's cost, keyword tags, then
            // general account info.
            if (!Global.Auth()) return;
            try
            {
                IsFreshingAccount = true;
                var result = await ServiceFactory.GetService<IDianjingService>().GetRegionList(Global.CurrentUser);
                // A failed region call is only logged and the remaining steps still run.
                if (result != null && result.Errno == 0)
                    using (var exportUnitOfWork = DBContext.CreateUnitOfWork(false))
                    using (var areaRepository = exportUnitOfWork.GetRepository<IAreaRepository>(Global.CurrentUser.UserId))
                    {
                        // The area table for this user is fully replaced: all rows deleted, every
                        // returned row inserted, then one commit.
                        areaRepository.BulkDelete();
                        // Each item must be a dictionary holding the four keys; a missing key
                        // throws and drops to the catch below, which skips every later step.
                        foreach (IDictionary<string, object> item in result.Data as IEnumerable<object>)
                            areaRepository.Insert(new Domain.Models.Area
                            {
                                AreaCode = Convert.ToInt32(item["areacode"]),
                                AreaName = Convert.ToString(item["areaname"]),
                                AreaLevel = Convert.ToInt32(item["arealevel"]),
                                ParentAreaCode = Convert.ToInt32(item["parentareacode"])
                            });
                        exportUnitOfWork.Commit();
                    }
                else
                    CommonHelper.WriteLog("更新地域列表失败:{0}", result == null ? "" : result.GetErrorMsg());
                var industryResult =
                    await ServiceFactory.GetService<IDianjingService>().GetCreativeIndustry();
                if (industryResult != null && industryResult.Errno == 0)
                    using (var exportUnitOfWork = DBContext.CreateUnitOfWork(false))
                    using (var repository =
                        exportUnitOfWork.GetRepository<ICreativeIndustryRepository>(Global.CurrentUser.UserId))
                    {
                        // Industries are also fully replaced for this user.
                        repository.BulkDelete();
                        var addedItems = new HashSet<int>();
                        // A non-zero Fid that is not yet recorded first gets a parent row built
                        // from the child, with its level one lower and its name being the child's
                        // name path joined by "/"; two children with Fid 5 produce a single parent
                        // 5. A Fid of 0 produces no parent row.
                        foreach (var industry in industryResult.Data)
                        {
                            if (industry.Fid != 0 && !addedItems.Contains(industry.Fid))
                            {
                                repository.Insert(new Domain.Models.CreativeIndustry
                                {
                                    Id = industry.Fid,
                                    Level = industry.Level - 1,
                                    Name = string.Join("/", industry.NamePath)
                                });
                                addedItems.Add(industry.Fid);
                            }

                            var item = new Domain.Models.CreativeIndustry
                            {
                                Id = industry.Id,
                                Level = industry.Level,
                                Fid = industry.Fid,
                                Name = industry.Name
                            };
                            repository.Insert(item);
                            // The child's own Id is recorded too, so a later item naming it as Fid
                            // does not insert it again.
                            addedItems.Add(industry.Id);
                        }

                        exportUnitOfWork.Commit();
                    }
                else
                    CommonHelper.WriteLog("更新创意推荐行业信息失败:{0}", industryResult == null ? "" : industryResult.GetErrorMsg());
                // Yesterday's cost is queried as a one-day range that starts and ends yesterday.
                var yesDataTime = DateTime.Today.AddDays(-1);
                decimal? cost = null;
                result = await ServiceFactory.GetService<IDianjingService>().GetAccountConsum(Global.CurrentUser,
                    yesDataTime, yesDataTime, false, 0) as ResultData;
                // Unlike the steps before it, a failure here throws, so the tag and account-info
                // steps are skipped and the message is shown to the user.
                if (result == null || result.Errno != 0)
                    throw new Exception(
                        $"更新昨日消费数据错误:{(result != null ? result.GetErrorMsg() : string.Empty)}");
                var report = (result.Data as IEnumerable<object>)?.FirstOrDefault() as IDictionary<string, object>;
                // Uses the first report's costs value, or zero when no report or no costs value
                // comes back.
                cost = report != null && report["costs"] != null ? Convert.ToDecimal(report["costs"]) : decimal.Zero;
                Global.CurrentUser.YestodayConsume = Convert.ToDecimal(cost);
                var keywordTagResult =
                    await ServiceFactory.GetService<IDianjingService>().GetKeywordTagList(Global.CurrentUser);
                if (keywordTagResult != null && keywordTagResult.Errno == 0)
                {
                    // Tags are upserted, not cleared first, and written without an explicit unit
                    // of work.
                    var repository = DBContext.GetRepository<ITagRepository>(Global.CurrentUser.UserId);
                    repository.BulkInsertOrUpdate(keywordTagResult.Data);
                }
                else
                {
                    CommonHelper.WriteLog("更新账户标签失败:{0}", keywordTagResult == null ? "" : keywordTagResult.GetErrorMsg());
                }


                // These three calls, fetch, save and update/broadcast, run last and only when
                // every earlier step did not throw.
                var accountInfoUpdater = AccountInfoUpdater.Create();
                await accountInfoUpdater.GetAccountGeneralInfoFromOnline(Global.CurrentUser);
                accountInfoUpdater.SaveToDB();
                accountInfoUpdater.UpdateCurrentUserAndBroadCastAccountInfoChangedEvent();
            }
            catch (Exception ex)
            {
                CommonHelper.WriteLog("刷新账户信息失败:{0}", ex.Message);
                DialogMessageBox.Show(ex.Message, "提示信息", MessageBoxButton.OK);
            }
            finally
            {
                // Runs on success and on failure, so the busy indicator always turns off once it
                // was turned on.
                IsFreshingAccount = false;
            }
        }

        /// <summary>刷新账户消费</summary>
        private async Task RefreshConsum()
        {
            // Data is dropped first, so a failed or skipped fetch leaves zeros or no points. For
            // NotDisplayed the method returns before redrawing, so the old series stay on screen.
            consumeSource.Clear();
            if (SelectedReportSpan == (int) DataReportSpanSelect.NotDisplayed) return;
            // If the user is not logged in, the login dialog is shown when registered; the check
            // below then decides whether to query.
            if (Global.CurrentUser == null || Global.CurrentUser.LoginStatus != LoginState.LoginSuccess) //登录
                if (ModalInteractManager.Instance.IsModalWindowRegistered(ModalInteractType.Login))
                    ModalInteractManager.Instance.ShowModalWindow(ModalInteractType.Login,
                        Global.CurrentUser?.UserId);
            if (Global.CurrentUser != null && Global.CurrentUser.LoginStatus == LoginState.LoginSuccess)
            {
                // Truncating to the date drops the 0.9 fraction added for single-day ranges, so
                // the query ends on the intended day.
                var maxCalendar = DateTimeAxis.ToDateTime(MaxDateTime);
                maxCalendar = new DateTime(maxCalendar.Year, maxCalendar.Month, maxCalendar.Day);
                var result =
                    await ServiceFactory.GetService<IDianjingService>().GetAccountConsum(Global.CurrentUser,
                        DateTimeAxis.ToDateTime(MinDateTime), maxCalendar, true, 0) as ResultData;
                if (result != null && result.Errno == 0)
                {
                    if (result.Data is System.Collections.IEnumerable reports)
                        foreach (IDictionary<string, object> item in reports)
                        {
                            // Rows whose create_date does not parse are skipped; parsing uses the
                            // current culture.
                            if (DateTime.TryParse(item["create_date"].ToString(), out var time))
                            {
                                var key = DateTimeAxis.ToDouble(time);
                                var value = new Consume();
                                if (item["costs"] != null) value.Cost = Convert.ToDouble(item["costs"]);
                                if (item["views"] != null) value.Views = Convert.ToInt64(item["views"]);
                                if (item["clicks"] != null) value.Clicks = Convert.ToInt64(item["clicks"]);
                                // The first row per date wins and later duplicates are ignored.
                                if (!consumeSource.ContainsKey(key)) consumeSource.Add(key, value);
                            }
                        }
                }
            }

            // Redraws even when nothing was fetched, giving zero lines across the range.
            ShowConsumDataLine();
        }

        /// <summary>报告中数据展示范围发生更改</summary>
        private async void OnSelectedReportSpanTypeChanged(DataReportSpanSelect newSpanType)
        {
            // Sets the range for the chosen span, derives the major step, then awaits
            // RefreshConsum; being async void, the setter and command that call it do not wait for
            // the fetch.
            var today = DateTime.Today;
            switch (newSpanType)
            {
                case DataReportSpanSelect.Yestoday:
                    // Yesterday alone: both ends are equal, which the check below widens.
                    MinDateTime = DateTimeAxis.ToDouble(today.AddDays(-1));
                    MaxDateTime = DateTimeAxis.ToDouble(today.AddDays(-1));
                    break;
                case DataReportSpanSelect.LastSevenDays:
                    MinDateTime = DateTimeAxis.ToDouble(today.AddDays(-7));
                    MaxDateTime = DateTimeAxis.ToDouble(today.AddDays(-1));
                    break;
                case DataReportSpanSelect.ThisMonth:
                    MinDateTime = DateTimeAxis.ToDouble(new DateTime(today.Year, today.Month, 1));
                    MaxDateTime = DateTimeAxis.ToDouble(today.AddDays(-1));
                    // On the first day of a month, yesterday lies before the month start, so the
                    // range becomes only the current month's first day.
                    if (MaxDateTime < MinDateTime) MaxDateTime = MinDateTime + 0.9;
                    break;
                case DataReportSpanSelect.LastMonth:
                    // The month start minus one day is the last day of the previous month, which
                    // is also the range's end; the range therefore covers that whole month.
                    var lastMonth = new DateTime(today.Year, today.Month, 1).AddDays(-1);
                    MinDateTime = DateTimeAxis.ToDouble(new DateTime(lastMonth.Year, lastMonth.Month, 1));
                    MaxDateTime = DateTimeAxis.ToDouble(lastMonth);
                    break;
                case DataReportSpanSelect.Custom:
                    // Custom only opens the panel; the range changes later, when a date pick
                    // selects Specified.
                    IsShowCustomDatePanel = true;
                    break;
                case DataReportSpanSelect.Specified:
                    // With no picked span the current range is kept but still refetched.
                    if (SelectedCustomDateSpan != null)
                    {
                        MinDateTime = DateTimeAxis.ToDouble(SelectedCustomDateSpan.Item1.Date);
                        MaxDateTime = DateTimeAxis.ToDouble(SelectedCustomDateSpan.Item2.Date);
                    }

                    break;
                default:
                    MinDateTime = DateTimeAxis.ToDouble(today.AddDays(-7));
                    MaxDateTime = DateTimeAxis.ToDouble(today.AddDays(-1));
                    break;
            }

            // Custom is excluded because its range is not known yet.
            if (newSpanType != DataReportSpanSelect.Custom)
            {
                if (MaxDateTime == MinDateTime)
                {
                    MinDateTime -= 0;
                    // An equal range is widened to 0.9 of a day so the axis has non-zero width
                    // while still covering a single data day.
                    MaxDateTime = MinDateTime + 0.9;
                    MajorStep = 1;
                }
                else
                {
                    // About ten major steps across the range, rounded and at least 1: a 31-day
                    // month has a width of 30, giving 3.5 and a step of 3; a seven-day range gives
                    // 1.1 and a step of 1.
                    var step = (int) ((MaxDateTime - MinDateTime) / 10 + 0.5);
                    MajorStep = step < 1 ? 1 : step;
                }

                await RefreshConsum();
            }
        }

        #region  初始化

        private double minDateTime;
        private double maxDateTime;
        private int selectedReportSpan;

        /// <summary>
        ///     保存上个可用的选择数据报告的时间范围
        /// </summary>
        private int previousSelectedReportSpan;

        /// <summary>
        /// Item IDs are DataReportSpanSelect values that SelectedReportSpan casts back; the
        /// Specified entry is not listed here but added by OnSelectCustomDateSpan.
        /// </summary>
        private void Initializer()
        {
            ReportSpanType = new ObservableCollection<CommonItem>
            {
                new CommonItem {ID = (int) DataReportSpanSelect.Yestoday, Name = "昨天"},
                new CommonItem {ID = (int) DataReportSpanSelect.LastSevenDays, Name = "最近7天"},
                new CommonItem {ID = (int) DataReportSpanSelect.ThisMonth, Name = "本月"},
                new CommonItem {ID = (int) DataReportSpanSelect.LastMonth, Name = "上个月"},
                new CommonItem {ID = (int) DataReportSpanSelect.Custom, Name = "自定义日期范围"}
            };
            // The order here decides which checked metric takes the left axis; Views is the only
            // one checked at the start, and that assignment stamps its OperateTime.
            ShowAccountConsumeTypes = new ObservableCollection<ShowAccountConsumeType>
            {
                new ShowAccountConsumeType
                {
                    ShowType = AccountConsumeShowType.Views,
                    Color = new SolidColorBrush(Color.FromRgb(0, 149, 213)),
                    Description = AccountConsumeShowType.Views.GetDescription(),
                    IsChecked = true
                },
                new ShowAccountConsumeType
                {
                    ShowType = AccountConsumeShowType.Clicks,
                    Color = new SolidColorBrush(Color.FromRgb(25, 185, 85)),
                    Description = AccountConsumeShowType.Clicks.GetDescription()
                },
                new ShowAccountConsumeType
                {
                    ShowType = AccountConsumeShowType.ClickRate,
                    Color = new SolidColorBrush(Color.FromRgb(0xff, 154, 0)),
                    Description = AccountConsumeShowType.ClickRate.GetDescription()
                },
                new ShowAccountConsumeType
                {
                    ShowType = AccountConsumeShowType.Cost,
                    Color = new SolidColorBrush(Color.FromRgb(142, 210, 220)),
                    Description = AccountConsumeShowType.Cost.GetDescription()
                },
                new ShowAccountConsumeType
                {
                    ShowType = AccountConsumeShowType.PricePerClick,
                    Color = new SolidColorBrush(Color.FromRgb(179, 176, 107)),
                    Description = AccountConsumeShowType.PricePerClick.GetDescription()
                }
            };

            // Bound to the metric toggles; OnReSelectConsumeShowType keeps the checked count
            // between one and two.
            SelectConsumeShowTypeCmd =
                new DelegateCommand<ShowAccountConsumeType>(OnReSelectConsumeShowType);
        }

        #endregion

        #region  命令

        private Prism.Commands.DelegateCommand setAccountDailyBudgetCmd;
        private Prism.Commands.DelegateCommand exportCmd;
        private Prism.Commands.DelegateCommand restoreCmd;
        private Prism.Commands.DelegateCommand ipExcludeSetCmd;


        /// <summary>
        /// The text shown before any setter call; assigning blank text later yields the same label.
        /// </summary>
        private string ipExcludeStateDisplay = "未设置";

        #endregion

        #region  发布变更通知

        private PlotModel plotModel;
        private decimal balance;

        private IAsyncCommand refreshCmd;
        private IAsyncCommand refreshAccountCmd;

        private ObservableCollection<CommonItem> reportSpanType;

        private decimal dayQuota;
        private bool isDayQuotaChanged;

        private bool isIpExcludeChanged;
        /// <summary>
        /// Matches the step set in the constructor, where one major gridline per day suits the
        /// default seven days.
        /// </summary>
        private int majorStep = 1;
        private AccountConsumeShowType lastSelectShowConsumeType;


        #endregion

        #region  自定义日期选择

        /// <summary>
        /// Gates reloads from the SelectedReportSpan setter; it is false only during the revert in
        /// OnCustomDateSpanSelectClose.
        /// </summary>
        private bool needUpdatePlot = true;
        /// <summary>
        /// True once a custom range has been picked since the panel last opened; it decides whether
        /// closing the panel reverts the selection.
        /// </summary>
        private bool isSelectedDate;
        private bool isShowCustomDatePanel;

        private Tuple<DateTime, DateTime> selectedCustomDateSpan;

        #endregion

        #region  展示数据类型

        private bool showViews;
        private bool showClicks;
        private bool showClickRate;
        private bool showIsShowCost;
        private bool showPricePerClick;

        #endregion

        #region  账户信息

        private int starLevel;
        private bool isFreshingAccount;

        #endregion

        #region  帮助类

        /// <summary>
        ///     账户展示类型类
        /// </summary>
        public class ShowAccountConsumeType : Prism.Mvvm.BindableBase
        {
            /// <summary>
            /// Bound to the metric checkbox; the setter below also stamps OperateTime.
            /// </summary>
            private bool isChecked;

            /// <summary>
            ///     展示的数据类型
            /// </summary>
            public AccountConsumeShowType ShowType { get; set; }

            /// <summary>
            ///     类型描述
            /// </summary>
            public string Description { get; set; }

            /// <summary>
            ///     展示的颜色
            /// </summary>
            public SolidColorBrush Color { get; set; }

            /// <summary>
            ///     操作时间
            /// </summary>
            public DateTime OperateTime { get; set; }

            /// <summary>
            ///     是否选中
            /// </summary>
            public bool IsChecked
            {
                get => isChecked;

                set
                {
                    // OperateTime is stamped on every assignment, even one that does not change
                    // the value, and on unchecking as well; the selection logic drops the checked
                    // item with the oldest stamp.
                    SetProperty(ref isChecked, value);
                    OperateTime = DateTime.Now;
                }
            }
        }

        #endregion
    }
}

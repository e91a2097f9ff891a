/*
 * Books a report on the server for the current account from the selected family, type, level, time
 * unit and span, then stores the booking locally with the main and sub task ids the server
 * returns. Book ends by calling LoadReports, which reads the local bookings, asks the server once
 * per main task for the statuses of unfinished ones and writes back any that changed. Download
 * acts on finished rows only: it fetches a download key, saves the file under the report folder
 * and records the key and path on the booking. A change of current account reruns the load.
 */
using EvroVo.Common.Commands;
using EvroVo.Common.Interfaces;
using EvroVo.Controls;
using EvroVo.Domain;
using EvroVo.Domain.Data;
using EvroVo.Domain.Data.Repositories;
using EvroVo.Domain.Events;
using EvroVo.Domain.Models;
using EvroVo.Domain.Services;
using NewLife;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// The reports page (效果管理): books a report of the chosen family, type, level, time unit and
    /// span for the current account, lists the account's bookings with their statuses brought up
    /// to date, and downloads a finished report into the report folder.
    /// </summary>
    public class EffectManageViewModel : BindableBase
    {
        /// <summary>
        /// Defaults for the selectors; Book turns each selected enum into both an int field and,
        /// through its description, a part of the booking's name.
        /// </summary>
        private ParentReportTypeEnum selectedParentReportType = ParentReportTypeEnum.DataReport;
        private CommonItem selectedReportSpan;
        private ReportTypeEnum selectedReportType = ReportTypeEnum.DataReport;
        private QueryCengEnum selectedQueryCeng = QueryCengEnum.Product;
        private GroupDay selectedGroupDay = GroupDay.Group;
        /// <summary>
        /// Replaced as a whole by LoadReports rather than edited in place, and set to null when
        /// there is no current account.
        /// </summary>
        private ObservableCollection<ReportItem> reports;

        public EffectManageViewModel(IEventAggregator ea)
        {
            // Reloading on the UI thread keeps the grid on the newly chosen account, because
            // LoadReports reads Global.CurrentUser each time it runs.
            ea.GetEvent<CurrentUseChangeEvent>().Subscribe(() => LoadedCmd.Execute(null), ThreadOption.UIThread);
            // Book reads the selected item's ID back as a DataReportSpanSelect, so the IDs these
            // items carry decide which span SpanDates computes.
            ReportSpanType = new ObservableCollection<CommonItem>(new[] { DataReportSpanSelect.Yestoday, DataReportSpanSelect.LastSevenDays,
                DataReportSpanSelect.ThisMonth, DataReportSpanSelect.LastMonth }.Select(s => new CommonItem(s)));
            // Index 1 is LastSevenDays, the span selected when the page opens.
            selectedReportSpan = ReportSpanType[1];
            BookCmd = AsyncCommand.Create(Book);
            DownloadCmd = AsyncCommand.Create<ReportItem>((token, item) => Download(item));
            LoadedCmd = AsyncCommand.Create(LoadReports);
        }

        /// <summary>The report families, one tab each.</summary>
        public IEnumerable<ParentReportTypeEnum> ParentReportTypes { get; } = Enum.GetValues(typeof(ParentReportTypeEnum)).Cast<ParentReportTypeEnum>().ToList();

        public ParentReportTypeEnum SelectedParentReportType
        {
            get { return selectedParentReportType; }
            set { SetProperty(ref selectedParentReportType, value); }
        }

        /// <summary>The report spans, as the delivery page offers them (without its custom range).</summary>
        public ObservableCollection<CommonItem> ReportSpanType { get; }

        public CommonItem SelectedReportSpan
        {
            get { return selectedReportSpan; }
            set { SetProperty(ref selectedReportSpan, value); }
        }

        public ReportTypeEnum SelectedReportType
        {
            get { return selectedReportType; }
            set { SetProperty(ref selectedReportType, value); }
        }

        public QueryCengEnum SelectedQueryCeng
        {
            get { return selectedQueryCeng; }
            set { SetProperty(ref selectedQueryCeng, value); }
        }

        public GroupDay SelectedGroupDay
        {
            get { return selectedGroupDay; }
            set { SetProperty(ref selectedGroupDay, value); }
        }

        /// <summary>The current account's bookings, newest first.</summary>
        public ObservableCollection<ReportItem> Reports
        {
            get { return reports; }
            private set { SetProperty(ref reports, value); }
        }

        public IAsyncCommand BookCmd { get; }

        /// <summary>Downloads the row's report (a ReportItem) once it is finished.</summary>
        public IAsyncCommand DownloadCmd { get; }

        public IAsyncCommand LoadedCmd { get; }

        /// <summary>The first and last day of a span, as the delivery page reckons them.</summary>
        private static Tuple<DateTime, DateTime> SpanDates(DataReportSpanSelect span)
        {
            // DateTime.Today has no time part, so both ends are whole days, and today itself is
            // never included except by ThisMonth.
            var today = DateTime.Today;
            switch (span)
            {
                case DataReportSpanSelect.Yestoday:
                    // Yesterday is both the first and the last day, a one-day span.
                    return Tuple.Create(today.AddDays(-1), today.AddDays(-1));
                case DataReportSpanSelect.ThisMonth:
                    // From the 1st of the current month up to today, so on the 15th this gives the
                    // 1st to the 15th.
                    return Tuple.Create(new DateTime(today.Year, today.Month, 1), today);
                case DataReportSpanSelect.LastMonth:
                    // The 1st of this month minus one day is the last day of the previous month,
                    // so on any day of March this gives the last day of February; its year and
                    // month then give the first day, which also covers January rolling back to
                    // December of the year before.
                    var lastMonthDate = new DateTime(today.Year, today.Month, 1).AddDays(-1);
                    return Tuple.Create(new DateTime(lastMonthDate.Year, lastMonthDate.Month, 1), lastMonthDate);
                default:
                    // LastSevenDays and any other value land here: today-7 to today-1, seven days
                    // that end yesterday.
                    return Tuple.Create(today.AddDays(-7), today.AddDays(-1));
            }
        }

        private async Task Book()
        {
            // Without a current account nothing is sent to the server and nothing is stored.
            if (Global.CurrentUser == null)
            {
                ShowMessage("请先添加并设置一个常用账户");
                return;
            }
            var dates = SpanDates((DataReportSpanSelect)SelectedReportSpan.ID);
            // The name joins the four descriptions with "-", and DateRange shows the span as two
            // yyyy-MM-dd dates joined by "~"; SourceType is fixed to All and the status starts as
            // Ready.
            var report = new BookReport
            {
                AdUserID = Global.CurrentUser.UserId,
                Name = string.Join("-", SelectedParentReportType.GetDescription(), SelectedReportType.GetDescription(), SelectedQueryCeng.GetDescription(), SelectedGroupDay.GetDescription()),
                ParentReportType = (int)SelectedParentReportType,
                ReportType = (int)SelectedReportType,
                QueryCeng = (int)SelectedQueryCeng,
                SourceType = (int)SourceTypeEnum.All,
                GroupDay = (int)SelectedGroupDay,
                Status = (int)BookReportStatus.Ready,
                StartDate = dates.Item1,
                EndDate = dates.Item2,
                DateRange = $"{dates.Item1:yyyy-MM-dd}~{dates.Item2:yyyy-MM-dd}",
                CreateDate = DateTime.Now,
                UpdateDate = DateTime.Now
            };
            // The server is asked first; a booking is stored locally only after the server
            // accepted it, so a refusal leaves no local row.
            var result = await ServiceFactory.GetService<IBookReportService>().Add(report);
            if (result.Errno != 0)
            {
                ShowMessage(result.GetErrorMsg());
                return;
            }
            // The reply's Data is read as a dictionary with the keys main_task_id and task_id;
            // LoadReports later groups by the first and matches rows by the second.
            var ids = (IDictionary<string, object>)result.Data;
            report.MainTaskID = Convert.ToInt32(ids["main_task_id"]);
            report.TaskID = Convert.ToInt32(ids["task_id"]);
            await DBContext.GetRepository<IBookReportRepository>().InsertAsync(report);
            // Reloads so the new booking shows up together with the refreshed statuses of the
            // others.
            await LoadReports();
        }

        /// <summary>
        /// Lists the current account's bookings; those not yet finished or failed take their status
        /// from their main task's list, and a changed status is stored.
        /// </summary>
        private async Task LoadReports()
        {
            var account = Global.CurrentUser;
            if (account == null)
            {
                // Clearing the list stops the grid from showing the previous account's bookings.
                Reports = null;
                return;
            }
            var repository = DBContext.GetRepository<IBookReportRepository>();
            var items = (await repository.FindItemsAsync(account.UserId)).ToList();
            // When not logged in, the stored statuses are shown as they are, with no server call.
            if (Global.IsLogin())
            {
                var service = ServiceFactory.GetService<IBookReportService>();
                // Only Ready and Runing bookings can still change, and grouping by MainTaskID
                // needs one GetAll call per main task instead of one per booking.
                foreach (var main in items.Where(p => p.Status == (int)BookReportStatus.Ready || p.Status == (int)BookReportStatus.Runing).GroupBy(p => p.MainTaskID))
                {
                    var tasks = await service.GetAll(main.Key);
                    foreach (var report in main)
                    {
                        // A booking whose task is absent from its main task's list keeps its
                        // stored status.
                        var task = tasks.FirstOrDefault(t => t.TaskID == report.TaskID);
                        if (task != null && task.Status != report.Status)
                        {
                            report.Status = task.Status;
                            // Only changed rows are written, and the same objects are updated in
                            // memory, so the list built below already shows the new statuses.
                            await repository.UpdateAsync(report);
                        }
                    }
                }
            }
            Reports = new ObservableCollection<ReportItem>(items.Select(p => new ReportItem(p)));
        }

        /// <summary>Fetches the finished report's address, saves the file into the report folder and stores both.</summary>
        private async Task Download(ReportItem item)
        {
            var report = item.Report;
            // Rows that are not finished are ignored without a message.
            if (!item.IsFinished)
            {
                return;
            }
            var service = ServiceFactory.GetService<IBookReportService>();
            var task = await service.GetDownloadKey(report.TaskID);
            // A null key means no download address; nothing is saved or stored.
            if (task == null)
            {
                ShowMessage("获取报告下载地址失败");
                return;
            }
            // The task id in the file name keeps bookings with the same name apart, so task 42 of
            // a booking named N is saved as N_42.csv in the report folder.
            var path = Path.Combine(SettingModel.Current.ReportPath, $"{report.Name}_{report.TaskID}.csv");
            var result = await service.DownloadFile(task.Key, path);
            if (result.Errno != 0)
            {
                ShowMessage(result.GetErrorMsg());
                return;
            }
            // The key and path are stored only after the file was saved without error.
            report.Url = task.Key;
            report.FilePath = path;
            await DBContext.GetRepository<IBookReportRepository>().UpdateAsync(report);
        }

        private static void ShowMessage(string message)
        {
            DialogMessageBox.Show(message, "提示信息");
        }

        /// <summary>A row of the grid: the booking and its status as text.</summary>
        public class ReportItem
        {
            public ReportItem(BookReport report)
            {
                Report = report;
            }

            public BookReport Report { get; }

            /// <summary>
            /// A missing status is read as 0 before it is cast to BookReportStatus for its
            /// description.
            /// </summary>
            public string StatusText => ((BookReportStatus)Report.Status.GetValueOrDefault()).GetDescription();

            /// <summary>
            /// A null status compares unequal, so a booking without a status is never finished and
            /// its download does nothing.
            /// </summary>
            public bool IsFinished => Report.Status == (int)BookReportStatus.Success;
        }
    }
}

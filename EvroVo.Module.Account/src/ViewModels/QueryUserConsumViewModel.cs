using EvroVo.Domain.Models;
using NewLife;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace EvroVo.Module.Account.ViewModels
{
    /// <summary>
    /// Backs the consumption-query dialog: the report period (a preset or a custom range) and the
    /// device the accounts are refreshed for. The caller reads ExitMode, then the dates and device.
    /// </summary>
    public class QueryUserConsumViewModel : BindableBase
    {
        /// <summary>
        /// Cancel until the user confirms, so closing the window counts as cancelling.
        /// </summary>
        public DialogExitMode ExitMode { get; private set; } = DialogExitMode.Cancel;

        /// <summary>
        /// The periods offered, each with its description as shown.
        /// </summary>
        public Dictionary<DataReportSpanSelect, string> ReportSpans { get; } = new[]
        {
            DataReportSpanSelect.Yestoday,
            DataReportSpanSelect.LastSevenDays,
            DataReportSpanSelect.ThisMonth,
            DataReportSpanSelect.LastMonth,
            DataReportSpanSelect.Custom
        }.ToDictionary(b => b, b => b.GetDescription());

        private DataReportSpanSelect selectedReportSpan;
        /// <summary>
        /// A preset sets the dates at once; Custom leaves them to the date pickers.
        /// </summary>
        public DataReportSpanSelect SelectedReportSpan
        {
            get { return selectedReportSpan; }
            set
            {
                SetProperty(ref selectedReportSpan, value);
                RaisePropertyChanged(nameof(IsCustom));
                DateTime today = DateTime.Today;
                switch (value)
                {
                    case DataReportSpanSelect.Yestoday:
                        ReportStartDate = ReportEndDate = today.AddDays(-1);
                        break;
                    case DataReportSpanSelect.LastSevenDays:
                        ReportStartDate = today.AddDays(-7);
                        ReportEndDate = today.AddDays(-1);
                        break;
                    case DataReportSpanSelect.ThisMonth:
                        ReportStartDate = new DateTime(today.Year, today.Month, 1);
                        ReportEndDate = today;
                        break;
                    case DataReportSpanSelect.LastMonth:
                        ReportStartDate = new DateTime(today.Year, today.Month, 1).AddMonths(-1);
                        ReportEndDate = new DateTime(today.Year, today.Month, 1).AddDays(-1);
                        break;
                }
            }
        }

        public bool IsCustom
        {
            get { return SelectedReportSpan == DataReportSpanSelect.Custom; }
        }

        private DateTime reportStartDate;
        public DateTime ReportStartDate
        {
            get { return reportStartDate; }
            set { SetProperty(ref reportStartDate, value); }
        }

        private DateTime reportEndDate;
        public DateTime ReportEndDate
        {
            get { return reportEndDate; }
            set { SetProperty(ref reportEndDate, value); }
        }

        public List<ReportDeviceType> ReportDeviceTypes { get; } = Enum.GetValues(typeof(ReportDeviceType)).Cast<ReportDeviceType>().ToList();

        private ReportDeviceType selectedDeviceType = ReportDeviceType.All;
        public ReportDeviceType SelectedDeviceType
        {
            get { return selectedDeviceType; }
            set { SetProperty(ref selectedDeviceType, value); }
        }

        /// <summary>
        /// The device as the service takes it.
        /// </summary>
        public int SelectReportDeviceType
        {
            get { return (int)SelectedDeviceType; }
        }

        public DelegateCommand<object> ConfirmCmd { get; private set; }

        public DelegateCommand<object> CancelCmd { get; private set; }

        public QueryUserConsumViewModel()
        {
            SelectedReportSpan = DataReportSpanSelect.Yestoday;
            ConfirmCmd = new DelegateCommand<object>(wnd =>
            {
                ExitMode = DialogExitMode.Confirm;
                (wnd as Window)?.Close();
            });
            CancelCmd = new DelegateCommand<object>(wnd =>
            {
                ExitMode = DialogExitMode.Cancel;
                (wnd as Window)?.Close();
            });
        }
    }
}

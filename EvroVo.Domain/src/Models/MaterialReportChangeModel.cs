/*
 * Holds the report filter choices, namely span selection, device type and date range, as bindable
 * properties. Each setter uses Prism's SetProperty, which stores the value and raises
 * PropertyChanged only when the new value differs. Assigning the same date twice therefore
 * notifies bound views once.
 */
using Prism.Mvvm;
using System;

namespace EvroVo.Domain.Models {
    public class MaterialReportChangeModel :BindableBase{
        DataReportSpanSelect reportSpanSelect;
        public DataReportSpanSelect ReportSpanSelect {
            get {
                return reportSpanSelect;
            }
            set {
                SetProperty(ref reportSpanSelect, value);
            }
        }

        ReportDeviceType deviceType;
        public ReportDeviceType DeviceType {
            get {
                return deviceType;
            }
            set {
                SetProperty(ref deviceType, value);
            }
        }

        DateTime startDate;
        public DateTime StartDate {
            get {
                return startDate;
            }
            set {
                SetProperty(ref startDate, value);
            }
        }

        DateTime endDate;
        public DateTime EndDate {
            get {
                return endDate;
            }
            set {
                SetProperty(ref endDate, value);
            }
        }
    }
}

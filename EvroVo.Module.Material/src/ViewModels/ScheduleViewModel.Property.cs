/*
 * Holds the bindable state of a weekly schedule grid: seven day rows of hourly toggles, 24 column
 * header checks, the mobile high-quality options, and the commands that the constructor in the
 * other part assigns. Setting the schedule type to All swaps in a new seven-row list and keeps the
 * rows that were shown before. Setting any other type puts those kept rows back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Commands;
using EvroVo.Common.Validation;
using EvroVo.Common;
using Prism.Events;
using Prism.Regions;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;

namespace EvroVo.Module.Material.ViewModels
{
    public partial class ScheduleViewModel: ValidatableBindableBase
    {
        List<ScheduleItem> scheduleData;
        /// <summary>
        /// Raw JSON passed in at construction, kept unchanged so GetJsonResoult can return it when
        /// no hour is checked.
        /// </summary>
        string orignJsonSource = string.Empty;
        public List<ScheduleItem> ScheduleData
        {
            get { return scheduleData; }
            set { SetProperty(ref scheduleData, value); }
        }

        /// <summary>
        /// Starts as Part, so the rows parsed by the constructor are shown unless every day turns
        /// out fully checked.
        /// </summary>
        ScheduleSetupType selectScheduleType = ScheduleSetupType.Part;
        public ScheduleSetupType SelectScheduleType
        {
            get { return selectScheduleType; }
            set
            {
                SetProperty(ref selectScheduleType, value);
                // Before the rows are replaced, the current list is stored in
                // lastSelectedScheduleData. A later non-All value restores that same list object
                // with its checks instead of rebuilding it.
                if (selectScheduleType == ScheduleSetupType.All)
                {
                    lastSelectedScheduleData = this.scheduleData;
                    List<ScheduleItem> item = new List<ScheduleItem>();
                    for (int i = 1; i <= 7; i++)
                    {
                        item.Add(new ScheduleItem(true) { Weekday = i, WeekDayDescription = GetWeekDayStr(i) });
                    }
                    this.ScheduleData = item;
                }
                else
                {
                    this.ScheduleData = lastSelectedScheduleData;
                }
                // Recomputes the whole-day and column flags for whichever list is now shown.
                this.UpdateSelectState();
            }
        }

        bool mobileHighQualitySwitch;
        public bool MobileHighQualitySwitch
        {
            get { return mobileHighQualitySwitch; }
            set { SetProperty(ref mobileHighQualitySwitch, value); }
        }

        decimal mobileHighQualityPremium;
        public decimal MobileHighQualityPremium
        {
            get { return mobileHighQualityPremium; }
            set { SetProperty(ref mobileHighQualityPremium, value); }
        }

        Visibility mobileHQSVisibility;
        public Visibility MobileHQSVisibility
        {
            get { return mobileHQSVisibility; }
            set { SetProperty(ref mobileHQSVisibility, value); }
        }


              

        /// <summary>
        /// Command properties have plain setters with no change notification and are assigned in
        /// the constructor.
        /// </summary>
        DelegateCommand<object> checkColumnCmd;
        public DelegateCommand<object> CheckColumnCmd
        {
            get { return checkColumnCmd; }
            set { checkColumnCmd = value; }
        }

        DelegateCommand<object> checkRowCmd;
        public DelegateCommand<object> CheckRowCmd
        {
            get { return checkRowCmd; }
            set { checkRowCmd = value; }
        }

        DelegateCommand onCheckedCmd;
        public DelegateCommand OnCheckedCmd
        {
            get { return onCheckedCmd; }
            set { onCheckedCmd = value; }
        }

        DelegateCommand<object> confirmCmd;
        public DelegateCommand<object> ConfirmCmd
        {
            get { return confirmCmd; }
            set { confirmCmd = value; }
        }
         
        
        /// <summary>
        /// Holds one entry per hour column, Index 0 to 23, built by the constructor.
        /// UpdateSelectState sets each entry's IsChecked to match the rows.
        /// </summary>
        List<CheckItem> columnsCheckSource;
        public List<CheckItem> ColumnsCheckSource
        {
            get { return columnsCheckSource; }
            set { columnsCheckSource = value; }
        } 

        /// <summary>
        /// Each read wraps SelectDragItems in a new delegate, which the view invokes with its items
        /// host and the dragged rectangle.
        /// </summary>
        public Action<ItemsControl, Rect> DragToSelectItemAction
        {
            get
            {
                return new Action<ItemsControl, Rect>(this.SelectDragItems);
            }
        }
    }
}

/*
 * Builds and edits a 7 by 24 grid of day and hour checks, reading it from a JSON array of {week,
 * hour} objects and writing it back in the same shape. The constructor fills ScheduleData and
 * ColumnsCheckSource. Each later edit comes from a drag selection, a column header, a day row
 * check or a single toggle, and each one ends in UpdateSelectState, which keeps the row and column
 * summary flags in step. GetJsonResoult produces the result, and Confirm marks the dialog as
 * accepted.
 */
using Prism.Commands;
using EvroVo.Common.Validation; 
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System; 
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using Prism;
using System.ComponentModel.DataAnnotations;
using EvroVo.Common; 
using System.Reflection;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Dynamic;
using EvroVo.Domain.Models;

namespace EvroVo.Module.Material.ViewModels
{
    public partial class ScheduleViewModel: ValidatableBindableBase
    {
        List<ScheduleItem> lastSelectedScheduleData;
        /// <summary>
        /// Stays Cancel unless Confirm runs, so a dialog closed any other way reports Cancel.
        /// </summary>
        public DialogExitMode ExitMode = DialogExitMode.Cancel;
        public ScheduleViewModel(ScheduleInfo scheduleInfo)
        {
            CheckColumnCmd = new DelegateCommand<object>(CheckColumn);
            CheckRowCmd = new DelegateCommand<object>(CheckRow);
            OnCheckedCmd = new DelegateCommand(UpdateSelectState);
            ConfirmCmd = new DelegateCommand<object>(Confirm);
            ScheduleData = new List<ScheduleItem>();
            this.MobileHighQualitySwitch = scheduleInfo.MobileHighQualitySwitch;
            this.MobileHighQualityPremium = scheduleInfo.MobileHighQualityPremium;
            this.MobileHQSVisibility = scheduleInfo.MobileHQSVisibility;
            JArray informSource = null;
            if (!string.IsNullOrWhiteSpace(scheduleInfo.JsonSource))
            {
                // A blank or whitespace JsonSource leaves informSource null, so every day keeps
                // its freshly constructed hours.
                informSource = JArray.Parse(scheduleInfo.JsonSource);
                this.selectScheduleType = ScheduleSetupType.Part;
            }
            this.orignJsonSource = scheduleInfo.JsonSource;   
            
            for (int i = 1; i <= 7; i++)
            {
                ScheduleItem sItem = new ScheduleItem(false) { Weekday = i, WeekDayDescription = GetWeekDayStr(i) };
                if (informSource != null)
                { 
                    foreach (var jToken in informSource)
                    {
                        jToken["item"] = 1;
                    }  

                    // SingleOrDefault throws if two entries share the same week value. A day with
                    // no entry keeps its default hours.
                    var weekItem = informSource.SingleOrDefault(jobj => jobj.Value<int>("week") == i);
                    if (weekItem != null)
                    {
                        var hour = weekItem["hour"];
                        int j = 0;
                        // Hour values are copied by position. For example, an hour array whose
                        // entries 8 and 9 are true checks Hours[8] and Hours[9] of that day.
                        foreach (var jToken in hour)
                        {
                            sItem.Hours[j++].IsChecked = jToken.Value<bool>(); 
                        } 
                    } 
                }
                ScheduleData.Add(sItem);
            }

            ColumnsCheckSource = new List<CheckItem>(); 
            for (int i = 0; i < 24; i++)
            {
                ColumnsCheckSource.Add(new CheckItem() { Index = i });
            }
            // Saves the parsed rows so that leaving the All type later restores them.
            lastSelectedScheduleData = this.scheduleData;
            this.UpdateSelectState();
            // When all seven days have 24 checked hours, the property setter switches to All, and
            // that setter again records the current rows before replacing them.
            if (ScheduleData.Count(b => b.IsAllDayChecked) == 7)
            {
                this.SelectScheduleType = ScheduleSetupType.All;
            }
        }
         
        /// <summary>
        /// Relies on each row container's first visual child being a Panel that holds the hour
        /// toggles.
        /// </summary>
        private void SelectDragItems(ItemsControl host, Rect selectRect)
        {
            foreach (var item in host.Items)
            {
                var row = host.ItemContainerGenerator.ContainerFromItem(item) as ContentPresenter;
                var panel = VisualTreeHelper.GetChild(row, 0) as Panel;
                foreach (var child in panel.Children)
                {
                    var btn = child as ToggleButton;
                    // CheckBox derives from ToggleButton, so the row's whole-day check box is
                    // excluded here and only the hour buttons are tested.
                    if (btn != null && !(child is CheckBox))
                    {
                        // Converts the button's top-left corner into host coordinates, the same
                        // space as selectRect, before testing overlap.
                        Point p = btn.TransformToAncestor(host).Transform(new Point(0, 0));
                        Rect rectSelect = selectRect;
                        Rect rectItem = new Rect(p.X, p.Y, btn.ActualWidth, btn.ActualHeight);
                        if (rectSelect.IntersectsWith(rectItem))
                        {
                            // Each overlapped button is flipped, not set, so dragging across
                            // already-checked hours unchecks them.
                            btn.IsChecked = !btn.IsChecked;
                        }
                    }
                }
            }
            this.UpdateSelectState();
        }
         
        void CheckColumn(object columnItem)
        {
            CheckItem checkItem = columnItem as CheckItem;
            foreach (var row in this.ScheduleData)
            {
                // Copies the header's state into that hour on every row. Index must be within 0 to
                // 23.
                row.Hours[checkItem.Index].IsChecked = checkItem.IsChecked;
            }
            this.UpdateSelectState();
        }

        /// <summary>
        /// Returns a fixed label for day 1 (Monday) through day 7 (Sunday), and an empty string for
        /// any other value.
        /// </summary>
        string GetWeekDayStr(int dayIndex)
        {
            string str = "";
            switch (dayIndex)
            {
                case 1:str = "星期一"; break;
                case 2: str = "星期二"; break;
                case 3: str = "星期三"; break;
                case 4: str = "星期四"; break;
                case 5: str = "星期五"; break;
                case 6: str = "星期六"; break;
                case 7: str = "星期日"; break;
            }
            return str;
        }

        void CheckRow(object rowItem)
        {
            ScheduleItem item = rowItem as ScheduleItem;
            foreach (var cItem in item.Hours)
            {
                // Uses the row's IsAllDayChecked, which the bound check box has just changed, to
                // check or clear all of its hours.
                cItem.IsChecked = item.IsAllDayChecked;
            }
            this.UpdateSelectState();
        }

        /// <summary>
        /// Derives every summary flag from the hour checks. A day counts as fully checked only at
        /// 24 checked hours, and a column counts as checked only when all 7 days have that hour
        /// checked.
        /// </summary>
        void UpdateSelectState()
        {

            foreach (var item in ScheduleData)
            {
                int selCount = item.Hours.Count(b => b.IsChecked);
                item.IsAllDayChecked = selCount == 24;
            }
            for (int i = 0; i < 24; i++)
            {
                int colCheckCount = 0;
                foreach (var item in this.ScheduleData)
                {
                    if (item.Hours[i].IsChecked)
                    {
                        colCheckCount++;
                    }
                }
                this.ColumnsCheckSource[i].IsChecked = colCheckCount == 7;
            }
        }

        /// <summary>
        /// Only days with at least one checked hour are emitted, each as {"week": n, "hour": [24
        /// zeros and ones]}.
        /// </summary>
        public string GetJsonResoult()
        {
            var res = new List<ExpandoObject>(); 
            foreach (var row in this.ScheduleData)
            {
                if (row.Hours.Count(b => b.IsChecked) > 0)
                {
                    dynamic sitem = new ExpandoObject();
                    sitem.week = row.Weekday;
                    sitem.hour = row.Hours.Select(b => { if (!b.IsChecked) return 0; return 1;});
                    res.Add(sitem);
                }
            }
            var jsonSource = JsonConvert.SerializeObject(res);
            // When no hour is checked anywhere, the serialized list is "[]". In that case the JSON
            // received at construction is returned instead.
            if(jsonSource == "[]")
            {
                return orignJsonSource;
            }
            return jsonSource;
        }

        void Confirm(object wnd)
        {
            // A null or non-Window argument skips closing but still records Confirm.
            var window = wnd as Window;
            if (window != null)
            {
                window.Close();
            }
            this.ExitMode = DialogExitMode.Confirm;
        }
    }
}

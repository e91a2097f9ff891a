/*
 * Builds one weekday row of the schedule grid as 24 hour cells with indexes 0 to 23. Every cell
 * and the row's all-day flag start in the checked state passed to the constructor, and only the
 * all-day flag raises change notifications from this class.
 */
using System.Collections.Generic;
using Prism.Mvvm;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// One weekday row of the schedule grid: 24 hour cells.
    /// </summary>
    public class ScheduleItem : BindableBase
    {
        private bool isAllDayChecked;

        public ScheduleItem(bool isChecked)
        {
            Hours = new List<CheckItem>();
            for (int i = 0; i < 24; i++)
            {
                Hours.Add(new CheckItem() { Index = i, IsChecked = isChecked });
            }
            // Written to the field rather than the property, so construction raises no
            // notification; after this, nothing in this class keeps the flag and the cells in
            // step.
            isAllDayChecked = isChecked;
        }

        /// <summary>
        /// 1 星期一 ... 7 星期日
        /// </summary>
        public int Weekday { get; set; }

        public string WeekDayDescription { get; set; }

        public List<CheckItem> Hours { get; private set; }

        public bool IsAllDayChecked
        {
            get { return isAllDayChecked; }
            set { SetProperty(ref isAllDayChecked, value); }
        }
    }
}

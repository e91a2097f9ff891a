using System.Windows;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// What the schedule dialog starts from: a plan's schedule JSON and its mobile high-quality
    /// traffic settings.
    /// </summary>
    public class ScheduleInfo
    {
        /// <summary>
        /// 推广时段 [{"week":1,"hour":[0/1 x 24]},...]
        /// </summary>
        public string JsonSource { get; set; }

        public bool MobileHighQualitySwitch { get; set; }

        public decimal MobileHighQualityPremium { get; set; }

        public Visibility MobileHQSVisibility { get; set; }
    }
}

/*
 * Ad group display states with explicit values, so declaration order doesn't matter.
 */
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    [TypeConverter(typeof(EvroVo.Common.Converters.EnumDescriptionTypeConverter))]
    public enum AdGroupDisplayStatus {
      [Description("有效")]
      Effective = 1,
      /// <summary>
      /// At 0, Pause is what a default-initialized field reads as.
      /// </summary>
      [Description("暂停投放")]
      Pause = 0,
      [Description("推广计划暂停")]
      AdPlanPause = 2
    }
}

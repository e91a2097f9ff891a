/*
 * Recommendation filter: All is 0 and the default, with high ctr and high pv subsets.
 */
using System.ComponentModel;

namespace EvroVo.Domain.Models {
  [TypeConverter(typeof(EvroVo.Common.Converters.EnumDescriptionTypeConverter))]
  public enum CreativeRecommandFiltType {
    [Description("全部")]
    All = 0,
    [Description("高ctr")]
    HighCtr = 1,
    [Description("高pv")]
    HighPv = 2
  } 
}

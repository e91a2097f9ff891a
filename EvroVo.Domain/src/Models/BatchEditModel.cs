/*
 * Two enums for batch renaming: which object's name is edited, and where the added text goes.
 */
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// Implicit values run AdPlan 0 to Creative 3.
    /// </summary>
    [TypeConverter(typeof(EvroVo.Common.Converters.EnumDescriptionTypeConverter))]
    public enum BatchEditTargetType
    {
        [Description("推广计划名称")]
        AdPlan,
        [Description("推广组名称")]
        AdGroup,
        [Description("关键词名称")]
        AdSearchKeywords,
        [Description("创意名称")]
        Creative
    }

    [TypeConverter(typeof(EvroVo.Common.Converters.EnumDescriptionTypeConverter))]
    public enum BatchEditAppendType
    {
        /// <summary>
        /// Start (0) puts the text before the existing name, Last (1) after it.
        /// </summary>
        [Description("在原有文字前面")]
        Start,
        [Description("在原有文字后面")]
        Last
    }



}

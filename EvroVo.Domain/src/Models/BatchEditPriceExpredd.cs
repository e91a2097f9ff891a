/*
 * Enums describing a batch bid change: whether to raise or lower, how the new bid is set, whether
 * the amount is a percentage or yuan, and which suggested price to use.
 */
using System.ComponentModel;
namespace EvroVo.Domain.Models
{
    [TypeConverter(typeof(EvroVo.Common.Converters.EnumDescriptionTypeConverter))]
    public enum BatchPriceOptWay
    {
        [Description("提高")]
        Raise = 0,
        [Description("降低")]
        Lower,
    }
    /// <summary>
    /// Unlike its neighbours this enum has no TypeConverter attribute; implicit values run Fixed 0
    /// to Suggest 4.
    /// </summary>
    public enum BatchPriceEditType
    {
        [Description("固定出价")]
        Fixed = 0,
        [Description("提高出价")]
        RaisePrice,
        [Description("提高比率")]
        RaiseRate,
        [Description("采用组出价")]
        AdGroup,
        [Description("采用系统建议价")]
        Suggest
    }
    [TypeConverter(typeof(EvroVo.Common.Converters.EnumDescriptionTypeConverter))]
    public enum BatchPriceUnitType
    {
        [Description("%")]
        Rate = 0,
        /// <summary>
        /// Yuan follows Rate = 0 implicitly, so it is 1.
        /// </summary>
        [Description("元")]
        Yuan,
    }
    [TypeConverter(typeof(EvroVo.Common.Converters.EnumDescriptionTypeConverter))]
    public enum BatchPriceSuggest {
        [Description("左侧建议价")]
        Left = 0,
        [Description("左侧前三建议价")]
        Left3 = 1,
        /// <summary>
        /// Min follows Left3 = 1 implicitly, so it is 2.
        /// </summary>
        [Description("最低起价")]
        Min
    }

}

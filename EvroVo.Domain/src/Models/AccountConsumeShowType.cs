/*
 * Lists the account-level report metrics, with implicit values 0 to 4 and a Chinese Description
 * label on each, under an enum-description TypeConverter.
 */
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    //新的账户级别数据报告model
    [TypeConverter(typeof(EvroVo.Common.Converters.EnumDescriptionTypeConverter))]
    public enum AccountConsumeShowType
    {
        [Description("展示")]
        Views,
        [Description("点击")]
        Clicks,
        [Description("消费")]
        Cost,
        [Description("平均点击价格")]
        PricePerClick,
        [Description("点击率")]
        ClickRate,
    }
}

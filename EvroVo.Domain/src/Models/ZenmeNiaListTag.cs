/*
 * Button labels for list-style ZenmeNia items, numbered 0 to 6 in the order the summary gives;
 * zero, the default of an unset field, is View, so an unset value reads as "click to view".
 */
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 【横线列表类型：】点击查看（0） 点击报名（1） 点击购买（2） 点击进入（3） 点击预订（4） 
    /// 点击注册（5） 点击咨询（6）） 目前未配置的不设返回值，
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ZenmeNiaListTag
    {
        [Description("点击查看")]
        View = 0,
        [Description("点击报名")]
        Apply = 1,
        [Description("点击购买")]
        Buy = 2,
        [Description("点击进入")]
        Enter = 3,
        [Description("点击预订")]
        Booking = 4,
        [Description("点击注册")]
        Register = 5,
        [Description("点击咨询")]
        Advisory = 6,
    }
}

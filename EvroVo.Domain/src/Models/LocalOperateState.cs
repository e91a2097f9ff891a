/*
 * Local operation state of a material: -1 delete, 0 default, 1 new, 2 modify, each labelled by its
 * Description text.
 */
namespace EvroVo.Domain.Models
{
    using EvroVo.Common.Converters;
    using System.ComponentModel;

    /// <summary>
    /// 本地操作状态
    /// 1.账户，计划，组可修改
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum LocalOperateState
    {
        [Description("删除")]
        Delete = -1,
        [Description("默认")]
        Default = 0,
        [Description("新增")]
        New = 1,
        [Description("修改")]
        Modify = 2
    }

    /// <summary>
    /// 凤舞可用修改
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum LocalOperateState2
    {
        /// <summary>
        /// LocalOperateState2 repeats these numbers without New, so casting from LocalOperateState
        /// keeps meaning except for 1, which names no member here.
        /// </summary>
        [Description("删除")]
        Delete = -1,
        [Description("默认")]
        Default = 0,
        [Description("修改")]
        Modify = 2
    }
}

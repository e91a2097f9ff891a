/*
 * Report task states with explicit values, where Ready is 1, Runing 3, Success 2 and Fail -2.
 */
using System.ComponentModel;
namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 数据报告任务的过程状态
    /// </summary>
    [TypeConverter(typeof(EvroVo.Common.Converters.EnumDescriptionTypeConverter))]
    public enum BookReportStatus
    {
        /// <summary>
        /// Ready and Runing carry the same label, and since no member is 0, a default value matches
        /// none.
        /// </summary>
        [Description("生成中")]
        Ready = 1,
        [Description("生成中")]
        Runing=3,
        [Description("生成成功")]
        Success = 2,
        [Description("生成失败")]
        Fail=-2
    }
}

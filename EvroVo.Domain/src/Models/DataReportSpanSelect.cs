/*
 * Date range choices for data reports, with explicit values out of declared order and no
 * TypeConverter attached.
 */
using System.ComponentModel;
using EvroVo.Common.Converters;
using System.ComponentModel.DataAnnotations;


namespace EvroVo.Domain.Models
{
    public enum DataReportSpanSelect
    {

        /// <summary>
        /// At -1 the report is hidden; Yestoday is 5 and LastSevenDays is 0, so the default value
        /// means the last seven days.
        /// </summary>
        [Description("不显示数据报告")]
        NotDisplayed = -1,
        [Description("昨天")]
        Yestoday = 5,
        [Description("最近7天")]
        LastSevenDays = 0,
        [Description("本月")]
        ThisMonth = 1,
        [Description("上个月")]
        LastMonth = 2,
        [Description("自定义日期范围")]
        Custom = 3,
        [Description("指定的某个时间范围")]
        Specified = 4,
    }


}

/*
 * Lists the dimension kinds with their Description text and EnumDescriptionTypeConverter; the
 * numbers are explicit and not contiguous (4, 20, 21, 1100).
 */
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum DimensionTypeEnum
    {
        [Description("oCPC")]
        OCPC = 20,

        [Description("人群集合")]
        CrowdSet = 21,

        [Description("地域报告")]
        AreaReportMock = 1100,

        [Description("创意配图")]
        CreativeReport = 4
    }
}

/*
 * Targets of a batch keyword edit. Unlike IdeaBatchEditTargetType these are not bit values: 3 is
 * the mobile URL alone, not Keyword|Url, and the URL pair is 4.
 */
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 修改的对象
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum KeywordBatchEditTargetType
    {
        [Description("关键词")]
        Keyword = 1,
        [Description("访问网址")]
        Url = 2,
        [Description("移动访问网址")]
        MUrl = 3,
        [Description("访问网址和移动访问网址")]
        UrlAndMurl=4,
        [Description("应用调起网址")]
        DeepLinkUrl=8
    }
}

/*
 * Material kinds numbered 1 to 5; MaterialDownloadDataType uses other numbers for Keyword,
 * Creativity and Zenmenia.
 */
namespace EvroVo.Domain.Models
{
    using EvroVo.Common.Converters;
    using System.ComponentModel;

    /// <summary>
    /// 物料类型
    /// </summary>
    public enum MaterialType
    {
        [Description("推广计划")]
        AdPlan = 1,
        [Description("推广组")]
        AdGroup = 2,
        [Description("关键词")]
        Keyword = 3,
        [Description("创意")]
        Creativity = 4,
        [Description("高级样式")]
        Zenmenia = 5
    }
}

/*
 * Material kinds for download. Creativity is 3 and Keyword 4 here, swapped against MaterialType,
 * so map between the two by name, not by number.
 */
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// Zenmenia is 13, not 5 as in MaterialType.
    /// </summary>
    public enum MaterialDownloadDataType
    {
        [Description("推广计划")]
        AdPlan = 1,
        [Description("推广组")]
        AdGroup = 2,
        [Description("创意")]
        Creativity = 3,
        [Description("关键词")]
        Keyword =4,
        [Description("高级样式")]
        Zenmenia = 13
    }

}

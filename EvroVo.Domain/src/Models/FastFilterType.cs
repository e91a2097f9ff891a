/*
 * Kinds of quick filter over local materials, each labelled by its Description text; the numbers
 * run without gaps from 0 to 21.
 */
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 快速过滤的类型,物料ADGroup,KeywordsGroup，ZenmeNia
    /// </summary>
    public enum FastFilterType
    {
        /// <summary>
        /// Zero selects all unpublished local material; 1 to 3 narrow it to added, modified or
        /// deleted items.
        /// </summary>
        [Description("本地未发布的物料")]
        MaterialWaitToUpload = 0,
        [Description("新增")]
        MaterialLocalAdd = 1,
        [Description("修改")]
        MaterialLocalModify = 2,
        [Description("删除")]
        MaterialLocalDelete = 3,
        /// <summary>
        /// Values 4 to 7 each compare a keyword bid with a different suggested or minimum price; 8
        /// and 9 find duplicates.
        /// </summary>
        [Description("出价低于建议价的关键词")]
        KeyWordLowerThanSuggestedPrice = 4,
        [Description("低于左侧前三建议价")]
        KeyWordLowerThanLeft3Price = 5,
        [Description("低于左侧建议价")]
        KeyWordLowerThanLeftPrice = 6,
        [Description("低于最低起价")]
        KeyWordLowerThanMinPrice = 7,
        [Description("重复关键词")]
        KeyWordRepeated = 8,
        [Description("重复创意")]
        IdeaRepeated = 9,
        [Description("不含通配符的创意")]
        IdeaNotContainWildcard = 10,
        /// <summary>
        /// Values 11 to 13 pick ad groups lacking keywords, lacking ideas, or lacking a valid idea.
        /// </summary>
        [Description("关键词为空的推广组")]
        GroupHasNoKeyword =11,
        [Description("创意为空的推广组")]
        GroupHasNoIdea = 12,
        [Description("不含有效创意的推广组")]
        GroupHasNoValidIdea = 13,
        [Description("有错误的物料")]
        MaterialHasError = 14,
        [Description("创意质量")]
        CreativeQualityFilter = 15,
        [Description("物料数据")]
        MaterialDataFilter = 16,
        [Description("关键词状态")]
        KeywordStatusFilter = 17,
        [Description("物料启用状态")]
        MaterialEnableFilter = 18,
        [Description("审核未通过")]
        MediaAuditStatusFilter = 19,
        [Description("鼎橙工具")]
        DingchengTool = 20,
        [Description("无线速配")]
        WirelessQuickMatch = 21
    }
}

/*
 * Labels the action taken in a batch operation: values 1 to 10 pair adding, updating or ignoring
 * with a plan, group, keyword or creative, while 11 to 13 are those same actions with no level,
 * and None is 0, the default.
 */
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    public enum BatchOptExpanded
    {
        [Description("无操作")]
        None = 0,
        /// <summary>
        /// Plans have only an add value here, with no matching update or ignore.
        /// </summary>
        [Description("新增计划")]
        AddPlan = 1,
        [Description("新增组")]
        AddGroup = 2,
        [Description("更新组")]
        UpdateGroup = 3,
        [Description("忽略组")]
        IgnoreGroup = 4,
        [Description("新增关键词")]
        AddKeywords = 5,
        [Description("更新关键词")]
        UpdateKeywords = 6,
        [Description("忽略关键词")]
        IgnoreKeywords = 7,
        [Description("新增创意")]
        AddAdvert = 8,
        [Description("更新创意")]
        UpdateAdvert = 9,
        [Description("忽略创意")]
        IgnoreAdvert = 10,
        [Description("新增")]
        Add = 11,
        [Description("更新")]
        Update = 12,
        [Description("忽略")]
        Ignore = 13
    }
}

/*
 * Keyword match types. 0 to 2 are phrase-core, exact and broad; 40, 50 and 60 add smart phrase and
 * the exact- and synonym-contains phrase variants, so values are not contiguous.
 */
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 匹配方式
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum MatchType
    {
        [Description("短语-核心包含")]
        Phrase = 0,
        [Description("精确匹配")]
        Exact = 1,
        [Description("广泛匹配")]
        Wide = 2,

        [Description("智能短语匹配")]
        AI = 40,
        [Description("短语-精确包含")]
        ExactContains = 50,
        [Description("短语-同义包含")]
        SynonymContains = 60
    }
}

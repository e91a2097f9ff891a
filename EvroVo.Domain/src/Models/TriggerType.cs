/*
 * Keyword trigger and match modes, each with a Description label; the values are fixed numbers
 * that are not sequential.
 */
using EvroVo.Common;
using EvroVo.Common.Converters;
using System.ComponentModel;

namespace EvroVo.Domain.Models {
    /// <summary>
    /// 触发类型
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum TriggerType {
        /// <summary>
        /// Members are listed out of numeric order, so compare by value, not by position: Phrase is
        /// 4 and Exact is 3.
        /// </summary>
        [Description("普通短语")]
        Phrase = 4,

        [Description("精确")]
        Exact = 3,

        [Description("高级精确")]
        AdvancedExact = 2,

        [Description("广泛")]
        Wide = 6,

        [Description("智能短语")]
        AI = 5,

        /// <summary>
        /// CoreContain is 40, far from the other phrase variants at 7 and 8.
        /// </summary>
        [Description("短语-核心包含")]
        CoreContain = 40,

        [Description("短语-精确包含")]
        ExactContains = 7,

        [Description("短语-同义包含")]
        SynonymContains = 8,

        /// <summary>
        /// No member here has 9 or 11.
        /// </summary>
        [Description("oCPC扩触发")]
        OCPCTrigger = 10,

        [Description("人群拓量")]
        CrowdsetExtension = 12,

        [Description("自动定向")]
        AutoDirection = 13,

        [Description("短语-自动定向")]
        PhraseAutoDirection = 14
    }
}

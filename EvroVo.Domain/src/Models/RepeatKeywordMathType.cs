namespace EvroVo.Domain.Models {
    /// <summary>
    /// Ignore treats keywords with the same text as duplicates whatever their match type.
    /// </summary>
    public enum RepeatKeywordMathType {
        /// <summary>
        /// 忽略匹配模式
        /// </summary>
        Ignore = 0,

        /// <summary>
        /// 完全匹配
        /// </summary>
        CompleteEqual = 1
    }
}

namespace EvroVo.Domain.Models {
    /// <summary>
    /// Scope for the duplicate keyword check, from narrowest (0) to widest (2).
    /// </summary>
    public enum RepeatKeywordByWhere {
        /// <summary>
        /// 按组
        /// </summary>
        Group = 0,

        /// <summary>
        /// 按计划
        /// </summary>
        Plan = 1,

        /// <summary>
        /// 按账户
        /// </summary>
        Account = 2
    }
}

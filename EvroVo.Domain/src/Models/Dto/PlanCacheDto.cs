/*
 * Pairs the local and online IDs of a plan with its type, plus its groups' local and online IDs
 * keyed by a string.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using EvroVo.Domain.Services;

namespace EvroVo.Domain.Models.Dto
{
    /// <summary>
    /// 直达计划临时缓存类
    /// </summary>
    public class PlanCacheDto 
    {
        /// <summary>
        /// 本地计划
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 线上计划
        /// </summary>
        public long OnlineId { get; set; }

        public PlanType Type { get; set; }

        public Dictionary<string,GroupCacheDto> Groups { get; set; }
    }

    public class GroupCacheDto
    {
        public long Id { get; set; }

        public long OnlineId { get; set; }
    }
}

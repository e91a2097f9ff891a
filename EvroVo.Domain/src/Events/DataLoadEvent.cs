/*
 * Declares combinable flags for the kinds of material that changed, plus an enum for insert,
 * modify or delete.
 */
using System;
using EvroVo.Domain.Models;
using Prism.Events;

namespace EvroVo.Domain.Events
{
    [Flags]
    public enum MaterialNotifyType
    {
        /// <summary>
        /// Each value but None is its own power of two, so Plan | Keyword is 9 and every bit tests
        /// alone.
        /// </summary>
        Plan = 1,
        Group = 2,
        Idea = 4,
        Keyword = 8,
        Ranking = 16,
        ZenmeNia = 32,
        None = 0,
        RefreshUI = 64,
    }

    public enum MaterialOperateType
    {
        Insert = 0,
        Modify = 1,
        Delete = 2,
    }

}

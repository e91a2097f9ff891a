/*
 * Operation layers as bit flags, one bit per level from 0x01 to 0x20, so layers combine with OR:
 * Account|Plan|Group is 7, all six together 63.
 */
using System;
using System.ComponentModel;

namespace EvroVo.Domain.Models
{
    /// <summary>
    /// 操作层
    /// </summary>
    [Flags]
    public enum OptLayer
    {
        [Description("账户级别")]
        Account = 0x0001,

        [Description("计划级别")]
        Plan = 0x0002,

        [Description("组级别")]
        Group = 0x0004,

        [Description("关键词级别")]
        Keywords = 0x0008,

        [Description("创意级别")]
        Advert = 0x0010,
        [Description("凤舞级别")]
        ZenmeNia = 0x0020,
    }
}

/*
 * Sort order for picture searches, newest or oldest first; IDianjingService.GetPichouseList takes
 * it as its order argument.
 */
using System.ComponentModel;
using EvroVo.Common;
using EvroVo.Common.Converters;

namespace EvroVo.Domain.Models {
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PicSearchOptionOrder {
        /// <summary>
        /// 从新到旧
        /// </summary>
        [Description("从新到旧")]
        FromNewToOld = 0,

        /// <summary>
        /// 从旧到新
        /// </summary>
        [Description("从旧到新")]
        FromOldToNew = 1
    }
}

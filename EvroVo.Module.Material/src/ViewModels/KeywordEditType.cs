/*
 * Lists keyword edit modes, each labelled by a Description attribute.
 */
using System.ComponentModel;
using EvroVo.Common.Converters;
using EvroVo.Common.Helpers;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// Values are explicit, so Append, not the first-listed Replace, is the default value 0.
    /// </summary>
    public enum KeywordEditType
    {
        /// <summary>
        /// 查找替换
        /// </summary>
        [Description("查找替换")]
        Replace = 1,

        /// <summary>
        /// 增加前后缀
        /// </summary>
        [Description("增加前后缀")]
        Append = 0,

        /// <summary>
        /// 全部替换
        /// </summary>
        [Description("全部替换")]
        AllReplace = 2,
    }

}

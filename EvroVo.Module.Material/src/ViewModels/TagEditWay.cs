using EvroVo.Common.Converters;
using EvroVo.Common.Helpers;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// No explicit values, so Append is 0 and reordering members changes stored or bound numbers.
    /// </summary>
    public enum TagEditWay
    {
        /// <summary>
        /// 增加
        /// </summary>
        Append,

        /// <summary>
        /// 替换
        /// </summary>
        Replace,

        /// <summary>
        /// 删除
        /// </summary>
        Delete,
    }

}

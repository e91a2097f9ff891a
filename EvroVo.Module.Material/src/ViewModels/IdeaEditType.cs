using System.ComponentModel;
using EvroVo.Common.Converters;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// Same numbering as KeywordEditType: Append is 0, Replace 1, AllReplace 2; declaration order
    /// does not set the values.
    /// </summary>
    public enum IdeaEditType
    {
        /// <summary>
        /// 查询替换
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

using EvroVo.Domain.Models;
using System.Collections.Generic;

namespace EvroVo.Module.Material.ViewModels
{
    /// <summary>
    /// 创意推荐 vm
    /// </summary>
    public interface IIdeaRecommandVm
    {
        /// <summary>
        /// 退出模式 确定/取消
        /// </summary>
        DialogExitMode ExitMode { get; set; }

        /// <summary>
        /// 选中的项
        /// </summary>
        IEnumerable<object> SelectedItems { get; set; }
    }
}

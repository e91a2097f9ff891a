using EvroVo.Domain.Models;

namespace EvroVo.Module.Material.ViewModels.DeliveryManage.Ideas
{
    /// <summary>
    /// Read-only data for an ad preview; IsPCAndMoblie tells whether both the computer and mobile
    /// display links apply, DisplayUrl being the computer one and MDisplayUrl the mobile one.
    /// </summary>
    public interface IIdeaPreviewViewModel
    {
        /// <summary>
        /// 标题
        /// </summary>
        string Caption { get; }

        /// <summary>
        /// 是否计算机和移动端
        /// </summary>
        bool IsPCAndMoblie { get; }

        /// <summary>
        /// 描述1
        /// </summary>
        string Description1 { get; }

        /// <summary>
        /// 描述2
        /// </summary>
        string Description2 { get; }
        /// <summary>
        /// 显示链接
        /// </summary>
        string DisplayUrl { get; }
        /// <summary>
        /// 移动端链接
        /// </summary>
        string MDisplayUrl { get; }

        /// <summary>
        /// 图片链接
        /// </summary>
        string ImageUrl { get; }
    }
}
